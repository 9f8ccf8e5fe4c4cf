/*
 * Exports a time range of a recorded source stream to one or more AVI files and shows the progress
 * in this window. Showing the form starts a BackgroundWorker, whose DoWork seeks an intra frame at
 * the range start and then copies frames until the range end, a cancel, a disk-space abort or the
 * end of data; NV12 video is encoded to H264 on the way. A new numbered part file is started when
 * the source moves to a file with different stream parameters, or when the current file nears its
 * size limit at an intra frame. The cancel button pauses the worker through a ManualResetEvent
 * while it asks for confirmation. Progress and completion come back to the UI thread through the
 * worker's events.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using log4net;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.SharpAviExtension;
using VideoSource;

namespace Peldatro.FilePlayerEx
{
    public class ExportProgressForm : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Kept so the worker thread can pass it to Invoke, which runs the cancel-button switch on
        /// the UI thread.
        /// </summary>
        private SwitchCancelButtonEnablingDelegate switchCancelButtonEnablingHandler;
        /// <summary>
        /// Set by DoWork when no starting frame exists; RunWorkerCompleted reads it to show the
        /// no-data message.
        /// </summary>
        private bool isNoData;
        private TimeSpanBound timeSpanBound;

        /// <summary>
        /// Set only by a confirmed cancel; the finally block of DoWork then deletes the file at
        /// FileFullName if it exists.
        /// </summary>
        private bool isFileMustRemoved;
        /// <summary>
        /// The writer for the current output file. DoWork replaces it at each split and sets it to
        /// null in its finally block.
        /// </summary>
        private IFileWriter recorder;
        /// <summary>
        /// Exists only while DoWork runs. Its largest indivisible block is used as headroom when
        /// deciding whether a file is full.
        /// </summary>
        private IndivisibleVideoStreamBlockStatistic _gopSizeStatistic;

        public TimeSpanBound TimeSpanBound
        {
            get { return timeSpanBound; }
            // Stores the result of Clone rather than the caller's instance.
            set { timeSpanBound = (TimeSpanBound)value.Clone(); }
        }
        public SourceStream SourceStream { get; set; }
        public bool IsAudioExported { get; set; }
        public long MaxFileSize
        {
            // With no export running there is no writer, so a new AviFileWriter is created only to
            // read its limit.
            get
            {
                if (recorder != null)
                    return recorder.MaxFileSize;

                BaseFileWriter baseFileWriter = new AviFileWriter();

                return baseFileWriter.MaxFileSize;
            }
        }
        /// <summary>
        /// The base output path; part names are built from it by GetFileFullName.
        /// </summary>
        public string FileFullName { get; set; } = "";

        /// <summary>
        /// Reset when writing begins; the elapsed time shown in ProgressChanged is measured from
        /// it.
        /// </summary>
        private DateTime operationBeginTime = DateTime.Now;
        /// <summary>
        /// Gate checked by each loop pass. It starts unsignaled and is set once writing begins; the
        /// cancel click resets it so the worker waits at WaitOne while the confirmation box is
        /// open.
        /// </summary>
        private readonly ManualResetEvent nonBreak = new ManualResetEvent(false);
        private delegate void InvokeHandler();
        private delegate void SwitchCancelButtonEnablingDelegate(object enabled);

        /// <summary>
        /// Starts at -1 so that the first report, even 0, updates the labels.
        /// </summary>
        private int lastProgress = -1;
        /// <summary>
        /// After this many megabytes of frame content, the free space of the target folder is
        /// checked again.
        /// </summary>
        private readonly int sizeForCheckDiskFreeSpaceMB = 10;
        /// <summary>
        /// Free space at or below this many megabytes makes the export ask the user what to do.
        /// </summary>
        private readonly int guaranteedFreeDiskSpaceMB = 100;

        #region Initialization

        public ExportProgressForm()
        {
            // Runs before InitializeComponent so that ApplyResources there picks resources for the
            // application culture.
            InitLanguage();
            InitializeComponent();
            this.Icon = OEMResources.Items.FormIcon;

            switchCancelButtonEnablingHandler = new SwitchCancelButtonEnablingDelegate(SwitchCancelButtonEnabling);
        }

        /// <summary>
        /// Sets both cultures of the calling thread to the application culture. DoWork calls it
        /// again because the worker runs on another thread. Failures are published and do not stop
        /// the caller.
        /// </summary>
        private void InitLanguage()
        {
            try
            {
                var currentAppCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                Thread.CurrentThread.CurrentUICulture = currentAppCulture;
                Thread.CurrentThread.CurrentCulture = currentAppCulture;
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(exception);
            }
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// Starts the export only after the form is on screen, so the progress labels are visible
        /// from the first report.
        /// </summary>
        private void ExportProgressForm_Shown(object sender, EventArgs e)
        {
            toolStripStatusLabelProcessStatus.Text = Messages.ExportProgress;
            lblRemainingTime.Text = Messages.Calculating;

            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// With an empty postfix it returns FileFullName unchanged. Otherwise the postfix goes
        /// before the extension: dir\clip.avi with "_2" gives dir\clip_2.avi.
        /// </summary>
        private string GetFileFullName(string postfix = "")
        {
            var fileName = FileFullName;

            if (!string.IsNullOrEmpty(postfix))
            {
                var fileDirPath = Path.GetDirectoryName(FileFullName);
                var noExtFilename = Path.GetFileNameWithoutExtension(FileFullName);
                var extension = Path.GetExtension(FileFullName);
                fileName = Path.Combine(fileDirPath, noExtFilename + postfix + extension);
            }

            return fileName;
        }

        /// <summary>
        /// The limit is the writer's MaxFileSize minus twice the largest indivisible block, so a
        /// whole block still fits after the check. If the writer or the statistic is null, the
        /// lifted subtraction yields null and 100 MB is used. Example: 2048 MB max and 5 MB block
        /// give 2038 MB. A null writer or null frame returns false.
        /// </summary>
        protected bool IsCurrentFileSizeLimitReached(BaseFrame frame)
        {
            var targetSize = recorder?.MaxFileSize
                             - 2 * _gopSizeStatistic?.MaxIndivisibleBlock ?? 100 * 1024 * 1024; // 100 mb by default

            if (recorder != null && frame != null)
                return recorder.CurrentFileSize + frame.Length >= targetSize;

            return false;
        }

        /// <summary>
        /// Frame rate comes from the source's created stream for its current file, and size from
        /// the frame. NV12 is recorded as H264 because such frames pass through the encoder. Audio
        /// fields are filled only when audio is exported and the frame carries a WaveFormat.
        /// </summary>
        private AudioVideoStreamParameters GetStreamParams(SourceStream source, RawFrame frame)
        {
            var newFileParams = new AudioVideoStreamParameters()
            {
                videoFrameRate = source.CreatedStreams[source.FileFullName].VideoFrameRate,
                videoWidth = frame.Resolution.Width,
                videoHeight = frame.Resolution.Height,
                videoFormat = frame.VideoFormat == StreamFormat.NV12 ? StreamFormat.H264 : frame.VideoFormat
            };

            if (IsAudioExported)
            {
                var waveParams = frame.WaveFormat;
                if (waveParams != null)
                {
                    newFileParams.audioFormatTag = waveParams.wFormatTag;
                    newFileParams.audioChannels = waveParams.nChannels;
                    newFileParams.audioSamplesPerSec = waveParams.nSamplesPerSec;
                    newFileParams.audioBitsPerSample = waveParams.wBitsPerSample;
                }
            }

            return newFileParams;
        }

        /// <summary>
        /// Runs on the worker thread. It sets up the writer and handlers, loops over frames, and
        /// always cleans up in finally.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            InitLanguage();

            IVideoEncoder videoEncoder = null;
            RawFrame frame = null;
            _gopSizeStatistic = new IndivisibleVideoStreamBlockStatistic();

            var progress = 0;

            var partExportedFile = 1;
            var fileName = "";

            var bytesAfterLastCheck = 0;
            var skipCheckOutDiskSpace = false;
            ChangeFrameStreamEventHandler changeFrameStreamHandler = null;

            fileName = GetFileFullName();
            // Starts at the nearest intra frame so the first file begins decodable; if none is
            // found there, it searches after the low bound.
            frame = SourceStream.GetNearIntraFrame(timeSpanBound.lowBound);
            if (frame == null)
                frame = SourceStream.GetNearIntraFrame(timeSpanBound.lowBound, PositionSeekType.After);

            // The first frame's parameters define the first file. The stream-change handler later
            // replaces them when it starts a new part.
            var aviParameters = frame != null
                ? GetStreamParams(SourceStream, frame)
                : default(AudioVideoStreamParameters);

            try
            {
                if (frame != null)
                {
                    // Only raw NV12 video gets an encoder; frames in any other format are written
                    // as they are.
                    if (frame.VideoFormat == StreamFormat.NV12)
                    {
                        videoEncoder = new VideoEncoder57(StreamFormat.H264, frame.Resolution, 25,
                            12, false, 6000000, frame.PixelFormat);
                    }

                    recorder = CreateRecorder(fileName, aviParameters);

                    var encodeFrameLength = 0;
                    var encodeFramePtr = IntPtr.Zero;
                    var isIntraEncodedFrame = false;

                    operationBeginTime = DateTime.Now;
                    // Opens the gate that the loop waits on.
                    nonBreak.Set();

                    // The worker thread may not touch controls, so the enabling is marshalled to
                    // the UI thread when needed.
                    if (InvokeRequired)
                        Invoke(switchCancelButtonEnablingHandler, true);
                    else
                        btnCancel.Enabled = true;

                    // Statistic failures are published but do not stop the export.
                    void RegisterVideoFrameStatistic(RawFrame regFrame, int frameLength)
                    {
                        try
                        {
                            _gopSizeStatistic?
                                .RegisterVideoFrame(regFrame.VideoFormat, regFrame.Type, (uint)frameLength);
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new CalculatingIndivisibleBlocksStatisticException(
                                SourceStream.FileName, ex));
                        }
                    }

                    // Closes the current file and opens the next part. At the first split the base
                    // file is renamed to _1 and the new part is _2, so clip.avi becomes clip_1.avi
                    // plus clip_2.avi; later parts are _3, _4 and so on.
                    void CreateNewRecorder(AudioVideoStreamParameters newFileParam)
                    {
                        recorder.CloseFile();
                        if (partExportedFile == 1)
                        {
                            File.Move(GetFileFullName(), GetFileFullName($"_{partExportedFile}"));
                        }
                        fileName = GetFileFullName($"_{++partExportedFile}");
                        recorder = CreateRecorder(fileName, newFileParam);
                    }

                    // Runs when the source moves on to its next file. It compares that file's
                    // parameters with the current ones and starts a new part if any field differs.
                    // A frame-rate gap is tolerated up to 5 when both rates are positive: 25
                    // against 30 keeps the file, and 25 against 31 splits it. Errors are published
                    // so the event does not end the export.
                    changeFrameStreamHandler = (stream, args) =>
                    {
                        try
                        {
                            SourceStream source = stream as SourceStream;
                            // Uses whatever value the captured frame variable holds when the event
                            // fires.
                            RawFrame currFrame = frame;

                            AudioVideoStreamParameters newFileParam = GetStreamParams(source, currFrame);

                            // The frame rate is taken from the next file's stream, because
                            // GetStreamParams would read the source's current file.
                            newFileParam.videoFrameRate = source.CreatedStreams[args.NextFileName].VideoFrameRate;

                            if (newFileParam.videoFormat != aviParameters.videoFormat ||
                                newFileParam.videoFrameRate > 0 && aviParameters.videoFrameRate > 0 &&
                                Math.Abs(newFileParam.videoFrameRate - aviParameters.videoFrameRate) > 5 ||
                                newFileParam.videoHeight != aviParameters.videoHeight ||
                                newFileParam.videoWidth != aviParameters.videoWidth ||
                                newFileParam.audioFormat != aviParameters.audioFormat ||
                                newFileParam.audioFormatTag != aviParameters.audioFormatTag ||
                                newFileParam.audioChannels != aviParameters.audioChannels ||
                                newFileParam.audioSamplesPerSec != aviParameters.audioSamplesPerSec ||
                                newFileParam.audioBitsPerSample != aviParameters.audioBitsPerSample)
                            {
                                CreateNewRecorder(newFileParam);
                                aviParameters = newFileParam;
                            }
                        }
                        catch (Exception exception)
                        {
                            ExceptionManager.Publish(exception);
                        }
                    };
                    // Removed again in the finally block, so the handler never outlives this
                    // export.
                    SourceStream.ChangeFrameStream += changeFrameStreamHandler;

                    SourceStream.CheckPreloadedStreamUnloaded = true;

                    // Adds the frame's ContentLength, or its ContentPtrLength if that is zero, to
                    // the running count, then checks the disk. Returns true when the export must
                    // stop.
                    bool CheckOutDiskSpace(RawFrame freeFrame)
                    {
                        if (!skipCheckOutDiskSpace && freeFrame.ContentLength > 0)
                        {
                            bytesAfterLastCheck += freeFrame.ContentLength;
                        }
                        else if (!skipCheckOutDiskSpace && freeFrame.ContentPtrLength > 0)
                        {
                            bytesAfterLastCheck += freeFrame.ContentPtrLength;
                        }

                        return CheckOutDiskSpaceIfNeeded();
                    }

                    // Example: after 10 MB have been written, a folder with 80 MB free triggers
                    // the prompt. Ignore turns off all further checks. Retry checks again without
                    // resetting the count. Any other answer resets the count, and only Abort
                    // returns true.
                    bool CheckOutDiskSpaceIfNeeded()
                    {
                        if (!skipCheckOutDiskSpace && bytesAfterLastCheck >= sizeForCheckDiskFreeSpaceMB * 1024 * 1024)
                        {
                            if (FSTools.GetDirFreeSpace(Path.GetDirectoryName(FileFullName)) <= guaranteedFreeDiskSpaceMB * 1024 * 1024)
                            {
                                var dialogResult = MessageBox.Show(this,
                                    string.Format(Messages.ExportNotEnoughFreeDiskSpace, guaranteedFreeDiskSpaceMB),
                                    Messages.Attention, MessageBoxButtons.AbortRetryIgnore,
                                    MessageBoxIcon.Warning);

                                if (dialogResult == DialogResult.Ignore)
                                {
                                    skipCheckOutDiskSpace = true;
                                    return false;
                                }
                                else if (dialogResult == DialogResult.Retry)
                                {
                                    return CheckOutDiskSpaceIfNeeded();
                                }
                                else
                                {
                                    bytesAfterLastCheck = 0;

                                    return dialogResult == DialogResult.Abort;
                                }
                            }
                            else
                            {
                                bytesAfterLastCheck = 0;
                            }
                        }

                        return false;
                    }

                    // With audio exported every frame type is read; otherwise only video frames
                    // are read.
                    void ReadNextRawFrame(ref RawFrame readFrame)
                    {
                        if (IsAudioExported)
                        {
                            readFrame = SourceStream.GetNextFrame(FrameType.Unknown);
                        }
                        else
                        {
                            readFrame = SourceStream.GetNextVideoFrame();
                        }
                    }

                    // WaitOne blocks while the cancel confirmation is open, so CancellationPending
                    // is read only after the user has answered.
                    while (frame != null && nonBreak.WaitOne() && !backgroundWorker.CancellationPending)
                    {
                        // Stops at the first frame past the range end. A frame exactly at the end
                        // is still written.
                        if (timeSpanBound.highBound < frame.FrameTime)
                            break;

                        // Compressed video is copied through the writer overload that matches the
                        // frame's storage, unmanaged pointer or managed content.
                        if (frame.IsVideo && videoEncoder == null)
                        {
                            RegisterVideoFrameStatistic(frame, frame.Length);

                            if (frame.Frame_Ptr != IntPtr.Zero)
                                recorder.WriteVideoFrame(frame.Frame_Ptr, frame.Frame_Length,
                                    frame.Type == FrameType.VideoI, 0, frame.FrameTime);
                            else
                                recorder.WriteVideoFrame(frame.Content, frame.Frame_Length, 0,
                                    frame.Type == FrameType.VideoI, 0, frame.FrameTime);
                        }
                        else if (frame.Type == FrameType.Audio)
                        {
                            // Only audio with stream id 0 is written, so the file holds at most
                            // one audio track from the source.
                            if (frame.StreamId == 0)
                            {
                                if (frame.Frame_Ptr != IntPtr.Zero)
                                    recorder.WriteAudioFrame(frame.Frame_Ptr, frame.Frame_Length, 0);
                                else
                                    recorder.WriteAudioFrame(frame.Content, frame.Frame_Length, 0, 0);
                            }
                        }
                        else if (frame.IsVideo && videoEncoder != null)
                        {
                            // Encoding uses only the frame's unmanaged pointer; a frame without
                            // one is not written.
                            var srcFramePtr = IntPtr.Zero;
                            var srcFrameLength = 0;

                            if (frame.Frame_Ptr != IntPtr.Zero)
                            {
                                srcFramePtr = frame.Frame_Ptr;
                                srcFrameLength = frame.Frame_Length;
                            }

                            if (srcFramePtr != IntPtr.Zero && srcFrameLength > 0)
                            {
                                encodeFramePtr = videoEncoder.EncodeFrame(srcFramePtr, frame.Stride,
                                    out encodeFrameLength, out isIntraEncodedFrame);
                                RegisterVideoFrameStatistic(frame, encodeFrameLength);

                                if (encodeFramePtr != IntPtr.Zero && encodeFrameLength > 0)
                                {
                                    recorder.WriteVideoFrame(encodeFramePtr, encodeFrameLength, isIntraEncodedFrame);
                                }
                            }
                        }

                        // Progress comes from non-audio frames only. Example: range 0 to 60 s and
                        // a frame at 15 s give 25. Frames before the low bound, from the
                        // intra-frame seek, would go negative and are clamped to 0.
                        if (frame.Type != FrameType.Audio)
                        {
                            progress = (int)((frame.FrameTime - timeSpanBound.lowBound).TotalMilliseconds /
                                             (timeSpanBound.highBound - timeSpanBound.lowBound).TotalMilliseconds *
                                             100);
                            if (progress < 0) progress = 0;
                            this.backgroundWorker.ReportProgress(progress);
                        }

                        // The disk check comes after the write, so the frame just processed counts
                        // toward the threshold.
                        if (CheckOutDiskSpace(frame))
                            break;

                        try
                        {
                            // Reading may throw when a preloaded file behind the source is
                            // unloaded; the user then decides how to go on.
                            ReadNextRawFrame(ref frame);
                        }
                        catch (PreloadedStreamUnloadedException ex)
                        {
                            var preloadedStream = ex.PreloadedStream;

                            var dialogResult = MessageBox.Show(this, string.Format(
                                Messages.AskPreloadedStreamUnloaded, preloadedStream.FileName), Messages.Attention,
                                MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);

                            if (dialogResult == DialogResult.Abort)
                                break;

                            // Retry reopens the stream and reads forward to the old position. The
                            // position guard ends the scan if a read no longer moves forward.
                            if (dialogResult == DialogResult.Retry)
                            {
                                var oldStreamPosition = preloadedStream.StreamPosition;

                                preloadedStream.Close();
                                preloadedStream.Open();

                                if (IsAudioExported)
                                    preloadedStream.GetFirstFrame(frame, FrameType.Unknown);
                                else
                                    preloadedStream.GetFirstFrame(frame, FrameType.Video);

                                var prevStreamPosition = -1L;
                                while (frame != null && frame.StreamPosition < oldStreamPosition &&
                                       frame.StreamPosition != prevStreamPosition)
                                {
                                    prevStreamPosition = frame.StreamPosition;
                                    ReadNextRawFrame(ref frame);
                                }
                            }
                            else if (dialogResult == DialogResult.Ignore)
                            {
                                frame = null;
                                if (IsAudioExported)
                                    SourceStream.GetFrameNextFrameStream(FrameType.Unknown, preloadedStream.FileFullName, ref frame);
                                else
                                    SourceStream.GetFrameNextFrameStream(FrameType.Video, preloadedStream.FileFullName, ref frame);
                            }
                        }

                        // A split happens only before an intra frame so each part starts
                        // decodable. A null frame returns false first, so frame.Type is never read
                        // on null.
                        if (IsCurrentFileSizeLimitReached(frame) && frame.Type == FrameType.VideoI)
                            CreateNewRecorder(aviParameters);
                    }

                    // Passes a user cancel on to RunWorkerCompleted, which turns it into a Cancel
                    // dialog result.
                    e.Cancel = backgroundWorker.CancellationPending;
                }
                else
                {
                    // No intra frame was found anywhere from the low bound on, so nothing is
                    // written.
                    isNoData = true;
                    e.Cancel = true;
                    return;
                }
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true;
                return;
            }
            catch (Exception ex)
            {
                // Any other failure ends the export as cancelled and is published wrapped in
                // ExportDoWorkException.
                e.Cancel = true;

                ExceptionManager.Publish(new ExportDoWorkException(ex));
                return;
            }
            finally
            {
                // Runs on every exit path: the flag is reset, the writer and encoder are released
                // even if closing throws, and the handler is removed.
                SourceStream.CheckPreloadedStreamUnloaded = false;
                if (recorder != null)
                {
                    try { recorder.CloseFile(); } catch { }
                    finally { recorder = null; }
                }
                if (videoEncoder != null)
                {
                    try { videoEncoder.Dispose(); } catch { }
                    finally { videoEncoder = null; }
                }
                _gopSizeStatistic = null;
                if (changeFrameStreamHandler != null)
                    SourceStream.ChangeFrameStream -= changeFrameStreamHandler;

                // Only a confirmed cancel sets the flag, and only the file at FileFullName is
                // deleted.
                if (isFileMustRemoved && FileFullName != "")
                {
                    var fi = new FileInfo(FileFullName);
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Opens a new AVI file with one video stream. An audio stream is added only when
        /// audioFormatTag is above zero.
        /// </summary>
        private IFileWriter CreateRecorder(string fileName, AudioVideoStreamParameters aviParameters)
        {
            IFileWriter tempRecorder = new AviFileWriter(fileName);

            tempRecorder.AddVideoStream(aviParameters.videoWidth, aviParameters.videoHeight,
                aviParameters.videoFormat.ToFOURCC(), aviParameters.videoFrameRate);

            if (aviParameters.audioFormatTag > 0)
                tempRecorder.AddAudioStream(aviParameters.WaveFormat);

            return tempRecorder;
        }

        private void SwitchCancelButtonEnabling(object enable)
        {
            btnCancel.Enabled = (bool)enable;
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The UI is updated only when the percentage changes. The bar is set only inside its
            // range, while the label shows any value.
            if (lastProgress != e.ProgressPercentage)
            {
                if (e.ProgressPercentage <= progressBar.Maximum && e.ProgressPercentage >= progressBar.Minimum)
                {
                    progressBar.Value = e.ProgressPercentage;
                }
                lblPercent.Text = e.ProgressPercentage + @"%";
                // Elapsed seconds are added to DateTime's zero value to use HH:mm:ss; 3725 s shows
                // 01:02:05, and the hours wrap after 24.
                toolStripStatusLabelElapsedTime.Text =
                    new DateTime().AddSeconds((DateTime.Now - operationBeginTime).TotalSeconds).ToString(@"HH:mm:ss");
            }

            lastProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// Any cancel, whether from the user, no data or an error, gives DialogResult.Cancel;
        /// otherwise OK. The window then closes.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (isNoData)
            {
                MessageBox.Show(Messages.NoDataFiles, Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            this.DialogResult = e.Cancelled ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Pauses the worker before the confirmation box, so no frames are written while the
            // user decides.
            nonBreak.Reset();
            toolStripStatusLabelProcessStatus.Text = Messages.ExportSuspended;

            if (MessageBox.Show(Messages.ExportStopConfirm, Messages.Question, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // Yes marks the file for deletion and requests cancel. Either way the gate is
                // reopened so the worker can resume or notice the cancel.
                isFileMustRemoved = true;
                backgroundWorker.CancelAsync();
            }
            nonBreak.Set();
            toolStripStatusLabelProcessStatus.Text = Messages.ExportProgress;
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code Declarations

        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelProcessStatus;
        private System.Windows.Forms.Label lblPercent;
        private System.Windows.Forms.Label lblRemainingTime;
        /// <summary>
        /// Set up in InitializeComponent to report progress and accept cancellation; its three
        /// events are bound to the handlers above.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelElapsedTime;
        private IContainer components;

        #endregion
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportProgressForm));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelProcessStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelElapsedTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblPercent = new System.Windows.Forms.Label();
            this.lblRemainingTime = new System.Windows.Forms.Label();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.label1 = new System.Windows.Forms.Label();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelProcessStatus,
            this.toolStripStatusLabelElapsedTime});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // toolStripStatusLabelProcessStatus
            // 
            resources.ApplyResources(this.toolStripStatusLabelProcessStatus, "toolStripStatusLabelProcessStatus");
            this.toolStripStatusLabelProcessStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabelProcessStatus.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabelProcessStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabelProcessStatus.Name = "toolStripStatusLabelProcessStatus";
            // 
            // toolStripStatusLabelElapsedTime
            // 
            resources.ApplyResources(this.toolStripStatusLabelElapsedTime, "toolStripStatusLabelElapsedTime");
            this.toolStripStatusLabelElapsedTime.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabelElapsedTime.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabelElapsedTime.Name = "toolStripStatusLabelElapsedTime";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPercent
            // 
            resources.ApplyResources(this.lblPercent, "lblPercent");
            this.lblPercent.Name = "lblPercent";
            // 
            // lblRemainingTime
            // 
            resources.ApplyResources(this.lblRemainingTime, "lblRemainingTime");
            this.lblRemainingTime.Name = "lblRemainingTime";
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ExportProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblRemainingTime);
            this.Controls.Add(this.lblPercent);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportProgressForm";
            this.Shown += new System.EventHandler(this.ExportProgressForm_Shown);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
