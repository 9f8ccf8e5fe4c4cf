/*
 * Represents a read-only record marked as coming from an SD card, whose data arrives through one
 * network frame stream. The constructor hooks the stream's load events while less than 1 MiB has
 * arrived. The handlers queue a thumbnail build on the thread pool once enough data exists,
 * guarded by _gettingSnapshot, which GetCallSnapshot clears when it finishes.
 * GetSaveInArchiveController builds a background job that finishes downloading the stream and
 * writes it under the archive folder, as an AVI file or, for a still frame, as a JPEG. Write and
 * archive-management members inherited from BaseRecord throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Peldatro.Intercom.Components;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Properties;
using Peldatro.CameraStream;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using System.ComponentModel;

using VideoSource;
using System.Data;
using Peldatro.AVIWrapper;
using Peldatro.FFmpegWrapper;
using Peldatro.AudioVideoFormats;

namespace Peldatro.Intercom.Recording
{

    public class RemoteRecord : BaseRecord, IDisposable
    {
        /// <summary>
        /// Set when a thumbnail work item is queued and cleared only in GetCallSnapshot's finally
        /// block, so repeated progress events cannot queue a second work item while one is pending.
        /// </summary>
        private bool _gettingSnapshot;

        /// <summary>
        /// The single stream this record reads. GetFrameStreams hands out this same instance and
        /// Dispose disposes it.
        /// </summary>
        private FrameStreamNetwork _frameStream;

        /// <summary>
        /// End time supplied by the creator and returned unchanged; unlike TotalDuration it is not
        /// derived from the stream.
        /// </summary>
        private DateTime _endDate;

        public override DateTime EndDate
        {
            get
            {
                return _endDate;
            }
        }

        /// <summary>
        /// Stream duration in milliseconds, or zero when no stream is set.
        /// </summary>
        public TimeSpan TotalDuration
        {
            get
            {
                if (_frameStream != null)
                {
                    return TimeSpan.FromMilliseconds(_frameStream.Duration);
                }
                else
                {
                    return TimeSpan.FromMilliseconds(0);
                }
            }
        }

        /// <summary>
        /// Any duration above 0.1 ms counts as video, so a zero-duration stream is not video and
        /// gets its thumbnail without waiting for the 1 MiB threshold.
        /// </summary>
        public bool IsVideo
        {
            get
            {
                return TotalDuration.TotalMilliseconds > 0.1;
            }
        }

        #region Создание

        /// <summary>
        /// Порог для расчета превью
        /// </summary>
        private static long minVideoSizeBytes = 1048576;

        public RemoteRecord(DateTime beginDate, DateTime endDate, Components.Intercom source, FrameStreamNetwork frameStream)
            : base(beginDate, source)
        {
            // The record is marked as SD-card sourced and already finished, so Validate and
            // callers never see it as still being written.
            Attribute = RecordAttributes.SDCard;

            Status = RecordStatus.WriteFinished;

            _endDate = endDate;

            _frameStream = frameStream;


            // With 1 MiB or more already downloaded, no events are hooked, because GetThumbnail
            // then goes straight to the base thumbnail. Below that, the handlers wait for enough
            // data.
            if (_frameStream.DownloadedBytes < minVideoSizeBytes)
            {
                _frameStream.LoadProgressChanged += new EventHandler<FrameStreamNetwork.LoadProgressChangedArgs>(frameStream_LoadProgressChanged);
                _frameStream.LoadComplete += new LoadCompleteDelegate(frameStream_LoadComplete);
            }

            FirstFileFullName = _frameStream.FileFullName;
        }

        /// <summary>
        /// Progress only matters for video; a non-video stream is handled when LoadComplete fires.
        /// </summary>
        private void frameStream_LoadProgressChanged(object sender, FrameStreamNetwork.LoadProgressChangedArgs e)
        {
            if (IsVideo)
            {
                ProcessLoadProgressChanged(e.DownloadedBytes);
            }
        }

        /// <summary>
        /// Completion is forwarded for every stream, but a video still needs 1 MiB at that point
        /// before a thumbnail is queued.
        /// </summary>
        private void frameStream_LoadComplete(object sender, LoadCompleteEventArgs args)
        {
            ProcessLoadProgressChanged(args.DownloadedBytes);
        }

        /// <summary>
        /// Example: a video at 600,000 downloaded bytes does nothing; at 1,048,576 bytes a
        /// GetThumbnail call is queued. A non-video stream passes the check at any size. Once
        /// HasThumbnail is true, both handlers are detached, so later events no longer reach here.
        /// </summary>
        private void ProcessLoadProgressChanged(long downloadedBytes)
        {
            //calculate thumbnail for record
            if (!IsVideo || downloadedBytes >= minVideoSizeBytes)
            {
                // Is thumbnail created
                if (HasThumbnail)
                {
                    _frameStream.LoadComplete -= frameStream_LoadComplete;
                    _frameStream.LoadProgressChanged -= frameStream_LoadProgressChanged;
                }
                else
                {
                    if (!_gettingSnapshot)
                    {
                        _gettingSnapshot = true;
                        // Decoding a frame runs off the event thread. The flag set above stays
                        // true until GetCallSnapshot's finally block resets it.
                        ThreadPool.QueueUserWorkItem(obj =>
                            {
                                GetThumbnail();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Opens the stream, reads the first intra frame and converts it to a bitmap, scaled to
        /// size when one is given. It returns null when Open or GetFrameBlank throws, or when no
        /// intra frame exists. Other failures are published through ExceptionManager instead of
        /// being thrown.
        /// </summary>
        public override Bitmap GetCallSnapshot(Size? size = null)
        {
            Bitmap snapshot = null;
            RawFrame frame = null;
            long startPos = 0;
            bool loaded = false;

            try
            {
                try
                {
                    // Records whether a load was already running before Open. Only when it was not
                    // does the success path call EndLoad(0).
                    loaded = (_frameStream as IPreloaded).IsLoading;
                    _frameStream.Open();
                    frame = _frameStream.GetFrameBlank();
                    //Если не открылся поток, выходим в распоследний блок
                }
                catch
                {
                    // Returning here still runs the finally block, which disposes nothing (frame
                    // is still null) and resets _gettingSnapshot.
                    return null;
                }

                //Запоминаем текущую позицию потока
                startPos = _frameStream.StreamPosition;

                //Проверяем является ли интрокадром первый кадр
                if (_frameStream.GetFirstIntraFrame(frame))
                {
                    //возвращаем позицию потока, т.к. он сдвинулся
                    _frameStream.StreamPosition = startPos;

                    if (!loaded)
                    {
                        (_frameStream as IPreloaded).EndLoad(0);
                    }
                    snapshot = PreviewFactory.CreateBitmapFromFrame(frame);

                    // new Bitmap(image, size) draws a scaled copy, so the full-size original is
                    // disposed and replaced by it.
                    if (size != null)
                    {
                        var resizedImage = new Bitmap(snapshot, size.Value);
                        snapshot.Dispose();
                        snapshot = null;
                        snapshot = resizedImage;
                    }
                }
                else
                {
                    // The search moved the stream even without finding an intra frame, so the
                    // position is restored here too and null is returned.
                    _frameStream.StreamPosition = startPos;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(
                    new Exception(
                        string.Format(
                            ErrorMessages.BRecGetCallSnapshotError, FirstFileFullName), e));
            }
            finally
            {
                try
                {
                    if (frame != null)
                        frame.Dispose();
                }
                catch
                {
                }
                // Reset on every exit path, including the early return, so a later progress event
                // can queue another thumbnail attempt.
                _gettingSnapshot = false;
            }
            return snapshot;
        }

        public override Bitmap GetThumbnail()
        {
            // Until the stream is fully loaded or past 1 MiB, a static loading picture stands in
            // for the real thumbnail. The check uses greater-or-equal, as the progress handler
            // does.
            if (_frameStream.IsLoaded || _frameStream.DownloadedBytes >= minVideoSizeBytes)
                return base.GetThumbnail();
            else
                return Resources.SDLoading_130x100;
        }

        /// <summary>
        /// The Bitmap constructor that takes a scan0 pointer uses the frame's pixel buffer without
        /// copying it. The frame must therefore stay alive for as long as the bitmap is used.
        /// </summary>
        private Bitmap BmpFrameToBitmap(BmpFrame bmpFrame)
        {
            return new Bitmap(bmpFrame.Resolution.Width, bmpFrame.Resolution.Height, bmpFrame.Stride, bmpFrame.NetPixelFormat, bmpFrame.Frame_Ptr);
        }

        #endregion

        #region Получение объектов контроллера потока

        /// <summary>
        /// Returns the record's own stream instance, not a new one. Disposing the list's items
        /// disposes this record's stream.
        /// </summary>
        public override List<FrameStream> GetFrameStreams()
        {
            return new List<FrameStream>() { _frameStream };
        }

        /// <summary>
        /// These records have no archive folder of their own, so the system temp path is reported
        /// instead.
        /// </summary>
        public override string GetRecordDirectory()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// Builds one RemoteRecord per stream and row pair. The row's DEVICEIP column is cast to
        /// string and resolved through IntercomManager only once per distinct host; repeated hosts
        /// reuse the cached lookup. Each key must be a FrameStreamNetwork, because the constructor
        /// reads from the stream it is given.
        /// </summary>
        public static List<RemoteRecord> GetRecordListFromDescription(IEnumerable<KeyValuePair<FrameStream, DataRow>> streamDescHeap)
        {
            List<RemoteRecord> recordList = new List<RemoteRecord>();

            Dictionary<string, Components.Intercom> hostHeap = new Dictionary<string, Components.Intercom>();

            foreach (var streamDesc in streamDescHeap)
            {
                Components.Intercom intercom = null;
                string host = (string)streamDesc.Value["DEVICEIP"];
                if (!hostHeap.ContainsKey(host))
                {
                    intercom = IntercomManager.Instance.GetByHost(host);
                    hostHeap.Add(host, intercom);
                }
                else
                {
                    intercom = hostHeap[host];
                }


                // Begin and end dates come from the stream's first and last frame times.
                recordList.Add(new RemoteRecord(
                        streamDesc.Key.FirstFrameTime,
                        streamDesc.Key.LastFrameTime,
                        intercom,
                        streamDesc.Key as FrameStreamNetwork));
            }

            return recordList;
        }
        #endregion

        #region Интерфейс работы с архивом

        /// <summary>
        /// The returned controller wraps a worker delegate and a one-hour TimeSpan. Progress goes
        /// to pBox as a percentage. If the stream was not loaded when the job started, downloading
        /// fills 0 to 50 and writing fills 50 to 100. If it was already loaded, writing fills 0 to
        /// 100. The chosen file name is stored as the worker's Result.
        /// </summary>
        public ThreadController GetSaveInArchiveController(ProgressBox pBox)
        {
            ThreadController rController = new ThreadController(new TimeSpan(1, 0, 0),
                    new DoWorkEventHandler(delegate(object sender, DoWorkEventArgs args)
                        {
                            AviFileManager aviWriter = null;
                            AudioStream aStream = null;
                            VideoStream vStream = null;
                            RawFrame frame = null;
                            try
                            {
                                if (Thread.CurrentThread.Name == null)
                                    Thread.CurrentThread.Name = "Сохранение записи с SD-карты в архиве Intercom";
                                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                                BackgroundWorker worker = sender as BackgroundWorker;

                                // The trailing separator lets the file name be appended below by
                                // plain concatenation.
                                string path = Path.Combine(MainSettingsForm.Instance.AppSettings.CallLogArchivePath, "SD_out") + Path.DirectorySeparatorChar;

                                if (!Directory.Exists(path))
                                {
                                    Directory.CreateDirectory(path);
                                }

                                // The name joins the date string, the intercom's name and the time
                                // string with underscores, using the .avi extension.
                                string fileName = path + ArchiveRecordManager.GetDateString(BeginDate) + "_" +
                                                  Source.Settings.Name +
                                                  "_" + ArchiveRecordManager.GetTimeString(BeginDate) + ".avi";

                                //Если поток еще загружался, то loaded будет равно false, что бы после сохранения повторно не загружать
                                bool loading = _frameStream.IsLoading;
                                // Together with loading, this captures the stream's state before
                                // the job touches it. It decides the progress scaling and whether
                                // a cancelled job must end a load it started itself.
                                var loaded = _frameStream.IsLoaded;

                                _frameStream.Open();

                                // A download starts only when the stream is neither loaded nor
                                // already loading.
                                if (!_frameStream.IsLoaded && !loading)
                                {
                                    _frameStream.BeginLoad();
                                }

                                while (!_frameStream.IsLoaded && _frameStream.IsLoading)
                                {
                                    // First half of the bar. Example: 3,145,728 of 12,582,912
                                    // bytes gives 12.5, shown as 12.
                                    double dprogress = (double) _frameStream.DownloadedBytes/_frameStream.TotalBytes*50;

                                    pBox.ChangeText(
                                        string.Format(Messages.RecordIsBeingSaved, (int) dprogress), "");
                                    Thread.Sleep(250);
                                    // On cancel during download, a load this job started is
                                    // stopped and one started elsewhere keeps running. The worker
                                    // then returns without setting Result.
                                    if (worker.CancellationPending)
                                    {
                                        if (!loading)
                                        {
                                            (_frameStream as IPreloaded).EndLoad(0);
                                        }
                                        return;
                                    }
                                }

                                // Starting point of the write phase: 0 when the stream was loaded
                                // before the job, 50 when the job had to wait for the download.
                                int curPos = loaded ? 0 : 50;

                                pBox.ChangeText(
                                               string.Format(Messages.RecordIsBeingSaved, curPos), "");


                                frame = _frameStream.GetFrameBlank();

                                // If no first frame is returned, nothing is written and only the
                                // file name is reported.
                                if (_frameStream.GetFirstFrame(frame, FrameType.Unknown))
                                {
                                    bool isBmpFrame = frame is BmpFrame;

                                    if (isBmpFrame)
                                    {
                                        // A bitmap frame is saved as a single JPEG picture instead
                                        // of a video.
                                        fileName = fileName.Replace(".avi", ".jpg");
                                    }

                                    // An existing file with the same name is replaced.
                                    if (File.Exists(fileName))
                                    {
                                        File.Delete(fileName);
                                    }

                                    if (isBmpFrame)
                                    {
                                        // The bitmap shares the frame's buffer, so it is saved and
                                        // disposed while the frame is still alive.
                                        using (Bitmap bmp = BmpFrameToBitmap(frame as BmpFrame))
                                        {
                                            bmp.Save(fileName, ImageFormat.Jpeg);
                                        }
                                    }
                                    else
                                    {
                                        // A second stream over the temporary file is opened only
                                        // to read VideoFrameRate and is then disposed; the rate is
                                        // passed to AddVideoStream.
                                        FrameStream preFrameStream =
                                            SourceStream.CreateFrameStream(
                                                new FileInfo(_frameStream.TmpFileName), _frameStream.FirstFrameTime,
                                                false, false, false, false);


                                        preFrameStream.Open();

                                        int frameRate = preFrameStream.VideoFrameRate;

                                        preFrameStream.Dispose();
                                        preFrameStream = null;


                                        AudioDecoder decoder = null;

                                        aviWriter = new AviFileManager(fileName, false);
                                        // The audio track is declared with the stream's sample
                                        // rate, 16 bits and one channel.
                                        aStream = aviWriter.AddAudioStream(_frameStream.WaveFormat.nSamplesPerSec, 16, 1, 0);
                                        // The size argument is width × height × 4, matching the
                                        // 32-bit ARGB format passed with it; for 640 × 480 that is
                                        // 1,228,800 bytes.
                                        vStream = aviWriter.AddVideoStream(false, frameRate,
                                                                           _frameStream.VideoFrameWidth *
                                                                           _frameStream.VideoFrameHeight * 4,
                                                                           _frameStream.VideoFrameWidth,
                                                                           _frameStream.VideoFrameHeight,
                                                                           PixelFormat.Format32bppArgb,
                                                                           _frameStream.VideoFormat.ToFOURCC(), -1);

                                        // The first frame is written here because GetNextFrame
                                        // continues after it.
                                        if (frame.IsAudio)
                                        {
                                            // For the g711R format the decoder is null;
                                            // GetAudioContentPtr then returns the frame's own
                                            // pointer, or IntPtr.Zero.
                                            decoder = GetAudioDecoder(frame.WaveFormat, frame.AudioEncodeType, frame.AudioFormat, frame.AudioBitrate, frame.AudioCodecExtraData);

                                            int firstBufferSize;

                                            var firstPtr = GetAudioContentPtr(frame, decoder, out firstBufferSize);

                                            if (firstPtr != IntPtr.Zero)
                                            {
                                                aStream.AddFrame(firstPtr, firstBufferSize);
                                            }
                                            else
                                            {
                                                // IntPtr.Zero means no decoded or pointer content
                                                // exists, so the managed Content array is written
                                                // with its Length.
                                                aStream.AddFrame(frame.Content, frame.Length);
                                            }
                                        }
                                        else if (frame.IsVideo)
                                        {
                                            // The last argument flags I-frames as key frames in
                                            // the AVI video stream.
                                            vStream.AddFrame(frame.ContentPtr, frame.Length,
                                                             frame.Type == FrameType.VideoI);
                                        }

                                        while (_frameStream.GetNextFrame(frame))
                                        {
                                            // Example: with the stream not loaded before the job,
                                            // position 6,291,456 of 12,582,912 gives 0.5 × 50 + 50
                                            // = 75. With it loaded, the same position gives 50.
                                            double progress = (((double) _frameStream.StreamPosition / _frameStream.TotalBytes) * (loaded ? 100 : 50)) + (loaded ? 0 : 50);

                                            // The text changes only when the whole percentage
                                            // rises.
                                            if ((int) progress > curPos)
                                            {
                                                curPos = (int) progress;
                                                pBox.ChangeText(
                                                    string.Format(Messages.RecordIsBeingSaved, curPos), "");
                                            }

                                            try
                                            {
                                                if (frame.IsAudio)
                                                {
                                                    // When the first frame was video, the decoder is
                                                    // created from the first audio frame met here.
                                                    if (decoder == null)
                                                    {
                                                        decoder = GetAudioDecoder(frame.WaveFormat, frame.AudioEncodeType, frame.AudioFormat, frame.AudioBitrate, frame.AudioCodecExtraData);
                                                    }

                                                    int decodedBufferSize;

                                                    var decodedPtr = GetAudioContentPtr(frame, decoder, out decodedBufferSize);

                                                    if (decodedPtr != IntPtr.Zero)
                                                    {
                                                        aStream.AddFrame(decodedPtr, decodedBufferSize);
                                                    }
                                                    else
                                                    {
                                                        aStream.AddFrame(frame.Content, frame.Length);
                                                    }

                                                }
                                                else if (frame.IsVideo)
                                                {
                                                    vStream.AddFrame(frame.ContentPtr, frame.Length,
                                                                     frame.Type == FrameType.VideoI);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // A failing frame is published and skipped; the loop
                                                // goes on with the next frame.
                                                ExceptionManager.Publish(
                                                    new Exception(
                                                        string.Format(
                                                            ErrorMessages.RRecSaveInArchiveError,
                                                            ToString()), e));
                                            }

                                            if (worker.CancellationPending)
                                            {
                                                break;
                                            }
                                        }
                                        // On cancel the AVI writer is closed and the partial
                                        // file is deleted.
                                        if (worker.CancellationPending)
                                        {
                                            aviWriter.Close();
                                            aviWriter = null;
                                            if (File.Exists(fileName))
                                            {                                                
                                                File.Delete(fileName);
                                            }
                                        }
                                    }
                                }

                                args.Result = fileName;
                            }
                            catch (ThreadAbortException)
                            {
                            }
                            catch (Exception ex)
                            {
                                // Any other error is wrapped with the record's description and
                                // rethrown to the controller. ThreadAbortException is caught above
                                // without wrapping.
                                throw
                                    new Exception(
                                        String.Format(ErrorMessages.RRecSaveInArchiveError, ToString()), ex);
                            }
                            finally
                            {
                                if (frame != null)
                                {
                                    frame.Dispose();
                                    frame = null;
                                }
                                // The writer is closed on every exit, and errors from Close are
                                // ignored so they cannot replace the exception being handled.
                                if (aviWriter != null)
                                {
                                    try
                                    {
                                        aviWriter.Close();
                                    }
                                    catch
                                    {
                                    }
                                    aviWriter = null;
                                }
                            }
                    }));

            return rController;
        }

        /// <summary>
        /// Picks an audio decoder by stream format. g711B uses the B-series decoder and g711R gets
        /// none. Every other format gets an FFmpeg-based decoder whose codec ID comes from
        /// ToFFmpeg52CodecID.
        /// </summary>
        private AudioDecoder GetAudioDecoder(WaveFormatEx waveFormat, int encodeType, StreamFormat format, uint bitrate, byte[] extradata = null)
        {
            AudioDecoder decoder = null;
            
            switch (format)
            {
                case StreamFormat.g711B:
                    decoder = new b900Decoder.BSeriesAudioDecoder(encodeType, waveFormat.nSamplesPerSec, waveFormat.wBitsPerSample, waveFormat.nChannels);
                    break;
                case StreamFormat.g711R:
                    break;
                default:
                    decoder = new AudioDecoder(format.ToFFmpeg52CodecID(), waveFormat, bitrate, extradata);
                    break;
            }
            

            return decoder;
        }

        /// <summary>
        /// Returns a pointer to playable audio and sets its size. With a decoder, the frame is
        /// decoded from its pointer when one is set, otherwise from its byte array. Without a
        /// decoder, the frame's own pointer and Length are returned. When neither applies, it
        /// returns IntPtr.Zero with size 0, so the caller falls back to Content.
        /// </summary>
        private IntPtr GetAudioContentPtr(RawFrame frame, AudioDecoder decoder, out int decodedBufferSize)
        {
            decodedBufferSize = 0;
            var decodedPtr = IntPtr.Zero;

            if (decoder != null)
            {
                if (frame.IsPtrContent && frame.Frame_Ptr != IntPtr.Zero)
                {
                    decodedPtr = decoder.DecodeFrame(frame.ContentPtr, frame.Frame_Length, out decodedBufferSize);
                }
                else
                {
                    decodedPtr = decoder.DecodeFrame(frame.Content, frame.Frame_Length,
                                                     out decodedBufferSize);
                }
            }
            else if (frame.IsPtrContent && frame.Frame_Ptr != IntPtr.Zero)
            {
                decodedPtr = frame.ContentPtr;
                decodedBufferSize = frame.Length;
            }

            return decodedPtr;
        }


        /// <summary>
        /// A record is valid whenever it has a stream.
        /// </summary>
        public override BaseRecord Validate()
        {
            return _frameStream != null ? this : null;
        }

        /// <summary>
        /// Ends any running load before disposing the stream.
        /// </summary>
        public void Dispose()
        {
            if (_frameStream != null)
            {
                (_frameStream as IPreloaded).EndLoad(0);
                _frameStream.Dispose();
            }
        }
        /// <summary>
        /// Expects the file name's text after the last underscore to hold two yyyyMMddHHmmss stamps
        /// separated by a hyphen. Without an underscore, the whole name is parsed, and fewer than
        /// two parts throws. It returns nine values in a fixed order: start, empty text, file name,
        /// 0, the intercom's HTTP host, empty text, 0, end and channel.
        /// </summary>
        public object[] GetDescriptorRowItems()
        {
            int pos = _frameStream.FileName.LastIndexOf("_");
            string[] dates = _frameStream.FileName.Substring(pos < 0 ? 0 : pos + 1).Split(new char[] { '-' });

            DateTime startExt
                = DateTime.ParseExact(dates[0], "yyyyMMddHHmmss",
                                      System.Threading.Thread.CurrentThread.CurrentCulture);

            DateTime endExt
                = DateTime.ParseExact(dates[1], "yyyyMMddHHmmss",
                                      System.Threading.Thread.CurrentThread.CurrentCulture);

            return
                new object[] {
									startExt, 
									"" , 
									_frameStream.FileName, 
									0, 
									(object)this.Source.Settings.HttpHost, 
									"", 
									0, 
									endExt,
                 _frameStream.Channel
                };
        }

        #endregion

        #region Методы, которые не работают для {Type} класса

        /// <summary>
        /// These records are read from their stream only, so adding children, writing snapshots or
        /// metadata, deleting from the archive and archive size all throw
        /// InvalidOperationException.
        /// </summary>
        public override void AddNextChild(object data)
        {
            throw new InvalidOperationException();
        }

        public override void WriteCallSnapshot(Bitmap snapshot)
        {
            throw new InvalidOperationException();
        }

        public override void WriteMetadata()
        {
            throw new InvalidOperationException();
        }


        public override void DeleteFromArchive()
        {
            throw new InvalidOperationException();
        }
        public override long GetSizeInArchive()
        {
            throw new InvalidOperationException();
        }

        #endregion
    }
}
