/*
 * Shows a modal statistics dialog for one recorded frame stream. Summary labels are filled from
 * the stream's properties first. A background thread then copies and sorts the stream's frame
 * statistic and adds one grid row per entry. Once the sort is done, it starts a second thread that
 * reads frames above a size limit back from the stream and decodes them. Both threads share the
 * sorted frameStatistic, one cancellation token tripped by FormClosing, and syncContext, through
 * which every control update reaches the UI thread; decode results find their rows by stream
 * position. Decoded video frames live as temporary bitmap files whose paths sit in the result
 * cell's Tag, thumbnails are loaded from them only while a row is displayed, and FormClosed
 * disposes thumbnails and deletes the files.
 */
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Modal report on one recorded file. One thread lists frames in the grid while a second
    /// decodes them, and both are cancelled when the form closes.
    /// </summary>
    public class FileStatisticForm : Form
    {
        #region Fields
        /// <summary>
        /// Filled and sorted by FillFramesCollection before DecodeFrames starts. After that, both
        /// threads only enumerate it.
        /// </summary>
        private FrameDescriptorCollection<FrameStatisticItem> frameStatistic = null;
        /// <summary>
        /// One source serves both background loops. FormClosing cancels it, FormClosed disposes it,
        /// and ShowRowImage reads IsCancellationRequested on it to stop loading thumbnails once
        /// closing has begun.
        /// </summary>
        private CancellationTokenSource fillFramesTokenSource = new CancellationTokenSource();
        /// <summary>
        /// The source's token, copied in the constructor. The listing loop, the decoding loop and
        /// DecodeFrame all check it, and DecodeFrames also waits on its WaitHandle between frames.
        /// </summary>
        private CancellationToken fillFramesCancelToken;
        /// <summary>
        /// Captured in the constructor, so the form must be created on the UI thread. Background
        /// threads marshal every control update through it.
        /// </summary>
        private SynchronizationContext syncContext = null;
        #endregion

        /// <summary>
        /// The culture is set before InitializeComponent, so the ApplyResources calls made there
        /// pick up the application's UI culture for every label and column header.
        /// </summary>
        public FileStatisticForm()
        {
            // Sets the culture of the calling thread, not only of this form.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            InitializeComponent();
            this.Icon = OEMResources.Items.FormIcon;
            // Read after InitializeComponent. Creating the first controls installs the Windows
            // Forms context on this thread, so the value captured here is that context and every
            // Send lands on the UI thread.
            syncContext = SynchronizationContext.Current;
            this.fillFramesCancelToken = this.fillFramesTokenSource.Token;
        }

        /// <summary>
        /// Fills the summary labels and starts listing frames before the modal loop begins. The
        /// stream is read by both background threads while the dialog is open.
        /// </summary>
        public DialogResult ShowDialog(RecordFileStreamBase.IFrameStream frameStream)
        {
            (dgvFrames.Columns[colImage.Name] as System.Windows.Forms.DataGridViewImageColumn).ValueType = typeof(System.Drawing.Bitmap);
            (dgvFrames.Columns[colImage.Name] as System.Windows.Forms.DataGridViewImageColumn).ValuesAreIcons = false;
            (dgvFrames.Columns[colImage.Name] as System.Windows.Forms.DataGridViewImageColumn).ImageLayout = DataGridViewImageCellLayout.Zoom;
            (dgvFrames.Columns[colImage.Name] as System.Windows.Forms.DataGridViewImageColumn).Image = Properties.Resources.Empty;
            // All values here are read once from the stream before the dialog opens. Later changes
            // come only from the listing thread (audio totals) and the decoding thread (error
            // counters), which write to other labels.
            lbFileName.Text = frameStream.FileName;
            lbVideoFormat.Text = string.Format("{0} ({1}x{2}, {3} fps)", frameStream.VideoFormat.ToString(),
                frameStream.Resolution.Width, frameStream.Resolution.Height,
                frameStream.VideoFrameRate);
            // Rate and channel count show 0 when there is no WaveFormat.
            lbAudioFormat.Text = string.Format("{0} ({1} Hz, {2} ch)", frameStream.AudioFormat.ToString(),
                frameStream.WaveFormat != null ? frameStream.WaveFormat.nSamplesPerSec : 0,
                frameStream.WaveFormat != null ? frameStream.WaveFormat.nChannels : 0);
            // Both times use the same pattern as the grid's time column, so the first and last
            // rows can be compared with these labels directly.
            lblFirstFrameTime.Text = frameStream.FirstFrameTime.ToString("dd.MM.yyyy HH:mm:ss.fff");
            lblLastFrameTime.Text = frameStream.LastFrameTime.ToString("dd.MM.yyyy HH:mm:ss.fff");
            // Duration is in milliseconds, rounded to whole seconds. Example: 3725400 ms gives
            // 3725 s, that is 1 h, 2 min and 5 s, shown as "01:02:05". Only the seconds part is
            // clamped at zero.
            int iSec = (int)Math.Round(frameStream.Duration / 1000d, 0);
            // Whole hours come from integer division, and the remainder is carried on to the
            // minutes step.
            int iHour = iSec / (60 * 60);
            iSec -= iHour * (60 * 60);
            // The double division followed by the int cast truncates, giving whole minutes.
            int iMin = (int)(iSec / 60d);
            iSec -= iMin * 60;
            iSec = iSec > 0 ? iSec : 0;
            // Hours are not wrapped at 24, and D2 only pads to a minimum width, so a 100-hour
            // duration prints as "100:00:00".
            lblDuration.Text = iHour.ToString("D2") + ":" + iMin.ToString("D2") + ":" + iSec.ToString("D2"); ;
            // These totals and the GOP size are the stream's own values. They are read
            // independently of the rows the listing thread adds later.
            lblVideoframesTotalCount.Text = frameStream.VideoFramesTotalCount.ToString();
            lblIntraframesTotalCount.Text = frameStream.IntraFramesTotalCount.ToString();
            lblNonEmptyVideoFramesTotalCount.Text = frameStream.NonEmptyVideoFramesTotalCount.ToString();
            lblGOPGroupSize.Text = frameStream.GopGroupSize.ToString();
            // A background thread, so it does not keep the process alive after the dialog closes.
            new Thread(new ParameterizedThreadStart(FillFramesCollection)){ CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture, CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture, IsBackground = true }
                .Start(frameStream);
            // Pumps pending messages on the UI thread before the modal loop starts. The listing
            // thread's Send calls block until the UI thread runs them, which from here on happens
            // inside the modal loop.
            Application.DoEvents();
            // Blocks until the form closes, after both closing handlers have run. The background
            // threads are not joined and end on their own once they see the cancelled token.
            return base.ShowDialog();
        }
        #region EventHandlers
        /// <summary>
        /// Close raises FormClosing and then FormClosed, which cancel the threads and clean up. Esc
        /// reaches this handler too, because the button is the form's CancelButton.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs before FormClosed. The token is therefore already cancelled when thumbnails are
        /// disposed and files deleted, and ShowRowImage stops creating new thumbnails from this
        /// point.
        /// </summary>
        private void FileStatisticForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancels both background loops, which stop at their next token check.
            this.fillFramesTokenSource.Cancel();
        }

        /// <summary>
        /// Runs on the UI thread. It walks a list snapshot of the rows, detaching the preview first
        /// so no disposed bitmap stays on screen.
        /// </summary>
        private void FileStatisticForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The preview may show the same Bitmap as a row's thumbnail, so it is detached before
            // those thumbnails are disposed.
            if (this.pbVideoFrameImage.Image != null)
            {
                this.pbVideoFrameImage.Image = null;
            }
            // Rows with a decoding-result Tag hold a temporary bitmap path. A bool image Tag marks
            // a thumbnail loaded from that file and owned by the row. The shared audio and error
            // bitmaps never get that Tag, so they are not disposed here.
            if (dgvFrames.Rows.Count > 0)
            {
                ((IEnumerable<DataGridViewRow>)dgvFrames.Rows
                    .Cast<DataGridViewRow>())
                    .ToList()
                    .ForEach(r =>
                    {
                        // Only a successful video decode sets a Tag on this cell, namely the
                        // temporary file path. Audio success and error rows set the value but
                        // never the Tag, so they are skipped here.
                        if (r.Cells[colDecodingResult.Name].Tag != null)
                        {
                            if (r.Cells[colImage.Name].Tag is bool)
                            {
                                // Dispose failures are swallowed. The finally still clears Value
                                // and Tag, so the cell no longer points at the disposed bitmap.
                                try
                                {
                                    (r.Cells[colImage.Name].Value as IDisposable).Dispose();
                                }
                                catch { }
                                finally
                                {
                                    r.Cells[colImage.Name].Value = null;
                                    r.Cells[colImage.Name].Tag = null;
                                }
                            }
                            // The file is deleted whether or not its thumbnail was ever loaded,
                            // because the path stays in the Tag regardless of visibility. Disposal
                            // above runs first, since a loaded thumbnail keeps its file open.
                            if (r.Cells[colDecodingResult.Name].Tag is String)
                            {
                                try
                                {
                                    // A failed delete is ignored, and the file then remains in the
                                    // temp folder.
                                    System.IO.File.Delete((string)r.Cells[colDecodingResult.Name].Tag);
                                }
                                catch { }
                            }
                        }
                    });
            }
            // Disposed after both closing handlers have cancelled the token.
            this.fillFramesTokenSource.Dispose();
        }

        /// <summary>
        /// Runs on its own background thread started by ShowDialog. Each Send blocks this thread
        /// until the UI thread has run the callback, so rows are added one at a time in sorted
        /// order.
        /// </summary>
        private void FillFramesCollection(object param)
        {
            RecordFileStreamBase.FrameStream frameStream = null;
            try
            {
                frameStream = param as Peldatro.RecordFileStreamBase.FrameStream;

                #region Заполняем коллекцию кадров
                // Totals for the summary labels. videoFramesTotal also becomes each video row's
                // number among the video frames.
                int videoFramesTotal = 0;
                int audioFramesTotal = 0;
                // Position within the current GOP. An I-frame resets it to 1 and each P- or
                // B-frame adds one before its row is added. Example: I, P, P show 1, 2, 3.
                int numInGopGroup = 1;
                // Read and incremented only inside Send callbacks, that is, on the UI thread. It
                // is both the row's sequence number and the progress value. Example: the first row
                // shows "0" and leaves the bar at 1.
                int seqNumber = 0;
                // A stream's key is created on its first audio frame, before the row that reads it
                // is added.
                Dictionary<Int16, int> audioSerNumInStreams = new Dictionary<Int16, int>();

                // Null when the parameter is not a FrameStream or it has no statistic. In that
                // case no rows are added, no decoding starts and the totals show 0.
                frameStatistic = frameStream?.GetFrameStatistic()?.Clone();
                if (frameStatistic != null)
                {
                    // Maximum is set before any row is added, so Value never exceeds it. After the
                    // last row, Value equals Count.
                    syncContext.Send(x =>
                    {
                        pbFillFramesCollection.Maximum = frameStatistic.Count;
                    }, null);
                    // Sorted in place by FrameStatisticItemComparer, keyed on each item itself.
                    // That comparer alone decides the row order and the order in which frames are
                    // decoded.
                    frameStatistic.Sort(f => f, new FrameStatisticItemComparer());
                    // The decoding thread starts only after the sort, so both threads walk the
                    // same sorted order. It finds rows by stream position, so a frame decoded
                    // before its row has been added here gets no result in the grid.
                    new Thread(new ParameterizedThreadStart(DecodeFrames)){ CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture, CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture, IsBackground = true}.Start(frameStream);                    
                    foreach (FrameStatisticItem item in frameStatistic)
                    {
                        // Checked once per entry, before its row is sent. Cancellation ends the
                        // loop through the OperationCanceledException catch, which also skips the
                        // audio totals below, so those labels keep their designer text.
                        fillFramesCancelToken.ThrowIfCancellationRequested();
                        switch (item.type)
                        {
                            case FrameType.VideoP:
                            case FrameType.VideoB:
                                ++numInGopGroup;
                                break;
                            case FrameType.VideoI:
                                numInGopGroup = 1;
                                break;
                            case FrameType.Audio:
                                if (!audioSerNumInStreams.ContainsKey(item.streamId))
                                {
                                    audioSerNumInStreams[item.streamId] = 0;
                                }
                                break;
                            // Types other than the three video kinds and Audio leave the GOP
                            // position unchanged. Their row still shows it and the video count,
                            // since the row only tests for Audio.
                            default:
                                break;
                        }
                        // Send blocks until the UI thread has added the row. seqNumber is
                        // incremented on the UI thread inside the callback.
                        syncContext.Send(x =>
                        {
                            // Values follow the designer's column order: sequence, number in
                            // stream, type, GOP position, time, position, size, stream id, image,
                            // result. The image starts null, so the column's Image set in
                            // ShowDialog is displayed, and the result stays NotDone until
                            // DecodeFrames overwrites it.
                            dgvFrames.Rows.Add(new object[]
                            {
                                (seqNumber++).ToString(), item.type != FrameType.Audio? videoFramesTotal : audioSerNumInStreams[item.streamId],
                                item.type.ToString(), item.type != FrameType.Audio? numInGopGroup.ToString() : "", item.frameTime.ToString("dd.MM.yyyy HH:mm:ss.fff"),
                                item.streamPosition, item.size, item.streamId, null, Messages.NotDone
                            });
                            // seqNumber was already incremented inside the Add call above, so
                            // Value equals the number of rows added so far.
                            pbFillFramesCollection.Value = seqNumber;
                        }, null);
                        // Counters grow after the row is added, so per-stream numbers start at 0.
                        // Example: the first video frame shows 0 and the second shows 1.
                        switch (item.type)
                        {
                            case FrameType.VideoI:
                            case FrameType.VideoP:
                            case FrameType.VideoB:
                                ++videoFramesTotal;
                                break;
                            case FrameType.Audio:
                                ++audioFramesTotal;
                                // Audio numbering is kept per stream. Example: frames from streams
                                // 1, 2, 1 show 0, 0 and 1.
                                ++audioSerNumInStreams[item.streamId];
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Also runs when there is no statistic, which leaves both totals at 0.
                syncContext.Send(x =>
                {
                    lblAudioframesTotal.Text = audioFramesTotal.ToString();
                    // Counts only the distinct stream ids seen on audio frames. Video stream ids
                    // never enter the dictionary.
                    lblAudioStreamesTotal.Text = audioSerNumInStreams.Count.ToString();
                }, null);
                #endregion
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exc)
            {
                // Any other failure is published through the exception manager and otherwise
                // ignored. Rows added so far stay, and the decoding thread, if already started,
                // keeps running. Abort and cancellation end this thread silently.
                try { Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(exc); } catch { }
            }
        }

        /// <summary>
        /// Runs on the decoding thread started by FillFramesCollection after the sort, so
        /// frameStatistic is already filled and sorted. It reads each large enough entry back at
        /// its recorded position, checks it against the entry, and hands it to DecodeFrame.
        /// </summary>
        private void DecodeFrames(object param)
        {
            FFmpegWrapper.IVideoDecoder videoDecoder = null;
            FFmpegWrapper.IAudioDecoder audioDecoder = null;
            RecordFileStreamBase.FrameStream frameStream = null;
            Int64 streamPosition = -1;

            try
            {
                frameStream = param as RecordFileStreamBase.FrameStream;
                // FrameStreamFFmpeg and these extensions are not decoded at all, so every row
                // keeps its NotDone result.
                if (frameStream != null && !(frameStream is FrameStreamFFmpeg) && System.IO.Path.GetExtension(frameStream.FileName).In(new string[] { ".mp6", ".264", ".h265" }) == false)
                {
                    // One frame buffer is reused for every GetFrame call. DecodeFrame, including
                    // its blocking Send callbacks, finishes with the buffer before the next read
                    // refills it.
                    using (var frame = frameStream.GetFrameBlank())
                    {
                        // Read once before the loop, so all audio rows share one instance and all
                        // error rows share another.
                        Bitmap audioFrameBitmap = Properties.Resources.AudioFrameImage;
                        Bitmap errorBitmap = Properties.Resources.DecodeError;
                        // Without a video decoder, DecodeFrame ignores video frames, and their
                        // rows keep NotDone. The same holds for audio without an audio decoder.
                        if (frameStream.VideoFormat != StreamFormat.NONE && frameStream.VideoFrameWidth > 0 && frameStream.VideoFrameHeight > 0)
                        {
                            // Asks for BGR24 output at the stream's frame size. If construction
                            // throws, the outer catch publishes the error, no frame is decoded,
                            // and the finally disposes whatever decoder exists.
                            videoDecoder = new FFmpegWrapper.VideoDecoder57(frameStream.VideoFormat, frameStream.VideoFrameWidth, frameStream.VideoFrameHeight,
                                AudioVideoFormats.CommonPixelFormat.BGR24, frameStream.VideoCodecExtraData);
                        }
                        if (frameStream.AudioFormat != StreamFormat.NONE && frameStream.WaveFormat != null)
                        {
                            // Built from the stream's WaveFormat sample rate, bits per sample and
                            // channel count.
                            audioDecoder = FFmpegWrapper.AudioDecoderFactory.CreateAudioDecoder(frameStream.AudioFormat, frameStream.WaveFormat.nSamplesPerSec,
                                frameStream.WaveFormat.wBitsPerSample, frameStream.WaveFormat.nChannels, 0, frameStream.AudioCodecExtraData);
                        }
                        // Disposing the decoders in the finally block also covers this early
                        // return.
                        if (frameStatistic == null)
                        {
                            return;
                        }
                        // A cancellation that arrives during decoder setup ends the thread here,
                        // before the position is saved. The finally then leaves StreamPosition
                        // untouched.
                        fillFramesCancelToken.ThrowIfCancellationRequested();
                        // GetFrame moves the stream position. The position saved here is restored
                        // in the finally block, and -1 means nothing was saved.
                        streamPosition = frameStream.StreamPosition;
                        // Local to this thread and separate from the listing thread's counter. It
                        // only drives the decoding progress bar.
                        int seqNumber = 0;
                        syncContext.Send(x =>
                        {
                            // Maximum is the full entry count, because the finally below also
                            // advances the bar for skipped entries.
                            pbDecodeFrames.Maximum = frameStatistic.Count;
                        }, null);
                        foreach (FrameStatisticItem item in frameStatistic)
                        {
                            try
                            {
                                fillFramesCancelToken.ThrowIfCancellationRequested();
                                // Frames at or below the size limit are neither read nor decoded,
                                // but the finally block still counts them in the progress bar.
                                if (item.size > StreamStatistic.MinimumVideoFrameSizeLimit)
                                {
                                    // Any exception from the read lands in the catch below, which
                                    // marks this row as an error.
                                    frameStream.GetFrame(item.streamPosition, frame);
                                    // A second check after the read stops the loop before decoding
                                    // if the form closed during the read.
                                    fillFramesCancelToken.ThrowIfCancellationRequested();
                                    // The frame read must match the statistic entry in both
                                    // position and type. A mismatch is reported as a decoding
                                    // error for that row.
                                    if (frame.StreamPosition != item.streamPosition)
                                    {
                                        throw new FrameStreamPositionMismatchException(item.streamPosition, frame.StreamPosition);
                                    }
                                    else if (frame.Type != item.type)
                                    {
                                        throw new FrameTypeMismatchException(item.type, frame.Type);
                                    }
                                    // DecodeFrame can also throw, for example when a decode gives
                                    // no result. Those exceptions reach the catch below and mark
                                    // the row the same way.
                                    DecodeFrame(frame, videoDecoder, audioDecoder, audioFrameBitmap);
                                }
                                // Waits about 1 ms per frame and returns at once after
                                // cancellation. The check at the top of the next iteration then
                                // ends the loop.
                                fillFramesCancelToken.WaitHandle.WaitOne(1);
                            }
                            catch (System.Threading.ThreadAbortException)
                            {
                                // break ends the loop. The inner finally still advances the bar,
                                // and the outer finally restores the position and disposes the
                                // decoders.
                                break;
                            }
                            catch (OperationCanceledException)
                            {
                                break;
                            }
                            catch (Exception exc)
                            {
                                // Only I- and P-frame errors count as video errors, and only AUDIO
                                // as audio errors. Other types mark the row but change no counter.
                                syncContext.Send(x =>
                                {
                                    // If the listing thread has not added this row yet, nothing is
                                    // marked, but the counter below still grows.
                                    var row = FindDgvFramesRow(item.streamPosition);
                                    if (row != null)
                                    {
                                        row.Cells[colImage.Name].Value = errorBitmap;
                                        row.Cells[colDecodingResult.Name].Value = Messages.Error;
                                        row.Cells[colDecodingResult.Name].Style.ForeColor = System.Drawing.Color.Red;
                                        // The cell shows only the Error message, and the tooltip
                                        // carries the exception text built by UnitedMessage.
                                        row.Cells[colDecodingResult.Name].ToolTipText = exc.UnitedMessage();
                                    }
                                    switch (item.type)
                                    {
                                        case FrameType.VideoI:
                                        case FrameType.VideoP:
                                            // The counter is parsed back from the label text, so
                                            // the label must start with an integer.
                                            lbVideoDecodeErrorTotal.Text = (Convert.ToInt32(lbVideoDecodeErrorTotal.Text) + 1).ToString();
                                            break;
                                        case FrameType.Audio:
                                            // Same parsing rule for the audio label. Example: "2"
                                            // becomes "3".
                                            lbAudioDecodeErrorTotal.Text = (Convert.ToInt32(lbAudioDecodeErrorTotal.Text) + 1).ToString();
                                            break;
                                        default:
                                            break;
                                    }
                                }, null);
                            }
                            finally
                            {
                                // Runs for skipped and failed frames as well, and on break, so the
                                // bar tracks every entry handled.
                                syncContext.Send(x =>
                                {
                                    // Value becomes the number of entries handled: 1 after the
                                    // first, and frameStatistic.Count, which equals Maximum, after
                                    // the last.
                                    pbDecodeFrames.Value = seqNumber + 1;
                                    ++seqNumber;
                                }, null);
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exc)
            {
                try { Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(exc); } catch { }
            }
            finally
            {
                // The stream object belongs to the caller of ShowDialog and outlives the dialog,
                // so its position is put back. A failure while restoring is swallowed.
                if (frameStream != null && streamPosition != -1)
                {
                    try { frameStream.StreamPosition = streamPosition; } catch { }
                }
                // Each decoder is disposed in its own try, so a failure in one does not skip the
                // other.
                if (videoDecoder != null)
                {
                    try { videoDecoder.Dispose(); }
                    catch { }
                    finally { videoDecoder = null; }
                }
                if (audioDecoder != null)
                {
                    try { audioDecoder.Dispose(); }
                    catch { }
                    finally { audioDecoder = null; }
                }
            }
        }

        /// <summary>
        /// Only AUDIO, IFRAME and PFRAME are decoded, and other types leave the row unchanged.
        /// Results are written to the grid through syncContext.
        /// </summary>
        private void DecodeFrame(RecordFileStreamBase.RawFrame frame, FFmpegWrapper.IVideoDecoder videoDecoder, FFmpegWrapper.IAudioDecoder audioDecoder, System.Drawing.Bitmap audioFrameBitmap)
        {
            // Called on the decoding thread. Decoding happens here, and only the grid update runs
            // inside Send on the UI thread.
            switch (frame.Type)
            {
                case FrameType.Audio:
                    // Success is recorded only after DecodeAudio returns. If it throws, the
                    // exception leaves this method and the caller marks the row as an error.
                    if (audioDecoder != null)
                    {
                        DecodeAudio(audioDecoder, frame);
                        syncContext.Send(x =>
                        {
                            // Looked up by the frame's own position, which the caller has already
                            // checked against the statistic entry.
                            var row = FindDgvFramesRow(frame.StreamPosition);
                            if (row != null)
                            {
                                row.Cells[colDecodingResult.Name].Value = Messages.Success;
                                // The shared bitmap is set without a Tag, so HideRowImage and the
                                // close handler leave it alone.
                                row.Cells[colImage.Name].Value = audioFrameBitmap;
                                // Changes nothing for audio rows: with no path in the result Tag
                                // no thumbnail is loaded, and without a bool image Tag the preview
                                // is left as it was.
                                ActualizeRowImage(row);
                            }
                        }, null);
                    }
                    break;
                case FrameType.VideoI:
                case FrameType.VideoP:
                    if (videoDecoder != null)
                    {
                        // Declared outside the try, so the finally can dispose it whichever
                        // attempt produced it.
                        System.Drawing.Bitmap bitmap = null;
                        try
                        {
                            bitmap = DecodeVideo(videoDecoder, frame);
                            // An I-frame gets up to three decode attempts in total, and a P-frame
                            // gets one. A null result after that becomes a decoding error.
                            if (bitmap == null && frame.Type == FrameType.VideoI) bitmap = DecodeVideo(videoDecoder, frame);
                            if (bitmap == null && frame.Type == FrameType.VideoI) bitmap = DecodeVideo(videoDecoder, frame);
                            if (bitmap == null)
                            {
                                // Passes through to the caller's catch, so the row gets the error
                                // bitmap and, for I- and P-frames, the video error counter grows.
                                throw new Exception(ErrorMessages.NoDecodingResultException);
                            }
                            // A cancellation here skips saving the file. The bitmap is still
                            // disposed in the finally.
                            fillFramesCancelToken.ThrowIfCancellationRequested();
                            // The decoded bitmap is written to a temporary .bmp file and disposed
                            // in the finally block. The row keeps only the path, and ShowRowImage
                            // loads a thumbnail while the row is displayed.
                            String bitmapFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                            bitmapFileName = bitmapFileName.Replace(System.IO.Path.GetExtension(bitmapFileName), ".bmp");
                            bitmap.Save(bitmapFileName);
                            syncContext.Send(x =>
                            {
                                var row = FindDgvFramesRow(frame.StreamPosition);
                                // The row is not in the grid yet, so the file would have no owner
                                // to delete it on close.
                                if (row == null)
                                {
                                    try { System.IO.File.Delete(bitmapFileName); }
                                    catch { }
                                }
                                else
                                {
                                    // The path is stored before ActualizeRowImage runs. A
                                    // displayed row therefore loads its thumbnail at once, and a
                                    // row off screen loads it later through RowStateChanged.
                                    row.Cells[colDecodingResult.Name].Value = Messages.Success;
                                    row.Cells[colDecodingResult.Name].Tag = bitmapFileName;
                                    ActualizeRowImage(row);
                                }
                            }, null);
                        }
                        finally
                        {
                            // The decoded bitmap is disposed here in every case. Any thumbnail
                            // shown later is a separate Bitmap loaded from the file.
                            if (bitmap != null)
                            {
                                try { bitmap.Dispose(); }
                                catch { }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The last argument tells the decoder whether the frame is an I-frame.
        /// </summary>
        private Bitmap DecodeVideo(FFmpegWrapper.IVideoDecoder videoDecoder, RecordFileStreamBase.RawFrame frame)
        {
            // IsPtrContent chooses between the frame's unmanaged pointer and its managed array,
            // and both calls pass the same length. A null return means no picture, and DecodeFrame
            // retries that for I-frames.
            return frame.IsPtrContent ? videoDecoder.DecodeFrame(frame.ContentPtr, frame.Frame_Length, frame.Type == FrameType.VideoI) :
                videoDecoder.DecodeFrame(frame.Content, frame.Frame_Length, frame.Type == FrameType.VideoI);
        }

        /// <summary>
        /// Throws when the decoder yields no data. The caller marks that frame as a decoding error.
        /// </summary>
        private void DecodeAudio(FFmpegWrapper.IAudioDecoder audioDecoder, RecordFileStreamBase.RawFrame frame)
        {
            int audioDataLength = 0;
            if (frame.IsPtrContent)
            {
                audioDecoder.DecodeFrame(frame.ContentPtr, frame.Frame_Length, out audioDataLength);
            }
            else
            {
                audioDecoder.DecodeFrame(frame.Content, frame.Frame_Length, out audioDataLength, 0);
            }
            // Only the length is checked, and the decoded samples are not kept by this form.
            if (audioDataLength == 0)
            {
                throw new Exception(ErrorMessages.NoDecodingResultException);
            }
        }

        /// <summary>
        /// Must run on the UI thread, and each caller invokes it inside a syncContext.Send
        /// callback. Convert.ToInt64 turns the stored cell value back into a number, so the column
        /// must hold a numeric value.
        /// </summary>
        private System.Windows.Forms.DataGridViewRow FindDgvFramesRow(Int64 frameStreamPosition)
        {
            // Each lookup scans every row. If positions repeat, the first matching row is
            // returned.
            return dgvFrames.Rows.Cast<System.Windows.Forms.DataGridViewRow>()
                .FirstOrDefault(r => Convert.ToInt64(r.Cells[colPosition.Name].Value) == frameStreamPosition);
        }

        /// <summary>
        /// Thumbnails follow visibility and selection, so only displayed rows hold loaded images.
        /// </summary>
        private void dgvFrames_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Only Displayed and Selected changes matter. A row that scrolls out of view loses
            // Displayed, and its thumbnail is disposed.
            if (e.StateChanged.HasFlag(DataGridViewElementStates.Displayed) || e.StateChanged.HasFlag(DataGridViewElementStates.Selected))
            {
                ActualizeRowImage(e.Row);
            }
        }

        /// <summary>
        /// Called from RowStateChanged and from DecodeFrame's Send callbacks, so it runs on the UI
        /// thread in both cases.
        /// </summary>
        private void ActualizeRowImage(DataGridViewRow row)
        {
            if (row.State.HasFlag(DataGridViewElementStates.Displayed))
            {
                ShowRowImage(row);
            }
            else
            {
                HideRowImage(row);
            }
            // The preview refresh runs after the load or unload, so a thumbnail just loaded on the
            // selected row appears at once.
            ShowFormImage(row);
        }

        /// <summary>
        /// Loads a thumbnail only when the row has none yet and the form is not closing. Tag true
        /// marks the image as owned by the row.
        /// </summary>
        private void ShowRowImage(DataGridViewRow row)
        {
            if (row.Cells[colImage.Name].Tag == null)
            {
                // Once FormClosing has cancelled, no new bitmap is created, so the set of
                // thumbnails FormClosed disposes stops growing.
                if (!fillFramesTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        string bitmapFileName = row.Cells[colDecodingResult.Name].Tag as string;
                        if (!String.IsNullOrEmpty(bitmapFileName))
                        {
                            // A Bitmap built from a file keeps that file open while it lives. This
                            // is why FormClosed disposes thumbnails before deleting their files.
                            row.Cells[colImage.Name].Value = new System.Drawing.Bitmap(bitmapFileName);
                            row.Cells[colImage.Name].Tag = true;
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Disposes only images the row owns, which are those with a bool Tag.
        /// </summary>
        private void HideRowImage(DataGridViewRow row)
        {
            if (row.Cells[colImage.Name].Tag is bool)
            {
                // The preview may be showing this very bitmap, so it is detached before the
                // dispose below.
                if (pbVideoFrameImage.Image == row.Cells[colImage.Name].Value)
                {
                    pbVideoFrameImage.Image = null;
                }
                try
                {
                    (row.Cells[colImage.Name].Value as IDisposable).Dispose();
                }
                catch { }
                finally
                {
                    row.Cells[colImage.Name].Value = null;
                    row.Cells[colImage.Name].Tag = null;
                }
            }
        }

        /// <summary>
        /// Only a loaded thumbnail is shown. Otherwise the preview keeps its previous image.
        /// </summary>
        private void ShowFormImage(DataGridViewRow row)
        {
            // Needs both selection and a loaded thumbnail. A selected row off screen has none
            // loaded, so selecting it changes nothing until it is displayed.
            if (row.State.HasFlag(DataGridViewElementStates.Selected) && row.Cells[colImage.Name].Tag is bool)
            {
                // The preview shares the row's Bitmap instead of copying it, which is why the
                // preview is detached before any disposal.
                pbVideoFrameImage.Image = (System.Drawing.Bitmap)row.Cells[colImage.Name].Value;
            }

        }
        #endregion

        #region Windows Vorm Designer
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this check fails and only
            // base.Dispose does work. Grid cell bitmaps are handled by FormClosed, not here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileStatisticForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnExit = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lbFileName = new System.Windows.Forms.Label();
            this.lblFirstFrameTime = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblLastFrameTime = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblDuration = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblVideoframesTotalCount = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblIntraframesTotalCount = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblGOPGroupSize = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.lblAudioframesTotal = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lblAudioStreamesTotal = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.dgvFrames = new System.Windows.Forms.DataGridView();
            this.ccolSerNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ccolSerNumInStream = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ccolType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ccolSerNumInGOP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ccolTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPosition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ccolSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ccolStreamId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colImage = new System.Windows.Forms.DataGridViewImageColumn();
            this.colDecodingResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gpFrameStatistic = new System.Windows.Forms.GroupBox();
            this.label17 = new System.Windows.Forms.Label();
            this.lblNonEmptyVideoFramesTotalCount = new System.Windows.Forms.Label();
            this.lbAudioDecodeErrorTotal = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.lbVideoDecodeErrorTotal = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.pbVideoFrameImage = new System.Windows.Forms.PictureBox();
            this.gbFormat = new System.Windows.Forms.GroupBox();
            this.lbAudioFormat = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.lbVideoFormat = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.pbFillFramesCollection = new System.Windows.Forms.ProgressBar();
            this.pbDecodeFrames = new System.Windows.Forms.ProgressBar();
            this.label4 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFrames)).BeginInit();
            this.gpFrameStatistic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbVideoFrameImage)).BeginInit();
            this.gbFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Name = "btnExit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbFileName
            // 
            resources.ApplyResources(this.lbFileName, "lbFileName");
            this.lbFileName.ForeColor = System.Drawing.Color.Blue;
            this.lbFileName.Name = "lbFileName";
            // 
            // lblFirstFrameTime
            // 
            resources.ApplyResources(this.lblFirstFrameTime, "lblFirstFrameTime");
            this.lblFirstFrameTime.ForeColor = System.Drawing.Color.Blue;
            this.lblFirstFrameTime.Name = "lblFirstFrameTime";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lblLastFrameTime
            // 
            resources.ApplyResources(this.lblLastFrameTime, "lblLastFrameTime");
            this.lblLastFrameTime.ForeColor = System.Drawing.Color.Blue;
            this.lblLastFrameTime.Name = "lblLastFrameTime";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // lblDuration
            // 
            resources.ApplyResources(this.lblDuration, "lblDuration");
            this.lblDuration.ForeColor = System.Drawing.Color.Blue;
            this.lblDuration.Name = "lblDuration";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lblVideoframesTotalCount
            // 
            resources.ApplyResources(this.lblVideoframesTotalCount, "lblVideoframesTotalCount");
            this.lblVideoframesTotalCount.ForeColor = System.Drawing.Color.Blue;
            this.lblVideoframesTotalCount.Name = "lblVideoframesTotalCount";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // lblIntraframesTotalCount
            // 
            resources.ApplyResources(this.lblIntraframesTotalCount, "lblIntraframesTotalCount");
            this.lblIntraframesTotalCount.ForeColor = System.Drawing.Color.Blue;
            this.lblIntraframesTotalCount.Name = "lblIntraframesTotalCount";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // lblGOPGroupSize
            // 
            resources.ApplyResources(this.lblGOPGroupSize, "lblGOPGroupSize");
            this.lblGOPGroupSize.ForeColor = System.Drawing.Color.Blue;
            this.lblGOPGroupSize.Name = "lblGOPGroupSize";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // lblAudioframesTotal
            // 
            resources.ApplyResources(this.lblAudioframesTotal, "lblAudioframesTotal");
            this.lblAudioframesTotal.ForeColor = System.Drawing.Color.Blue;
            this.lblAudioframesTotal.Name = "lblAudioframesTotal";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // lblAudioStreamesTotal
            // 
            resources.ApplyResources(this.lblAudioStreamesTotal, "lblAudioStreamesTotal");
            this.lblAudioStreamesTotal.ForeColor = System.Drawing.Color.Blue;
            this.lblAudioStreamesTotal.Name = "lblAudioStreamesTotal";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // dgvFrames
            // 
            resources.ApplyResources(this.dgvFrames, "dgvFrames");
            this.dgvFrames.AllowUserToAddRows = false;
            this.dgvFrames.AllowUserToDeleteRows = false;
            this.dgvFrames.AllowUserToResizeColumns = false;
            this.dgvFrames.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.dgvFrames.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvFrames.BackgroundColor = System.Drawing.Color.White;
            this.dgvFrames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvFrames.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ccolSerNum,
            this.ccolSerNumInStream,
            this.ccolType,
            this.ccolSerNumInGOP,
            this.ccolTime,
            this.colPosition,
            this.ccolSize,
            this.ccolStreamId,
            this.colImage,
            this.colDecodingResult});
            this.dgvFrames.GridColor = System.Drawing.SystemColors.ControlLight;
            this.dgvFrames.MultiSelect = false;
            this.dgvFrames.Name = "dgvFrames";
            this.dgvFrames.ReadOnly = true;
            this.dgvFrames.RowHeadersVisible = false;
            this.dgvFrames.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvFrames.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dgvFrames_RowStateChanged);
            // 
            // ccolSerNum
            // 
            this.ccolSerNum.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ccolSerNum.FillWeight = 12.80928F;
            resources.ApplyResources(this.ccolSerNum, "ccolSerNum");
            this.ccolSerNum.Name = "ccolSerNum";
            this.ccolSerNum.ReadOnly = true;
            this.ccolSerNum.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ccolSerNumInStream
            // 
            this.ccolSerNumInStream.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ccolSerNumInStream.FillWeight = 19.21392F;
            resources.ApplyResources(this.ccolSerNumInStream, "ccolSerNumInStream");
            this.ccolSerNumInStream.Name = "ccolSerNumInStream";
            this.ccolSerNumInStream.ReadOnly = true;
            this.ccolSerNumInStream.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ccolType
            // 
            this.ccolType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ccolType.FillWeight = 12.80928F;
            resources.ApplyResources(this.ccolType, "ccolType");
            this.ccolType.Name = "ccolType";
            this.ccolType.ReadOnly = true;
            this.ccolType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ccolSerNumInGOP
            // 
            this.ccolSerNumInGOP.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ccolSerNumInGOP.FillWeight = 14.94416F;
            resources.ApplyResources(this.ccolSerNumInGOP, "ccolSerNumInGOP");
            this.ccolSerNumInGOP.Name = "ccolSerNumInGOP";
            this.ccolSerNumInGOP.ReadOnly = true;
            // 
            // ccolTime
            // 
            this.ccolTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ccolTime.FillWeight = 32.0232F;
            resources.ApplyResources(this.ccolTime, "ccolTime");
            this.ccolTime.Name = "ccolTime";
            this.ccolTime.ReadOnly = true;
            // 
            // colPosition
            // 
            this.colPosition.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colPosition.FillWeight = 25.61856F;
            resources.ApplyResources(this.colPosition, "colPosition");
            this.colPosition.Name = "colPosition";
            this.colPosition.ReadOnly = true;
            // 
            // ccolSize
            // 
            this.ccolSize.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ccolSize.FillWeight = 19.21392F;
            resources.ApplyResources(this.ccolSize, "ccolSize");
            this.ccolSize.Name = "ccolSize";
            this.ccolSize.ReadOnly = true;
            this.ccolSize.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ccolStreamId
            // 
            this.ccolStreamId.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ccolStreamId.FillWeight = 12.80928F;
            resources.ApplyResources(this.ccolStreamId, "ccolStreamId");
            this.ccolStreamId.Name = "ccolStreamId";
            this.ccolStreamId.ReadOnly = true;
            this.ccolStreamId.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colImage
            // 
            this.colImage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colImage.FillWeight = 6F;
            resources.ApplyResources(this.colImage, "colImage");
            this.colImage.Name = "colImage";
            this.colImage.ReadOnly = true;
            // 
            // colDecodingResult
            // 
            this.colDecodingResult.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colDecodingResult.FillWeight = 29.88832F;
            resources.ApplyResources(this.colDecodingResult, "colDecodingResult");
            this.colDecodingResult.Name = "colDecodingResult";
            this.colDecodingResult.ReadOnly = true;
            // 
            // gpFrameStatistic
            // 
            resources.ApplyResources(this.gpFrameStatistic, "gpFrameStatistic");
            this.gpFrameStatistic.Controls.Add(this.label17);
            this.gpFrameStatistic.Controls.Add(this.lblNonEmptyVideoFramesTotalCount);
            this.gpFrameStatistic.Controls.Add(this.lbAudioDecodeErrorTotal);
            this.gpFrameStatistic.Controls.Add(this.label15);
            this.gpFrameStatistic.Controls.Add(this.lbVideoDecodeErrorTotal);
            this.gpFrameStatistic.Controls.Add(this.label12);
            this.gpFrameStatistic.Controls.Add(this.pbVideoFrameImage);
            this.gpFrameStatistic.Controls.Add(this.label9);
            this.gpFrameStatistic.Controls.Add(this.label3);
            this.gpFrameStatistic.Controls.Add(this.lblAudioStreamesTotal);
            this.gpFrameStatistic.Controls.Add(this.lblFirstFrameTime);
            this.gpFrameStatistic.Controls.Add(this.label8);
            this.gpFrameStatistic.Controls.Add(this.label5);
            this.gpFrameStatistic.Controls.Add(this.lblAudioframesTotal);
            this.gpFrameStatistic.Controls.Add(this.lblLastFrameTime);
            this.gpFrameStatistic.Controls.Add(this.label13);
            this.gpFrameStatistic.Controls.Add(this.label7);
            this.gpFrameStatistic.Controls.Add(this.lblGOPGroupSize);
            this.gpFrameStatistic.Controls.Add(this.lblDuration);
            this.gpFrameStatistic.Controls.Add(this.label11);
            this.gpFrameStatistic.Controls.Add(this.label6);
            this.gpFrameStatistic.Controls.Add(this.lblIntraframesTotalCount);
            this.gpFrameStatistic.Controls.Add(this.lblVideoframesTotalCount);
            this.gpFrameStatistic.Name = "gpFrameStatistic";
            this.gpFrameStatistic.TabStop = false;
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // lblNonEmptyVideoFramesTotalCount
            // 
            resources.ApplyResources(this.lblNonEmptyVideoFramesTotalCount, "lblNonEmptyVideoFramesTotalCount");
            this.lblNonEmptyVideoFramesTotalCount.ForeColor = System.Drawing.Color.Blue;
            this.lblNonEmptyVideoFramesTotalCount.Name = "lblNonEmptyVideoFramesTotalCount";
            // 
            // lbAudioDecodeErrorTotal
            // 
            resources.ApplyResources(this.lbAudioDecodeErrorTotal, "lbAudioDecodeErrorTotal");
            this.lbAudioDecodeErrorTotal.ForeColor = System.Drawing.Color.Red;
            this.lbAudioDecodeErrorTotal.Name = "lbAudioDecodeErrorTotal";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.ForeColor = System.Drawing.Color.Red;
            this.label15.Name = "label15";
            // 
            // lbVideoDecodeErrorTotal
            // 
            resources.ApplyResources(this.lbVideoDecodeErrorTotal, "lbVideoDecodeErrorTotal");
            this.lbVideoDecodeErrorTotal.ForeColor = System.Drawing.Color.Red;
            this.lbVideoDecodeErrorTotal.Name = "lbVideoDecodeErrorTotal";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.ForeColor = System.Drawing.Color.Red;
            this.label12.Name = "label12";
            // 
            // pbVideoFrameImage
            // 
            resources.ApplyResources(this.pbVideoFrameImage, "pbVideoFrameImage");
            this.pbVideoFrameImage.Name = "pbVideoFrameImage";
            this.pbVideoFrameImage.TabStop = false;
            // 
            // gbFormat
            // 
            resources.ApplyResources(this.gbFormat, "gbFormat");
            this.gbFormat.Controls.Add(this.lbAudioFormat);
            this.gbFormat.Controls.Add(this.label14);
            this.gbFormat.Controls.Add(this.lbVideoFormat);
            this.gbFormat.Controls.Add(this.label10);
            this.gbFormat.Controls.Add(this.lbFileName);
            this.gbFormat.Controls.Add(this.label1);
            this.gbFormat.Name = "gbFormat";
            this.gbFormat.TabStop = false;
            // 
            // lbAudioFormat
            // 
            resources.ApplyResources(this.lbAudioFormat, "lbAudioFormat");
            this.lbAudioFormat.ForeColor = System.Drawing.Color.Blue;
            this.lbAudioFormat.Name = "lbAudioFormat";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // lbVideoFormat
            // 
            resources.ApplyResources(this.lbVideoFormat, "lbVideoFormat");
            this.lbVideoFormat.ForeColor = System.Drawing.Color.Blue;
            this.lbVideoFormat.Name = "lbVideoFormat";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // pbFillFramesCollection
            // 
            resources.ApplyResources(this.pbFillFramesCollection, "pbFillFramesCollection");
            this.pbFillFramesCollection.Name = "pbFillFramesCollection";
            // 
            // pbDecodeFrames
            // 
            resources.ApplyResources(this.pbDecodeFrames, "pbDecodeFrames");
            this.pbDecodeFrames.Name = "pbDecodeFrames";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // FileStatisticForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.Controls.Add(this.label16);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pbDecodeFrames);
            this.Controls.Add(this.pbFillFramesCollection);
            this.Controls.Add(this.gbFormat);
            this.Controls.Add(this.gpFrameStatistic);
            this.Controls.Add(this.dgvFrames);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileStatisticForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileStatisticForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FileStatisticForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFrames)).EndInit();
            this.gpFrameStatistic.ResumeLayout(false);
            this.gpFrameStatistic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbVideoFrameImage)).EndInit();
            this.gbFormat.ResumeLayout(false);
            this.gbFormat.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Has DialogResult Cancel and is the form's CancelButton, so a click or Esc both end
        /// ShowDialog with Cancel.
        /// </summary>
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbFileName;
        private System.Windows.Forms.Label lblFirstFrameTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblLastFrameTime;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblDuration;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblVideoframesTotalCount;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblIntraframesTotalCount;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblGOPGroupSize;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblAudioframesTotal;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label lblAudioStreamesTotal;
        private System.Windows.Forms.Label label8;
        /// <summary>
        /// Read-only with single full-row selection. Rows are added only by the listing thread
        /// through syncContext, and FindDgvFramesRow searches them by colPosition.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvFrames;
        private System.Windows.Forms.GroupBox gpFrameStatistic;
        private System.Windows.Forms.GroupBox gbFormat;
        private System.Windows.Forms.Label lbAudioFormat;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label lbVideoFormat;
        private System.Windows.Forms.Label label10;
        /// <summary>
        /// Shows the selected row's thumbnail Bitmap itself, shared with the grid cell rather than
        /// copied.
        /// </summary>
        private System.Windows.Forms.PictureBox pbVideoFrameImage;
        /// <summary>
        /// This label and lbVideoDecodeErrorTotal hold their counters as text, which DecodeFrames
        /// parses and rewrites on every error.
        /// </summary>
        private System.Windows.Forms.Label lbAudioDecodeErrorTotal;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lbVideoDecodeErrorTotal;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.DataGridViewTextBoxColumn ccolSerNum;
        /// <summary>
        /// Holds the running count of video frames for video rows, or the per-stream audio number
        /// for audio rows.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ccolSerNumInStream;
        private System.Windows.Forms.DataGridViewTextBoxColumn ccolType;
        /// <summary>
        /// Shows the GOP position for non-audio rows and an empty string for audio rows.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ccolSerNumInGOP;
        private System.Windows.Forms.DataGridViewTextBoxColumn ccolTime;
        /// <summary>
        /// Holds each row's stream position, the key by which decode results and errors are matched
        /// to rows.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colPosition;
        private System.Windows.Forms.DataGridViewTextBoxColumn ccolSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn ccolStreamId;
        /// <summary>
        /// Cells hold nothing, a shared audio or error bitmap, or an owned thumbnail marked by a
        /// bool Tag.
        /// </summary>
        private System.Windows.Forms.DataGridViewImageColumn colImage;
        /// <summary>
        /// Shows NotDone, Success or Error. For decoded video frames its Tag holds the temporary
        /// bitmap path.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colDecodingResult;
        /// <summary>
        /// Tracks rows added, while pbDecodeFrames tracks entries handled. Both take
        /// frameStatistic.Count as their Maximum.
        /// </summary>
        private System.Windows.Forms.ProgressBar pbFillFramesCollection;
        private System.Windows.Forms.ProgressBar pbDecodeFrames;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        /// <summary>
        /// Set once in ShowDialog from the stream's own count and never updated afterwards.
        /// </summary>
        private System.Windows.Forms.Label lblNonEmptyVideoFramesTotalCount;

        #endregion
    }

}
