/*
 * Gives read access to a recorded audio/video frame file and the metadata around it: format,
 * resolution, timing, frame counts, and the camera, port and channel that the folder layout
 * encodes. The constructor opens the file for reading with write sharing, so another process can
 * keep appending while it is read. Every frame read funnels into the virtual GetNextFrame(frame,
 * type), after an optional seek to the first frame position or to a given offset. Most public
 * readers first check the shared isDisposed flag and then return -1, false or null once Dispose
 * has run. CheckStreamParameters opens the stream if needed and decodes the first intra frame to
 * correct the declared format and resolution. Close and Dispose release the stream only when this
 * object opened it, not when it came from SetStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using log4net;

using DirectShowLib;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.FFmpegWrapper;

namespace Peldatro.RecordFileStream
{
    public class FrameStream : IFrameStreamFormat, IDisposable, ICloneable
    {
        /// <summary>
        /// Receives a save progress value as a percentage.
        /// </summary>
        public delegate void SavingProgressHandler(int percent);
        protected SavingProgressHandler savingProgressHandler;
        /// <summary>
        /// The accessors are synchronized on this instance. Add removes the handler before adding
        /// it, so adding the same single delegate twice still leaves one subscription and one call
        /// per progress report.
        /// </summary>
        public virtual event SavingProgressHandler SavingProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                savingProgressHandler -= value;
                savingProgressHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                savingProgressHandler -= value;
            }
        }

        private EventHandler gotFirstIntraFrame;
        /// <summary>
        /// The accessors use a compare-and-swap loop: the combined delegate is stored only if the
        /// field still holds the snapshot it was built from, and otherwise the loop retries.
        /// Concurrent subscribers therefore cannot overwrite each other without a lock.
        /// </summary>
        public event EventHandler GotFirstIntraFrame
        {
            add
            {
                EventHandler original;
                EventHandler updated;
                do
                {
                    original = gotFirstIntraFrame;
                    updated = (EventHandler)Delegate.Combine(original, value);
                }
                while (Interlocked.CompareExchange(ref gotFirstIntraFrame, updated, original) != original);
            }
            remove
            {
                EventHandler original;
                EventHandler updated;
                do
                {
                    original = gotFirstIntraFrame;
                    updated = (EventHandler)Delegate.Remove(original, value);
                }
                while (Interlocked.CompareExchange(ref gotFirstIntraFrame, updated, original) != original);
            }
        }
        /// <summary>
        /// Raises the event from a snapshot of the field, so a concurrent unsubscribe cannot null
        /// it mid-call. Handlers run one by one in subscription order, and an exception from one
        /// stops the handlers after it.
        /// </summary>
        protected void OnGotFirstIntraFrame()
        {
            EventHandler handler = gotFirstIntraFrame;
            if (handler != null)
            {
                foreach (EventHandler d in handler.GetInvocationList())
                {
                    d(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Carries the exception passed with the Error event. The private parameterless constructor
        /// leaves only the overload that takes an exception.
        /// </summary>
        public class ErrorArgs : EventArgs
        {
            public Exception Error
            {
                get;
                private set;
            }


            private ErrorArgs() { }

            public ErrorArgs(Exception error)
            {
                Error = error;
            }
        }

        private EventHandler<ErrorArgs> error;
        /// <summary>
        /// Uses the same lock-free compare-and-swap subscription as GotFirstIntraFrame.
        /// </summary>
        public event EventHandler<ErrorArgs> Error
        {
            add
            {
                EventHandler<ErrorArgs> original;
                EventHandler<ErrorArgs> updated;
                do
                {
                    original = error;
                    updated = (EventHandler<ErrorArgs>)Delegate.Combine(original, value);
                }
                while (Interlocked.CompareExchange(ref error, updated, original) != original);
            }
            remove
            {
                EventHandler<ErrorArgs> original;
                EventHandler<ErrorArgs> updated;
                do
                {
                    original = error;
                    updated = (EventHandler<ErrorArgs>)Delegate.Remove(original, value);
                }
                while (Interlocked.CompareExchange(ref error, updated, original) != original);
            }
        }
        /// <summary>
        /// Calls each Error handler in turn with the same args object, using a snapshot of the
        /// delegate taken before the loop.
        /// </summary>
        protected void OnError(ErrorArgs args)
        {
            EventHandler<ErrorArgs> handler = error;
            if (handler != null)
            {
                foreach (EventHandler<ErrorArgs> d in handler.GetInvocationList())
                {
                    d(this, args);
                }
            }
        }

        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        /// <summary>
        /// Setting false also marks the intra frame position table as incomplete, so code that
        /// relies on isIntraVideoFramesPositionCompleted treats it as needing a rebuild. Setting
        /// true leaves that flag unchanged.
        /// </summary>
        public bool IsFileComplete
        {
            get
            {
                return isFileComplete;
            }
            set
            {
                isFileComplete = value;
                if (!isFileComplete)
                {
                    isIntraVideoFramesPositionCompleted = false;
                }
            }
        }


        public virtual string FileName
        {
            get;
            protected set;
        }

        public virtual string FileFullName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Starts as the registration time passed to the constructor, or DateTime.MinValue.
        /// GetDateTimeByMillisecond measures offsets from this value.
        /// </summary>
        public virtual DateTime FirstFrameTime
        {
            get
            {
                return firstFrameTime;
            }
            set
            {
                firstFrameTime = value;
            }
        }

        public virtual DateTime LastFrameTime
        {
            get
            {
                return lastFrameTime;
            }
        }

        /// <summary>
        /// Built lazily from VideoFrameWidth and VideoFrameHeight only while videoResolution is
        /// null. In this class both return 0 in that case, so the result is 0x0 unless a subclass
        /// overrides them or CheckStreamParameters has set the resolution.
        /// </summary>
        public virtual Peldatro.AudioVideoFormats.VideoResolution Resolution
        {
            get
            {
                if (videoResolution == null)
                {
                    videoResolution = new Peldatro.AudioVideoFormats.VideoResolution(VideoFrameWidth, VideoFrameHeight);
                }
                return videoResolution;
            }
        }

        public virtual int VideoFrameWidth
        {
            get
            {
                return videoResolution != null ? videoResolution.Width : 0;
            }
        }

        public virtual int VideoFrameHeight
        {
            get
            {
                return videoResolution != null ? videoResolution.Height : 0;
            }
        }

        public virtual int VideoFrameRate
        {
            get
            {
                return videoFramerate;
            }
        }

        public virtual Peldatro.AudioVideoFormats.StreamFormat VideoFormat
        {
            get
            {
                return videoFormat;
            }
        }

        public virtual Peldatro.AudioVideoFormats.StreamFormat AudioFormat
        {
            get
            {
                return audioFormat;
            }
        }

        /// <summary>
        /// Always 0 in this class. The property is virtual, so subclasses can report their own
        /// code.
        /// </summary>
        public virtual int VideoEncodeType
        {
            get
            {
                return 0;
            }
        }

        public virtual int AudioEncodeType
        {
            get
            {
                return 0;
            }
        }

        public virtual WaveFormatEx WaveFormat
        {
            get
            {
                return waveFormatEx;
            }
        }

        /// <summary>
        /// Returns the stored duration field. Nothing in this class assigns it, so it stays 0
        /// unless a subclass sets it.
        /// </summary>
        public virtual long Duration
        {
            get
            {
                return duration;
            }
        }

        /// <summary>
        /// The counts and GOP size below all go through StreamStatistic, so the first read of any
        /// of them builds that object.
        /// </summary>
        public virtual int VideoFramesTotalCount
        {
            get
            {
                return StreamStatistic.VideoFramesTotalCount;
            }
        }

        public virtual int IntraFramesTotalCount
        {
            get
            {
                return StreamStatistic.IntraFramesTotalCount;
            }
        }

        public virtual int AudioFramesTotalCount
        {
            get
            {
                return StreamStatistic.AudioFramesTotalCount;
            }
        }

        public virtual int GopGroupSize
        {
            get
            {
                return StreamStatistic.GopGroupSize;
            }
        }

        /// <summary>
        /// Created once and cached. FramesStatistic takes whatever GetFrameStatistic returns at
        /// that moment, which is null after disposal or when no statistic was collected, and the
        /// cache is not refreshed later.
        /// </summary>
        public virtual StreamStatistic StreamStatistic
        {
            get
            {
                if (streamStatistic == null)
                {
                    streamStatistic = new StreamStatistic();
                    streamStatistic.FramesStatistic = GetFrameStatistic();
                }
                return streamStatistic;
            }
        }

        /// <summary>
        /// Returns -1 when there is no stream, and the setter ignores -1. Reading the position and
        /// writing it back is therefore harmless even with no stream, which CheckStreamParameters
        /// relies on. When there is no stream, a fresh object is locked so the lock statement
        /// always has a target.
        /// </summary>
        public virtual long StreamPosition
        {
            get
            {
                lock (stream ?? new object())
                {
                    return stream != null ? stream.Position : -1L;
                }
            }
            set
            {
                lock (stream ?? new object())
                {
                    if (stream != null && value != -1)
                    {
                        stream.Seek(value, SeekOrigin.Begin);
                    }
                }
            }
        }

        public virtual DateTime StreamTime
        {
            get
            {
                return streamTime;
            }
        }

        public virtual string IP
        {
            get
            {
                return ip;
            }
        }

        public virtual int Channel
        {
            get
            {
                return channel;
            }
        }

        public string DeviceName
        {
            get
            {
                return deviceName;
            }
        }

        /// <summary>
        /// Reports the length of the file on disk through FileInfo, not the number of bytes read so
        /// far, and 0 when no FileInfo is set.
        /// </summary>
        public virtual long TotalBytes
        {
            get
            {
                return fileInfo != null ? fileInfo.Length : 0;
            }
        }

        public TestParameters TestParameters
        {
            get
            {
                return testParameters;
            }
        }

        public VideoSampleDescriptionAvcC AVCDecoderConfigurationRecord
        {
            get;
            set;
        }

        public bool IsStreamParametersChecked
        {
            get;
            private set;
        }

        /// <summary>
        /// Always true in this class. The property is virtual for subclasses that report otherwise.
        /// </summary>
        public virtual bool IsFrameTypeStatic
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Holds timings for the open, check and statistic steps. OpenStreamDuration is overwritten
        /// by the constructor, while CheckStreamParametersDuration is added to on each completed
        /// check.
        /// </summary>
        public class FrameStreamOperationStatistic
        {
            public TimeSpan OpenStreamDuration
            {
                get;
                set;
            }

            public TimeSpan CheckStreamParametersDuration
            {
                get;
                set;
            }

            public TimeSpan AnalizeMetadataDuration
            {
                get;
                set;
            }

            public TimeSpan CreateFrameStatisticDuration
            {
                get;
                set;
            }

            public TimeSpan ProcessingFrameStatisticDuration
            {
                get;
                set;
            }

            public TimeSpan LockDuration
            {
                get;
                set;
            }

            public FrameStreamOperationStatistic()
            {
                Clear();
            }

            /// <summary>
            /// Resets every timing to zero. The constructor calls it, so a new instance starts at
            /// zero.
            /// </summary>
            public void Clear()
            {
                OpenStreamDuration = new TimeSpan(0L);
                CheckStreamParametersDuration = new TimeSpan(0L);
                AnalizeMetadataDuration = new TimeSpan(0L);
                CreateFrameStatisticDuration = new TimeSpan(0L);
                ProcessingFrameStatisticDuration = new TimeSpan(0L);
                LockDuration = new TimeSpan(0L);
            }

        }

        public FrameStreamOperationStatistic OperationStatistic
        {
            get;
            protected set;
        }

        public byte[] VideoCodecExtraData
        {
            get
            {
                return videoCodecExtraData;
            }
        }

        public byte[] AudioCodecExtraData
        {
            get
            {
                return audioCodecExtraData;
            }
        }

        /// <summary>
        /// Set by Open. The parameterless Open stores true here.
        /// </summary>
        public bool WithAudioCompensation
        {
            get;
            protected set;
        }

        public bool WithoutIndexTable
        {
            get;
            protected set;
        }

        public FrameStream(FileInfo fileInfo)
            : this(fileInfo, DateTime.MinValue)
        {
        }

        public FrameStream(string fileName)
            : this(fileName, DateTime.MinValue)
        {
        }

        public FrameStream(string fileName, DateTime fileRegistrationTime)
            : this(new FileInfo(fileName), fileRegistrationTime)
        {
        }

        /// <summary>
        /// Registration time becomes the first frame time, so time offsets can be computed before
        /// any frame is read. When the file is missing, only a warning is logged and stream stays
        /// null. Readers then see no stream, and StreamPosition returns -1. isOpen is not set here.
        /// </summary>
        public FrameStream(FileInfo fileInfo, DateTime fileRegistrationTime)
            : this()
        {
            firstFrameTime = fileRegistrationTime;
            this.fileInfo = fileInfo;
            FileName = fileInfo.Name;
            FileFullName = fileInfo.FullName;
            // The open time is recorded in OpenStreamDuration.
            DateTime openStreamBeginTime = DateTime.UtcNow;
            try
            {
                if (VideoSource.ToolsClass.PathFileExists(FileFullName))
                {
                    // FileShare.ReadWrite lets a recorder that still holds the file open for
                    // writing go on writing while this reader is open.
                    stream = new FileStream(FileFullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                else
                {
                    log.Warn(string.Format(Messages.Log_MissingFileDetected, FileFullName));
                }
            }
            finally
            {
                // Runs in finally, so the timing is stored even when opening the file throws.
                OperationStatistic.OpenStreamDuration = DateTime.UtcNow - openStreamBeginTime;
            }
        }

        /// <summary>
        /// Paths of files produced by saving. CancelSave deletes them when erasing is requested and
        /// no save is running.
        /// </summary>
        protected List<string> backedFileList = new List<string>();
        /// <summary>
        /// A boxed bool that also serves as the lock object in CancelSave.
        /// </summary>
        protected object cancelSave = false;

        /// <summary>
        /// A boxed bool used both as the disposed flag and as the lock target for the checks in the
        /// readers.
        /// </summary>
        protected volatile object isDisposed = false;

        /// <summary>
        /// Byte offset of the first frame, or -1 when unknown. GetFirstFrame only seeks when it is
        /// known, and otherwise reads from the current position.
        /// </summary>
        protected long firstFramePosition = -1;

        /// <summary>
        /// Maps intra frame time to byte offset, kept sorted by time. Dispose clears it under a
        /// lock on the dictionary itself.
        /// </summary>
        protected SortedDictionary<DateTime, long> intraVideoFramesPositions = new SortedDictionary<DateTime, long>();
        protected DateTime lastIntraVideoFrameTime = DateTime.MinValue;

        protected object openFileSyncObject = new object();
        protected bool isSavingFileNow;

        protected bool isFileComplete = true;
        protected DateTime firstFrameTime = DateTime.MinValue;
        protected DateTime lastFrameTime = DateTime.MinValue;
        protected DateTime streamTime = DateTime.MinValue;
        protected string ip = "";
        protected string deviceName = "";
        protected bool eraseCopied;

        /// <summary>
        /// The stream frames are read from. It is null when the file was missing or after Close.
        /// </summary>
        protected Stream stream;
        /// <summary>
        /// Set by SetStream. While true, Close leaves the stream open and keeps the reference,
        /// because this object did not open it.
        /// </summary>
        protected bool isStreamForceSet;

        protected bool isIntraVideoFramesPositionCompleted;

        /// <summary>
        /// Frame buffer state kept for subclasses. Dispose drops the buffer reference.
        /// </summary>
        protected byte[] frame_content;
        protected int frame_length;

        /// <summary>
        /// Volatile so a change made on one thread is seen by IsOpen on another. This class only
        /// ever sets it to false, in Close.
        /// </summary>
        protected volatile bool isOpen;
        protected FileInfo fileInfo;

        protected Peldatro.AudioVideoFormats.VideoResolution videoResolution;
        protected int videoFramerate;
        protected Peldatro.AudioVideoFormats.StreamFormat videoFormat;
        protected Peldatro.AudioVideoFormats.StreamFormat audioFormat;
        protected WaveFormatEx waveFormatEx;
        protected long duration;
        protected StreamStatistic streamStatistic;

        protected TestParameters testParameters = new TestParameters();
        protected int channel;

        protected byte[] videoCodecExtraData;
        protected byte[] audioCodecExtraData;

        /// <summary>
        /// Per-frame statistic list returned by GetFrameStatistic, shallow-copied by CopyTo, and
        /// cleared and released by Dispose.
        /// </summary>
        protected List<FrameStatisticItem> frameStatistic;


        /// <summary>
        /// Opens nothing. It only creates the operation statistic, which every other constructor
        /// and Clone depend on.
        /// </summary>
        public FrameStream()
        {
            OperationStatistic = new FrameStreamOperationStatistic();
        }

        /// <summary>
        /// Opens with audio compensation on and the index table in use.
        /// </summary>
        public virtual void Open()
        {
            Open(true);
        }

        /// <summary>
        /// In this class Open only records the two options, and isOpen stays false. Subclasses that
        /// override it do the actual opening.
        /// </summary>
        public virtual void Open(bool withAudioCompensation = false, bool withoutIndexTable = false)
        {
            WithAudioCompensation = withAudioCompensation;
            WithoutIndexTable = withoutIndexTable;
        }

        /// <summary>
        /// Disposes whatever stream was held, including one set earlier through this method, then
        /// adopts the new one. The new stream is flagged as external, so Close will not dispose it,
        /// and the caller keeps ownership.
        /// </summary>
        public virtual void SetStream(Stream externalStream)
        {
            if (stream != null)
            {
                try
                {
                    stream.Dispose();
                }
                finally
                {
                    stream = null;
                }
            }
            stream = externalStream;
            isStreamForceSet = true;
        }

        public static RawFrame GetEmptyFrame()
        {
            return new RawFrame();
        }

        public virtual RawFrame GetFrameBlank()
        {
            return GetEmptyFrame();
        }

        /// <summary>
        /// Converts an offset in milliseconds from the first frame into wall time. Example: a first
        /// frame at 10:00:00 and 1500 give 10:00:01.500. When the first frame time is unknown, the
        /// result is DateTime.MinValue, which callers read as no time.
        /// </summary>
        public virtual DateTime GetDateTimeByMillisecond(uint millisecond)
        {
            return firstFrameTime != DateTime.MinValue ? firstFrameTime.AddMilliseconds((double)millisecond) : DateTime.MinValue;
        }

        /// <summary>
        /// Returns -1 when disposed or when the first frame time is unknown. Otherwise it converts
        /// the offset to a time and looks up the intra frame at or after it.
        /// </summary>
        public virtual long GetNearIntraPosition(uint millisecond)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return -1;
                }
            }

            DateTime dateTime = GetDateTimeByMillisecond(millisecond);
            return dateTime != DateTime.MinValue ? GetNearIntraPosition(dateTime) : -1;
        }

        /// <summary>
        /// Uses PositionSeekType.After as the default direction.
        /// </summary>
        public virtual long GetNearIntraPosition(DateTime wantedDateTime)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return -1;
                }
            }

            return GetNearIntraPosition(wantedDateTime, VideoSource.PositionSeekType.After);
        }

        /// <summary>
        /// Returns -1 in this class, meaning no position was found. Every other overload ends here,
        /// so the lookup depends on a subclass override.
        /// </summary>
        public virtual long GetNearIntraPosition(DateTime wantedDateTime, VideoSource.PositionSeekType type)
        {
            return -1;
        }

        /// <summary>
        /// Shows the statistic form modally with this stream passed to its ShowDialog. Any
        /// exception is published through ExceptionManager and not rethrown, so the caller never
        /// sees a failure.
        /// </summary>
        public virtual void ShowFileStatistic()
        {
            try
            {
                using (FileStatisticForm fileStatisticForm = new FileStatisticForm())
                {
                    fileStatisticForm.ShowDialog(this);
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, or null after disposal or when nothing was collected.
        /// </summary>
        public virtual List<FrameStatisticItem> GetFrameStatistic()
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return null;
                }
            }
            return frameStatistic;
        }

        /// <summary>
        /// Seeks to the first frame offset when it is known, then reads the next frame of the
        /// requested type. This call does not lock the stream, unlike GetFrame.
        /// </summary>
        public virtual bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return false;
                }
            }
            if (stream != null && firstFramePosition != -1)
            {
                stream.Seek(firstFramePosition, SeekOrigin.Begin);
            }
            return GetNextFrame(frame, type);
        }

        public virtual bool GetFirstVideoFrame(RawFrame frame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return false;
                }
            }
            return GetFirstFrame(frame, FrameType.Video);
        }

        /// <summary>
        /// Reads the first key frame. CheckStreamParameters calls this, so checking parameters also
        /// raises GotFirstIntraFrame.
        /// </summary>
        public virtual bool GetFirstIntraFrame(RawFrame frame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return false;
                }
            }
            bool isOk = false;
            // The first intra frame is looked up by type; the event is
            // raised only when a frame was read.
            isOk = GetFirstFrame(frame, FrameType.VideoI);
            if (isOk)
            {
                OnGotFirstIntraFrame();
            }
            return isOk;
        }

        public virtual bool GetNextVideoFrame(RawFrame frame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return false;
                }
            }
            return GetNextFrame(frame, FrameType.Video);
        }

        /// <summary>
        /// FrameType.Unknown asks for the next frame of any type.
        /// </summary>
        public virtual bool GetNextFrame(RawFrame frame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return false;
                }
            }
            return GetNextFrame(frame, FrameType.Unknown);
        }

        /// <summary>
        /// The common read path for every reader above. In this class it reads nothing and returns
        /// false. Subclasses override it to decode frames from the current stream position.
        /// </summary>
        public virtual bool GetNextFrame(RawFrame frame, FrameType type)
        {
            return false;
        }

        /// <summary>
        /// Locks the stream so the seek and the read happen together and another reader cannot move
        /// the position in between. Returns false when there is no stream.
        /// </summary>
        public virtual bool GetFrame(long position, RawFrame frame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return false;
                }
            }
            if (stream != null)
            {
                lock (stream)
                {
                    stream.Seek(position, SeekOrigin.Begin);
                    return GetNextFrame(frame);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fills ip, channel and deviceName from the folder layout of the file. deviceName is
        /// passed by ref, so the overload may write it even when it later returns false. ip and
        /// channel are copied only on success, and the channel name and time results are discarded.
        /// Any exception is swallowed, leaving the fields as they were.
        /// </summary>
        protected virtual void ParseFileName()
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }
            try
            {
                VideoSource.ConString constring = new VideoSource.ConString();
                DateTime dateTime = DateTime.MinValue;
                string msg = "";
                if (ParseFileName(fileInfo, ref constring, ref deviceName, ref msg, ref dateTime))
                {
                    ip = constring.ip;
                    channel = (int)constring.channel;
                }
            } catch {}
        }

        public static bool ParseFileName(string fileName, ref VideoSource.ConString conString, ref string deviceName, ref DateTime fileTime)
        {
            return ParseFileName(new FileInfo(fileName), ref conString, ref deviceName, ref fileTime);
        }

        /// <summary>
        /// Reads three folder levels above the file. The folder holding the file gives the channel
        /// from "-CAMn". Its parent gives the host, port and device name, and the level above that
        /// gives the date. Returns false if the file is missing, a level is absent or the date
        /// folder does not parse. conString and deviceName may already be written when it returns
        /// false.
        /// </summary>
        public static bool ParseFileName(FileInfo fileInfo, ref VideoSource.ConString conString, ref string deviceName, ref DateTime fileTime)
        {
            if (VideoSource.ToolsClass.PathFileExists(fileInfo.FullName))
            {
                List<DirectoryInfo> dirInfoList = new List<DirectoryInfo>();
                // Collects folders from the file's own folder up to the root. Index 0 is the
                // channel folder, 1 is the host folder and 2 is the date folder.
                for (DirectoryInfo dirInfo = fileInfo.Directory; dirInfo != null; dirInfo = dirInfo.Parent)
                {
                    dirInfoList.Add(dirInfo);
                }

                switch (dirInfoList.Count)
                {
                    case 0:
                        return false;
                    default:
                        string channelInfo = dirInfoList[0].Name;
                        int channelId;
                        channelId = 0;
                        // Takes the digits after "-CAM" and stores them zero-based. Example:
                        // "Entrance-CAM3" gives channel 2. A folder without "-CAM", or with
                        // non-numeric text after it, leaves the channel unchanged and parsing goes
                        // on.
                        if (channelInfo.Contains("-CAM") &&
                            Int32.TryParse(channelInfo.Substring(channelInfo.IndexOf("-CAM") + 4, channelInfo.Length - channelInfo.IndexOf("-CAM") - 4), out channelId))
                        {
                            conString.channel = (uint)--channelId;
                        }
                        break;
                }

                ushort next;
                // Finds the first "(digits)" group in the host folder name and stores those digits
                // as the port. Example: "host(8080)_Gate" gives port 8080. No match leaves the
                // port unchanged.
                if ((dirInfoList.Count > 1) && (dirInfoList[1] != null))
                if (UInt16.TryParse(System.Text.RegularExpressions.Regex.Match(
                        System.Text.RegularExpressions.Regex.Match(dirInfoList[1].Name, @"\([0-9]{1,5}\)").Value, @"[0-9]{1,5}").Value, out next))
                {
                    conString.port = next;
                }

                switch (dirInfoList.Count)
                {
                    case 0:
                    case 1:
                        return false;
                    default:
                        string ipAddress = dirInfoList[1].Name;
                        // DirectoryInfo.Name holds no backslash, so LastIndexOf returns -1 and the
                        // test reduces to "(" appearing after the first character. The host is the
                        // text before "(", and the device name is everything after the first "_".
                        // Example: "host(8080)_Gate" gives host "host" and device "Gate". A name
                        // with no "(" makes the method return false.
                        if (ipAddress.IndexOf("(") - ipAddress.LastIndexOf(@"\") - 1 > 0)
                        {
                            conString.ip = ipAddress.Substring(ipAddress.LastIndexOf(@"\") + 1, ipAddress.IndexOf("(") - ipAddress.LastIndexOf(@"\") - 1);
                            if (ipAddress.IndexOf("_") > -1 && ipAddress.IndexOf("_") < ipAddress.Length - 1)
                            {
                                deviceName = ipAddress.Substring(ipAddress.IndexOf("_") + 1);
                            }
                        }
                        else
                        {
                            return false;
                        }
                        break;
                }

                switch (dirInfoList.Count)
                {
                    case 0:
                    case 1:
                    case 2:
                        return false;
                    default:
                        try
                        {
                            string name = dirInfoList[2].Name;
                            // The date folder must be exactly yyyy-MM-dd. Any parse failure
                            // returns false, with fileTime left as the caller passed it.
                            fileTime = DateTime.ParseExact(name,
                                "yyyy-MM-dd", Thread.CurrentThread.CurrentCulture);
                        }
                        catch
                        {
                            return false;
                        }
                        break;
                }


                // Removes the extension and turns underscores into dashes. The first eight
                // characters are read as HH-mm-ss, and any remaining digits count hundredths of a
                // second. Example: "12_30_4525" becomes "12-30-4525", giving 12:30:45 plus 25*10 =
                // 250 ms. Any parse failure falls back to the file's creation time of day.
                string fileName = fileInfo.Name.Replace(fileInfo.Extension, string.Empty).Replace("_", "-");
                DateTime dateTime = DateTime.MinValue;
                try
                {
                    if (fileName.Length > 7)
                    {
                        dateTime = DateTime.ParseExact(fileName.Substring(0, 8), "HH-mm-ss", Thread.CurrentThread.CurrentCulture);
                        if (fileName.Length > 8)
                        {
                            dateTime = dateTime.AddMilliseconds(Convert.ToDouble(fileName.Substring(8)) * 10);
                        }
                    }
                }
                catch
                {
                    dateTime = fileInfo.CreationTime;
                }

                // Adds only the time of day to the parsed folder date. This works because
                // ParseExact with a time-only pattern gives a date part that is ignored here.
                fileTime = fileTime.AddHours(dateTime.Hour).AddMinutes((int)dateTime.Minute).AddSeconds((int)dateTime.Second).AddMilliseconds((int)dateTime.Millisecond);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also pulls a channel name from a path segment shaped like "\digits_name-CAMdigits\". The
        /// name is taken between the first "_" and the last "-" of the match. Example:
        /// "\01_Entrance-CAM3\" gives "Entrance". With no match, the name is empty. The other
        /// results come from the four-argument overload.
        /// </summary>
        public static bool ParseFileName(FileInfo fileInfo, ref VideoSource.ConString conString, ref string deviceName, ref string channelName, ref DateTime fileTime)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\\\d*_[^\\]*-CAM\d*\\");
            System.Text.RegularExpressions.Match match = regex.Match(fileInfo.FullName);
            if (match.Success)
            {
                int startChannelName = match.Value.IndexOf('_') + 1;
                int channelNameLength = match.Value.LastIndexOf('-') - startChannelName;
                channelName = match.Value.Substring(startChannelName, channelNameLength);
            }
            else
            {
                channelName = string.Empty;
            }
            return ParseFileName(fileInfo, ref conString, ref deviceName, ref fileTime);
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void SaveFile(string destPath, string typeSuffix)
        {
        }

        /// <summary>
        /// Sets the cancel flag and records whether erasing was asked for. Files already saved are
        /// deleted at once only when no save is running and erasing was asked for. While a save
        /// runs, only the flags change.
        /// </summary>
        public virtual void CancelSave(bool doErase)
        {
            lock (cancelSave)
            {
                cancelSave = true;
                eraseCopied = doErase;
            }
            if (!isSavingFileNow && doErase)
            {
                foreach (string file in backedFileList)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a plain FrameStream through the parameterless constructor, so the clone has no
        /// open stream. It receives only what CopyTo copies.
        /// </summary>
        public virtual object Clone()
        {
            FrameStream clonedStream = new FrameStream();
            CopyTo(clonedStream);
            return clonedStream;
        }

        /// <summary>
        /// Copies a new FileInfo for the same path, only if the target has none yet. The frame
        /// statistic list is copied shallowly, so both objects share the items but not the list. An
        /// empty or null list is not copied.
        /// </summary>
        protected virtual void CopyTo(FrameStream frameStream)
        {
            if (frameStream.fileInfo == null && fileInfo != null)
            {
                frameStream.fileInfo = new FileInfo(fileInfo.FullName);
            }

            if (frameStatistic != null && frameStatistic.Count > 0)
            {
                frameStream.frameStatistic = new List<FrameStatisticItem>(frameStatistic);
            }
        }

        /// <summary>
        /// Runs the check once. It verifies the declared format and resolution by parsing the first
        /// intra frame, first as H.264 sequence parameters and then as MPEG-4. Streams that are not
        /// open, or not in the H264, MJPEG or MPEG4 formats, return false without being marked
        /// checked, so a later call tries again.
        /// </summary>
        public virtual bool CheckStreamParameters()
        {
            if (!IsStreamParametersChecked)
            {
                try
                {
                    if (!IsOpen)
                    {
                        Open();
                    }
                    if (IsOpen)
                    {
                        if (videoFormat == Peldatro.AudioVideoFormats.StreamFormat.H264 ||
                            videoFormat == Peldatro.AudioVideoFormats.StreamFormat.MJPEG ||
                            videoFormat == Peldatro.AudioVideoFormats.StreamFormat.MPEG4)
                        {
                            DateTime startCheckTime = DateTime.Now;
                            string changedParameters = "";
                            using (RawFrame frame = GetFrameBlank())
                            {
                                long position = StreamPosition;
                                // A frame whose bytes live in unmanaged memory is copied into a
                                // managed array first, because both parsers take a byte array.
                                if (GetFirstIntraFrame(frame) && frame.Frame_Length > 0 &&
                                    (frame.Content != null || frame.ContentPtr != IntPtr.Zero))
                                {
                                    var content = frame.Content;
                                    if (content == null)
                                    {
                                        content = new byte[frame.Frame_Length];
                                        Marshal.Copy(frame.Frame_Ptr, content, 0, content.Length);
                                    }

                                    // Readable H.264 sequence parameters take priority. Any of the
                                    // three declared formats, MJPEG included, is then relabeled
                                    // H264.
                                    H264.H264SeqParameter h264SeqParameter = H264.H264Core.GetH264SeqParameter(content);
                                    
                                    if (h264SeqParameter != null)
                                    {
                                        if (videoFormat != Peldatro.AudioVideoFormats.StreamFormat.H264)
                                        {
                                            changedParameters += (string.IsNullOrEmpty(changedParameters) ? "" : ", ") + string.Format("format video: {0} -> {1}", videoFormat, Peldatro.AudioVideoFormats.StreamFormat.H264);
                                            videoFormat = Peldatro.AudioVideoFormats.StreamFormat.H264;
                                        }
                                        Peldatro.AudioVideoFormats.VideoResolution videoResolution = h264SeqParameter.Resolution;
                                        // != here is a reference compare unless VideoResolution
                                        // overloads it. A null old resolution is logged as empty.
                                        if (videoResolution != null && this.videoResolution != videoResolution)
                                        {
                                            changedParameters += (string.IsNullOrEmpty(changedParameters) ? "" : ", ") + string.Format("resolution: {0} -> {1}", this.videoResolution != null ? this.videoResolution.Representation : "", videoResolution.Representation);
                                            this.videoResolution = videoResolution;
                                        }
                                    }
                                    else
                                    {
                                        // MPEG-4 parameters are tried only when no H.264
                                        // parameters were found, and they change nothing unless
                                        // they carry a resolution. The resolution is cloned so
                                        // this object does not share the parser's instance.
                                        MPEG4StreamParameter mpeg4StreamParameter = BaseVideoDecoder.GetMPEG4StreamParameters(content);
                                        if (mpeg4StreamParameter != null && mpeg4StreamParameter.Resolution != null)
                                        {
                                            if (videoFormat != Peldatro.AudioVideoFormats.StreamFormat.MPEG4)
                                            {
                                                changedParameters += (string.IsNullOrEmpty(changedParameters) ? ""
                                                    : ", ") + string.Format("format video: {0} -> {1}", videoFormat,
                                                        Peldatro.AudioVideoFormats.StreamFormat.MPEG4);
                                                videoFormat = Peldatro.AudioVideoFormats.StreamFormat.MPEG4;
                                            }
                                            if (this.videoResolution != mpeg4StreamParameter.Resolution)
                                            {
                                                changedParameters += (string.IsNullOrEmpty(changedParameters) ? ""
                                                    : ", ") + string.Format("resolution: {0} -> {1}", 
                                                        this.videoResolution != null ? this.videoResolution.Representation : "",
                                                        mpeg4StreamParameter.Resolution.Representation);
                                                this.videoResolution =
                                                    (Peldatro.AudioVideoFormats.VideoResolution)mpeg4StreamParameter.Resolution.Clone();
                                            }
                                        }
                                    }
                                }
                                // Restores the position saved before the read. The check therefore
                                // leaves the stream where the caller had it. If there was no
                                // stream, -1 was saved and the setter ignores it.
                                StreamPosition = position;
                            }
                            if (!string.IsNullOrEmpty(changedParameters))
                            {
                                // Changes are logged at error level with each old and new value.
                                // Example: "format video: MJPEG -> H264, resolution:  ->
                                // 1920x1080" when no resolution was known before. The exact
                                // resolution text depends on VideoResolution.Representation.
                                log.ErrorFormat(Messages.Log_StreamParametersChanged, FileFullName, changedParameters);
                            }
                            IsStreamParametersChecked = true;
                            // Timed with local DateTime.Now and added to the running total instead
                            // of replacing it.
                            OperationStatistic.CheckStreamParametersDuration = OperationStatistic.CheckStreamParametersDuration.Add(DateTime.Now - startCheckTime);
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception exception)
                {
                    // A thread abort is caught without wrapping, and the runtime raises it again
                    // when the catch block ends. Any other failure is wrapped together with the
                    // file name.
                    throw new CheckStreamParametersException(FileFullName, exception);
                }
            }
            return IsStreamParametersChecked;
        }

        public void ClearStatistic()
        {
            OperationStatistic.Clear();
        }

        /// <summary>
        /// Closes and releases the stream only when this object opened it. Errors while closing are
        /// swallowed, and the reference is cleared even then. A stream set through SetStream stays
        /// open and referenced. isOpen becomes false in either case.
        /// </summary>
        public virtual void Close()
        {
            if (stream != null && !isStreamForceSet)
            {
                try
                {
                    try
                    {
                        lock (stream)
                        {
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                    catch { }
                }
                finally
                {
                    stream = null;
                }
            }

            isOpen = false;
        }

        /// <summary>
        /// A second call returns at once. Setting the flag before Close makes the readers return
        /// their failure values while teardown runs. All caches are cleared and dropped, so
        /// StreamStatistic and GetFrameStatistic cannot hand out stale data afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            if ((bool)isDisposed) return;

            lock (isDisposed)
            {
                isDisposed = true;
            }

            Close();

            testParameters = null;
            lock (intraVideoFramesPositions)
            {
                intraVideoFramesPositions.Clear();
            }
            frame_content = null;

            if (streamStatistic != null)
            {
                if (streamStatistic.FramesStatistic != null)
                {
                    streamStatistic.FramesStatistic.Clear();
                }
                streamStatistic = null;
            }
            if (frameStatistic != null)
            {
                frameStatistic.Clear();
                frameStatistic.TrimExcess();
                frameStatistic = null;
            }
        }

        /// <summary>
        /// One logger shared by all instances, used for missing-file warnings and for logging
        /// parameter changes.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(FrameStream));

        public static long createdFileCounter = 0L;
        public static long disposedFileCounter = 0L;

    }
}
