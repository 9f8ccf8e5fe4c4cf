/*
 * Base reader for a recorded media file that yields frames one at a time, with static helpers that
 * take the camera address, port, channel and start time from the folder layout of the file path.
 * The constructor or Open opens the file for reading with shared write access, and SetStream can
 * put in an outside stream, which Close then leaves open. Every navigation call ends in
 * GetNextFrame, which returns false here unless a derived class overrides it, as do
 * GetNearIntraPosition and SaveFile. Format, resolution, timing and frame statistics live in
 * protected fields, and CheckStreamParameters can correct format and resolution once from the
 * first intra frame. Dispose cancels the token, closes the stream and releases buffers and
 * statistics.
 */
using Peldatro;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.H264;
using Peldatro.AudioVideoFormats.MPEG4;
using Peldatro.CameraStream;
using Peldatro.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

//*********************************************
//
//                 class FrameStream
//
//*********************************************

namespace Peldatro.RecordFileStreamBase
{
    public class FrameStream :  CheckDisposable, IFrameStream, IFrameStreamFormat, ICloneable
    {
        #region Class properties

        //**************************************************
        //
        protected volatile bool isOpen = false;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Paths of copies made while saving; CancelSave deletes them when erasing is requested and
        /// no save is running.
        /// </summary>
        protected List<string> backedFileList = new List<string>();

        protected FileInfo fileInfo;

        /// <summary>
        /// Starts true and is cleared through IsFileComplete when the file is still being written.
        /// </summary>
        protected bool isFileComplete = true;

        protected bool isSavingFileNow = false;

        /// <summary>
        /// Object-typed cancel flag that CancelSave sets to true together with eraseCopied.
        /// </summary>
        protected object cancelSave = false;

        protected bool eraseCopied = false;

        /// <summary>
        /// Process-wide counters shared by all instances; no code in this class changes them.
        /// </summary>
        public static Int64 createdFileCounter = 0;

        public static Int64 disposedFileCounter = 0;

        protected Stream stream;

        /// <summary>
        /// Set by SetStream and tells Close not to dispose a stream this object did not open.
        /// </summary>
        protected bool isStreamForceSet = false;

        protected byte[] frame_content;

        protected int frame_length;

        protected VideoResolution videoResolution;

        protected int videoFramerate;

        protected StreamFormat videoFormat;

        protected StreamFormat audioFormat;
        
        protected WaveFormatEx waveFormatEx;

        /// <summary>
        /// Byte offset of the first frame, or -1 while unknown; GetFirstFrame seeks here only when
        /// it is known.
        /// </summary>
        protected long firstFramePosition = -1;

        /// <summary>
        /// Stream offsets of intra video frames, kept sorted by frame time; Dispose clears them
        /// under a lock on the collection itself.
        /// </summary>
        protected SortedDictionary<DateTime, long> intraVideoFramesPositions = new SortedDictionary<DateTime, long>();

        protected DateTime lastIntraVideoFrameTime = DateTime.MinValue;

        /// <summary>
        /// Reset to false whenever the file is marked incomplete.
        /// </summary>
        protected bool isIntraVideoFramesPositionCompleted = false;

        protected long duration;

        protected StreamStatistic streamStatistic;

        protected int channel = 0;

        protected readonly Object openFileSyncObject = new object();

        protected byte[] videoCodecExtraData = null;

        protected byte[] audioCodecExtraData = null;

        /// <summary>
        /// Source of cancelToken; Dispose cancels it, disposes it and sets it to null.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        protected CancellationToken cancelToken;

        /// <summary>
        /// Per-frame statistics that GetFrameStatistic returns and CopyTo copies; they are cleared
        /// and dropped on Dispose.
        /// </summary>
        protected FrameDescriptorCollection<FrameStatisticItem> frameStatistic;
        #endregion //Class properties

        #region Class indexers
        #endregion //Class indexers

        #region Class additional methods

        //----------------------------------------------
        //
        //               Class events
        //
        public delegate void SavingProgressHandler(int percent);

        protected SavingProgressHandler savingProgressHandler = null;
        /// <summary>
        /// Removing the handler before adding it means a given delegate is subscribed at most once;
        /// both accessors are synchronized on the instance.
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

        public event EventHandler GotFirstIntraFrame;
        /// <summary>
        /// Each subscriber is called in turn from the invocation list, and an exception from one of
        /// them stops the rest.
        /// </summary>
        protected void OnGotFirstIntraFrame()
        {
            var ev = GotFirstIntraFrame;
            if (ev != null) foreach (EventHandler eh in ev.GetInvocationList()) eh(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Произошла ошибка при чтении файла (но чтение может быть продолжено)
        /// </summary>
        public event EventHandler<FrameStreamErrorArgs> Error;
        protected void OnError(FrameStreamErrorArgs args)
        {
            var ev = Error;
            if (ev != null) foreach (EventHandler<FrameStreamErrorArgs> eh in ev.GetInvocationList()) eh(this, args);
        }
        //
        //----------------------------------------------

        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        public bool IsFileComplete
        {
            get
            {
                return isFileComplete;
            }
            // Marking the file incomplete also clears isIntraVideoFramesPositionCompleted, so the
            // intra-frame positions count as unfinished.
            set
            {
                isFileComplete = value;
                if (!isFileComplete) isIntraVideoFramesPositionCompleted = false;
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

        protected DateTime firstFrameTime = DateTime.MinValue;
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

        protected DateTime lastFrameTime = DateTime.MinValue;
        public virtual DateTime LastFrameTime
        {
            get
            {
                return lastFrameTime;
            }
        }

        /// <summary>
        /// When no resolution is known, a 0 x 0 resolution is created and cached, and later reads
        /// return that same object until the field is replaced.
        /// </summary>
        public virtual VideoResolution Resolution
        {
            get
            {
                if (videoResolution == null)
                    videoResolution = new VideoResolution(VideoFrameWidth, VideoFrameHeight);
                return videoResolution;
            }
        }

        public virtual int VideoFrameWidth
        {
            get
            {
                return videoResolution == null ? 0 : videoResolution.Width;
            }
        }

        public virtual int VideoFrameHeight
        {
            get
            {
                return videoResolution == null ? 0 : videoResolution.Height;
            }
        }

        public virtual int VideoFrameRate
        {
            get
            {
                return videoFramerate;
            }
        }

        public virtual StreamFormat VideoFormat
        {
            get
            {
                return videoFormat;
            }
        }

        public virtual StreamFormat AudioFormat
        {
            get
            {
                return audioFormat;
            }
        }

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

        public virtual long Duration
        {
            get
            {
                return duration;
            }
        }

        /// <summary>
        /// These counts all come from StreamStatistic, which is built on first use.
        /// </summary>
        public virtual int VideoFramesTotalCount
        {
            get
            {
                return
                    StreamStatistic.VideoFramesTotalCount;
            }
        }

        public virtual int NonEmptyVideoFramesTotalCount
        {
            get
            {
                return
                    StreamStatistic.NonEmptyVideoFramesTotalCount;
            }
        }

        public virtual int IntraFramesTotalCount
        {
            get
            {
                return
                    StreamStatistic.IntraFramesTotalCount;
            }
        }

        public virtual int AudioFramesTotalCount
        {
            get
            {
                return
                    StreamStatistic.AudioFramesTotalCount;
            }
        }

        public virtual int GopGroupSize
        {
            get
            {
                return
                    StreamStatistic.GopGroupSize;
            }
        }

        /// <summary>
        /// Built once from GetFrameStatistic and then cached; if that call returns null at the
        /// time, the cached object keeps a null FramesStatistic.
        /// </summary>
        public virtual StreamStatistic StreamStatistic
        {
            get
            {
                if (streamStatistic == null)
                    streamStatistic = new StreamStatistic()
                    {
                        FramesStatistic = GetFrameStatistic()
                    };

                return streamStatistic;
            }
        }

        /// <summary>
        /// Reads and seeks lock on the stream object itself, the same lock that GetFrame and Close
        /// take. -1 means there is no stream when reading and is ignored when writing.
        /// </summary>
        public virtual long StreamPosition
        {
            get
            {
                if (stream != null)
                {
                    lock (stream)
                    {
                        return stream.Position;
                    }
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if ((stream != null) && (value != -1))
                {
                    lock (stream)
                    {
                        stream.Seek(value, SeekOrigin.Begin);
                    }
                }
            }
        }

        protected DateTime streamTime = DateTime.MinValue;
        public virtual DateTime StreamTime
        {
            get
            {
                return streamTime;
            }
        }

        protected string ip = "";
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

        protected string deviceName = "";
        public string DeviceName
        {
            get
            {
                return deviceName;
            }
        }

        public virtual long TotalBytes
        {
            get
            {
                return fileInfo == null ? 0 : fileInfo.Length;
            }
        }

        protected TestParameters testParameters = new TestParameters();
        public TestParameters TestParameters
        {
            get { return testParameters; }
        }

        public VideoSampleDescriptionAvcC AVCDecoderConfigurationRecord { get; set; }

        public bool IsStreamParametersChecked { get; private set; } = false;

        public virtual bool IsFrameTypeStatic { get { return true; } }

        public FrameStreamOperationStatistic OperationStatistic { get; protected set; }

        public byte[] VideoCodecExtraData { get { return videoCodecExtraData; } }
        public byte[] AudioCodecExtraData { get { return audioCodecExtraData; } }

        /// <summary>
        /// Признак написания файлов с компенсацией аудио или видео пакетов
        /// </summary>
        public bool WithAudioCompensation { get; protected set; }
        public bool WithVideoCompensation { get; protected set; }

        /// <summary>
        /// Признак отказа от создания индексной таблицы интра видеокадров
        /// для более быстрого закрытия файла
        /// </summary>
        public bool WithoutIndexTable { get; protected set; }

        #endregion Class additional methods

        //*************************************************
        //
        //                 Конструкторы
        //
        //-------------------------------------------------
        public FrameStream() : base() 
        {
            // The token is taken once here; Dispose later cancels it through tokenSource.
            cancelToken = tokenSource.Token;

            OperationStatistic = new FrameStreamOperationStatistic();
        }

        public FrameStream(FileInfo fileInfo) : this(fileInfo, DateTime.MinValue) { }
        public FrameStream(string fileName) : this(fileName, DateTime.MinValue) { } 
        public FrameStream(string fileName, DateTime fileRegistrationTime) : this(new FileInfo(fileName), fileRegistrationTime) { }

        public FrameStream(FileInfo fileInfo, DateTime fileRegistrationTime) : this()
        {
            firstFrameTime = fileRegistrationTime;
            this.fileInfo = fileInfo;
            FileName = fileInfo.Name;
            FileFullName = fileInfo.FullName;
            // The time spent opening is added to AnalizeMetadataDuration even when opening throws.
            // A missing file is only logged and leaves stream null, so Open can try again later.
            var startTime = DateTime.UtcNow;
            try
            {
                if (ToolsClass.PathFileExists(FileFullName))
                {
                    // Read access with FileShare.ReadWrite lets the file be opened while another
                    // writer still has it open.
                    stream = new FileStream(FileFullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                else
                {
                    log.WarnFormat(LogMessages.Log_MissingFileDetected, FileFullName);
                }
            }
            finally
            {
                OperationStatistic.AnalizeMetadataDuration.Add(DateTime.UtcNow - startTime);
            }
        }

        //-------------------------------------------------
        //
        //                 Конструкторы
        //
        //*************************************************

        #region Class public methods

        //----------------------------------------------
        //
        //               Class public methods
        //
        public virtual void Open()
        {
            Open(true, false, false);
        }

        /// <summary>
        /// The flags are stored on every call, but a stream is opened only when none exists and the
        /// instance is not open; no code in this class sets isOpen to true.
        /// </summary>
        public virtual void Open(bool withAudioCompensation, bool withoutIndexTable, bool withVideoCompensation)
        {
            WithAudioCompensation = withAudioCompensation;
            WithVideoCompensation = withVideoCompensation;
            WithoutIndexTable = withoutIndexTable;
            
            if (!IsOpen && (stream == null))
            {
                if (!String.IsNullOrWhiteSpace(FileFullName))
                    stream = new FileStream(FileFullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
        }

        /// <summary>
        /// Any current stream is disposed first, even one that was itself set from outside; the new
        /// one is then marked force-set so that Close leaves disposing it to the caller.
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

        /// <summary>
        /// Each call returns a new empty RawFrame; GetFrameBlank is virtual, so a derived reader
        /// can supply its own frame.
        /// </summary>
        public static RawFrame GetEmptyFrame()
        {
            return new RawFrame();
        }

        public virtual RawFrame GetFrameBlank()
        {
            return GetEmptyFrame();
        }
        
        /// <summary>
        /// Turns an offset from the first frame into clock time, so a first frame at 12:00:00 plus
        /// 1500 ms gives 12:00:01.500. Without a known first frame time it returns
        /// DateTime.MinValue, which the callers below treat as failure.
        /// </summary>
        public virtual DateTime GetDateTimeByMillisecond(UInt32 millisecond)
        {
            if (firstFrameTime != DateTime.MinValue)
            {
                return firstFrameTime.AddMilliseconds(millisecond);
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Milliseconds are turned into a time first; without a known first frame time the result
        /// is -1 and no search runs.
        /// </summary>
        public virtual Int64 GetNearIntraPosition(UInt32 millisecond)
        {
            if (IsDisposed) return -1;

            var wantedDateTime = GetDateTimeByMillisecond(millisecond);

            if (wantedDateTime != DateTime.MinValue)
            {
                return GetNearIntraPosition(wantedDateTime);
            }
            else
            {
                return -1;
            }
        }

        public virtual Int64 GetNearIntraPosition(DateTime wantedDateTime)
        {
            if (IsDisposed) return -1;

            return GetNearIntraPosition(wantedDateTime, PositionSeekType.Previous);
        }

        /// <summary>
        /// The base implementation knows no positions and always returns -1; the overloads above
        /// end up here.
        /// </summary>
        public virtual Int64 GetNearIntraPosition(DateTime wantedDateTime, PositionSeekType type)
        {
            return -1;
        }

        /// <summary>
        /// Returns null after disposal as well as when no statistic has been built.
        /// </summary>
        public virtual FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            if (IsDisposed) return null;
            return frameStatistic;
        }

        /// <summary>
        /// Перемещает на первый кадр в выбранном потоке возвращает результат операции
        /// </summary>
        /// <param name="frame">Выходной кадр произвольного типа</param>
        /// <param name="type">Тип потока</param>
        /// <returns>Успешная операция - true иначе - false</returns>
        public virtual bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            if (IsDisposed) return false;
            // Without a known first frame position, the read starts from the current position, so
            // the result depends on where the stream was left.
            if (stream != null && firstFramePosition != -1)
            {
                stream.Seek(firstFramePosition, SeekOrigin.Begin);
            }
            return GetNextFrame(frame, type);
        }

        public virtual async Task<bool> GetFirstFrameAsync(RawFrame frame, FrameType type, CancellationToken cancelToken)
        {
            // The token only stops the work from starting; a read already running is not
            // interrupted.
            return await Task.Run(() => GetFirstFrame(frame, type), cancelToken).ConfigureAwait(false); ;
        }

        public virtual bool GetFirstVideoFrame(RawFrame frame)
        {
            if (IsDisposed) return false;
            return GetFirstFrame(frame, FrameType.Video);
        }

        public virtual bool GetFirstIntraFrame(RawFrame frame)
        {
            if (IsDisposed) return false;
            // GotFirstIntraFrame is raised only after a successful read.
            var hasGotFirstIntraFrame = GetFirstFrame(frame, FrameType.VideoI);

            if (hasGotFirstIntraFrame)
            {
                OnGotFirstIntraFrame();
            }

            return hasGotFirstIntraFrame;
        }

        public virtual bool GetNextVideoFrame(RawFrame frame)
        {
            if (IsDisposed) return false;
            return GetNextFrame(frame, FrameType.Video);
        }

        public virtual bool GetNextFrame(RawFrame frame)
        {
            if (IsDisposed) return false;
            return GetNextFrame(frame, FrameType.Unknown);
        }

        /// <summary>
        /// Перемещает на следующий кадр запрошенного типа и возвращает результат операции
        /// </summary>
        /// <param name="frame">Выходной кадр произвольного типа</param>
        /// <param name="type">Запрошенный тип кадра</param>
        /// <returns>Успешная операция - true иначе - false</returns>
        public virtual bool GetNextFrame(RawFrame frame, FrameType type)
        {
            return false;
        }

        public virtual async Task<bool> GetNextFrameAsync(RawFrame frame, CancellationToken cancelToken)
        {
            return await GetNextFrameAsync(frame, FrameType.Unknown, cancelToken).ConfigureAwait(false); ;
        }

        public virtual async Task<bool> GetNextFrameAsync(RawFrame frame, FrameType type, CancellationToken cancelToken)
        {
            // The disposed check runs on the pool thread, just before the read.
            return await Task.Run(() => !IsDisposed && GetNextFrame(frame, type), cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Получает фрейм по указанной позиции
        /// </summary>
        /// <param name="position">позиция в потоке</param>
        /// <param name="frame">кадр</param>
        /// <returns>успех операции</returns>
        public virtual bool GetFrame(Int64 position, RawFrame frame)
        {
            if (IsDisposed) return false;

            if (stream != null)
            {
                // Seek and read both happen under the stream lock, so a concurrent StreamPosition
                // change cannot move the stream between them; the frame may be of any type.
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
        /// Fills ip, channel and deviceName from the file path. Any exception is swallowed, ip and
        /// channel change only when parsing succeeds, and deviceName can already be set before a
        /// later step fails.
        /// </summary>
        protected virtual void ParseFileName()
        {
            if (IsDisposed) return;
            try
            {
                ConString conString = new ConString();
                DateTime fileTime = DateTime.MinValue;
                string channelName = "";
                if (ParseFileName(fileInfo, ref conString, ref deviceName, ref channelName, ref fileTime))
                {
                    ip = conString.ip;
                    channel = (int)conString.channel;
                }
            }
            catch { }
        }

        //-------------------------------------------------
        //
        //           Static public methods
        //
        public static bool ParseFileName(string fileName, ref ConString conString, ref string deviceName, ref DateTime fileTime)
        {
            return ParseFileName(new System.IO.FileInfo(fileName), ref conString, ref deviceName, ref fileTime); 
        }

        /// <summary>
        /// Expects a folder layout counted upward from the file. The file's own folder may end in
        /// -CAM followed by a number, the folder above it is named address(port)_device, and the
        /// next one up is a yyyy-MM-dd date. The file name starts with HH-mm-ss, with underscores
        /// allowed, and may be followed by hundredths of a second. The method returns false when
        /// the address or date folder is missing or malformed; channel and port are optional.
        /// </summary>
        public static bool ParseFileName(System.IO.FileInfo fileInfo, ref ConString conString, ref string deviceName, ref DateTime fileTime)
        {
            if (!ToolsClass.PathFileExists(fileInfo.FullName)) return false;

            List<DirectoryInfo> directories = new List<DirectoryInfo>();
            for (DirectoryInfo curDir = fileInfo.Directory; curDir != null; curDir = curDir.Parent)
            {
                directories.Add(curDir);
            }

            if (directories.Count > 0)
            {
                var channelDirName = directories[0].Name;
                int channel = 0;
                // The text after -CAM is parsed as a one-based number and stored zero-based, so a
                // folder ending in -CAM3 gives channel 2.
                if (channelDirName.Contains("-CAM") && int.TryParse(channelDirName.Substring(channelDirName.IndexOf("-CAM") + 4, channelDirName.Length - channelDirName.IndexOf("-CAM") - 4), out channel))
                {
                    conString.channel = (uint)(channel = channel - 1);
                }
            }
            else
            {
                return false;
            }

            {
                UInt16 port;
                int dirIndex = 1;
                // The port is the 1 to 5 digits inside parentheses in the address folder; a value
                // above 65535, or no parentheses at all, leaves conString.port unchanged.
                if(directories.Count > dirIndex && directories[dirIndex] != null && UInt16.TryParse(Regex.Match(Regex.Match(directories[1].Name, @"\([0-9]{1,5}\)").Value, @"[0-9]{1,5}").Value, out port)) 
                {
                    conString.port = port;
                }
            }

            if (directories.Count > 1)
            {
                var ipdir = directories[1].Name;
                // A directory Name holds no backslash, so LastIndexOf gives -1 and the address is
                // everything before the first parenthesis: host(554)_Gate gives address host and
                // device Gate. A folder that starts with a parenthesis or has none makes the
                // method fail.
                if (ipdir.IndexOf("(") - ipdir.LastIndexOf("\\") - 1 > 0)
                {
                    conString.ip = ipdir.Substring(ipdir.LastIndexOf("\\") + 1, ipdir.IndexOf("(") - ipdir.LastIndexOf("\\") - 1);
                    if ((ipdir.IndexOf("_") > -1) && (ipdir.IndexOf("_") < ipdir.Length - 1))
                    {
                        deviceName = ipdir.Substring(ipdir.IndexOf("_") + 1);
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            if (directories.Count > 2)
            {
                try
                {
                    // The date folder is parsed with the current thread culture; an unparsable
                    // name makes the method return false after ip, port and channel have already
                    // been written.
                    fileTime = DateTime.ParseExact(directories[2].Name, "yyyy-MM-dd", Thread.CurrentThread.CurrentCulture);
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // Every occurrence of the extension text is removed and underscores become dashes, so
            // 12_30_4550.avi becomes 12-30-4550.
            string fileName = (fileInfo.Extension.Length > 0 ? fileInfo.Name.Replace(fileInfo.Extension, "") : fileInfo.Name).Replace("_", "-");

            DateTime fileDate = DateTime.MinValue;
            try
            {
                if (fileName.Length > 7)
                {
                    // The first eight characters give the time of day and any remainder counts
                    // hundredths of a second, so 12-30-4550 gives 12:30:45 plus 50 * 10 = 500 ms.
                    // If parsing fails, the time of day of the file's creation time is used
                    // instead.
                    fileDate = DateTime.ParseExact(fileName.Substring(0, 8), "HH-mm-ss", Thread.CurrentThread.CurrentCulture);
                    if (fileName.Length > 8)
                    {
                        fileDate = fileDate.AddMilliseconds(
                            Convert.ToDouble(fileName.Substring(8)) * 10);
                    }
                }
            }
            catch
            {
                fileDate = fileInfo.CreationTime;
            }

            // Only the time of day is added onto the folder date, so in the example above fileTime
            // ends up as that date plus 12:30:45.500.
            fileTime = fileTime.AddHours(fileDate.Hour).AddMinutes(fileDate.Minute).AddSeconds(fileDate.Second).AddMilliseconds(fileDate.Millisecond);

            return true;
        }

        public static bool ParseFileName(FileInfo fileInfo, ref ConString conString, ref string deviceName, ref string channelName, ref DateTime fileTime)
        {
            // Looks for a path segment made of digits, an underscore, a name and -CAM with
            // optional digits, such as \01_Front-CAM3\, and takes the text between its first
            // underscore and its last dash as the channel name, here Front.
            Regex regex = new Regex(@"\\\d*_[^\\]*-CAM\d*\\");
            var match = regex.Match(fileInfo.FullName);
            if (match.Success)
            {
                var nameStartIndex = match.Value.IndexOf('_') + 1;
                var nameLength = match.Value.LastIndexOf('-') - nameStartIndex;
                channelName = match.Value.Substring(nameStartIndex, nameLength);
            }
            else channelName = "";

            return ParseFileName(fileInfo, ref conString, ref deviceName, ref fileTime); 
        }

        //
        //           Static public methods
        //
        //-------------------------------------------------

        /// <summary>
        /// Дубликат потока в указанном месте с указанным именем файла
        /// </summary>
        /// <param name="destPath">Путь к каталогу без имени файла</param>
        public virtual void SaveFile(string destPath, string typeSuffix)
        {

        }

        /// <summary>
        /// Sets the cancel flags for a save that may be running; when no save is running and
        /// erasing is requested, files already copied are deleted at once.
        /// </summary>
        public virtual void CancelSave(bool doErase)
        {
            lock (cancelSave)
            {
                cancelSave = true;
                eraseCopied = doErase;
            }
            if (!isSavingFileNow & doErase)
                foreach (var backedFile in backedFileList)
                {
                    if (File.Exists(backedFile)) File.Delete(backedFile);
                }
        }

        /// <summary>
        /// Копирует класс
        /// </summary>
        /// <returns>Возвращает новый класс-копию</returns>
        public virtual object Clone()
        {
            // Creates a plain FrameStream and lets CopyTo fill it; CopyTo is virtual, so a derived
            // class can add its own state.
            FrameStream frameStream = new FrameStream();
            CopyTo(frameStream);
            return frameStream;
        }

        protected virtual void CopyTo(FrameStream frameStream)
        {
            // The file info is copied only when the target has none, and the statistic is copied
            // only when it is non-empty, into a new collection built from its frame descriptors.
            if ((frameStream.fileInfo == null) && (fileInfo != null))
            {
                frameStream.fileInfo = new FileInfo(fileInfo.FullName);
            }

            if ((frameStatistic != null) && (frameStatistic.Count > 0))
            {
                frameStream.frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>(frameStatistic.FrameDescriptors());
            }
        }

        /// <summary>
        /// The check succeeds at most once. The flag is set only after an H264, MJPEG or MPEG4
        /// stream has been examined, so other formats or a stream that fails to open return false
        /// and are checked again on the next call.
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
                        if (
                                (videoFormat == StreamFormat.H264) ||
                                (videoFormat == StreamFormat.MJPEG) ||
                                (videoFormat == StreamFormat.MPEG4)
                            )
                        {
                            var startTime = DateTime.Now;
                            StringBuilder changes = new StringBuilder();
                            using (var frame = GetFrameBlank())
                            {
                                // The current position is saved and restored after the probe, so
                                // callers continue reading where they left off.
                                long curPosition = StreamPosition;

                                if (GetFirstIntraFrame(frame) && (frame.Frame_Length > 0))
                                {
                                    if ((frame.Content != null) || (frame.ContentPtr != IntPtr.Zero))
                                    {
                                        // A frame that holds its data in unmanaged memory is
                                        // copied into a managed buffer for the parsers.
                                        var frameBuffer = frame.Content;
                                        if (frameBuffer == null)
                                        {
                                            frameBuffer = new byte[frame.Frame_Length];
                                            Marshal.Copy(frame.Frame_Ptr, frameBuffer, 0, frameBuffer.Length);
                                        }

                                        // An H.264 sequence parameter set takes precedence, and
                                        // the data is tried as MPEG-4 only if none is found. In
                                        // either case the detected format and resolution overwrite
                                        // the stored ones, and each change is noted for the log.
                                        H264SeqParameter h264SeqPar = H264Core.GetH264SeqParameter(frameBuffer);
                                        if (h264SeqPar != null)
                                        {
                                            if (videoFormat != StreamFormat.H264)
                                            {
                                                changes.Append((changes.Length == 0 ? "" : ", ") + string.Format("format video: {0} -> {1}", videoFormat, StreamFormat.H264));
                                                videoFormat = StreamFormat.H264;
                                            }
                                            var curResolution = h264SeqPar.Resolution;

                                            if ((curResolution != null) && (videoResolution != curResolution))
                                            {
                                                changes.Append((changes.Length == 0 ? "" : ", ") + string.Format("resolution: {0} -> {1}", videoResolution?.Representation, curResolution.Representation));
                                                videoResolution = curResolution;
                                            }
                                        }
                                        else
                                        {
                                            var mpeg4StreamParameters = MPEG4Core.GetMPEG4StreamParameters(frameBuffer);
                                            if ((mpeg4StreamParameters != null) && (mpeg4StreamParameters.Resolution != null))
                                            {
                                                if (videoFormat != StreamFormat.MPEG4)
                                                {
                                                    changes.Append((changes.Length == 0 ? "" : ", ") + string.Format("format video: {0} -> {1}", videoFormat, StreamFormat.MPEG4));
                                                    videoFormat = StreamFormat.MPEG4;
                                                }

                                                if (videoResolution != mpeg4StreamParameters.Resolution)
                                                {
                                                    changes.Append((changes.Length == 0 ? "" : ", ") + string.Format("resolution: {0} -> {1}", videoResolution?.Representation, mpeg4StreamParameters.Resolution.Representation));
                                                    videoResolution = (VideoResolution)mpeg4StreamParameters.Resolution.Clone();
                                                }
                                            }
                                        }
                                    }
                                }
                                StreamPosition = curPosition;
                            }
                            // Any corrections are logged at error level together with the file
                            // name.
                            if (!string.IsNullOrEmpty(changes.ToString()))
                            {
                                log.ErrorFormat(LogMessages.Log_StreamParametersChanged, FileFullName, changes.ToString());
                            }
                            IsStreamParametersChecked = true;
                            OperationStatistic.CheckStreamParametersDuration = OperationStatistic.CheckStreamParametersDuration.Add(DateTime.Now-startTime);
                        }
                    }
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    // Other failures are wrapped together with the file name; a
                    // ThreadAbortException is swallowed and leaves the flag unset.
                    throw new CheckStreamParametersException(FileFullName, ex);
                }
            }
            return IsStreamParametersChecked;
        }

        /// <summary>
        /// Сброс статистики
        /// </summary>
        public void ClearStatistic()
        {
            OperationStatistic.Clear();
        }

        public virtual void Close()
        {
            // A stream set through SetStream is left open for its owner. A stream this object
            // opened is disposed under its lock with errors ignored, and the field is always
            // cleared.
            if ((stream != null) && (!isStreamForceSet))
            {
                try
                {
                    lock (stream)
                    {
                        stream.Dispose();
                    }
                }
                catch { }
                finally
                {
                    stream = null;
                }
            }

            isOpen = false;
        }

        /// <summary>
        /// Cancelling the token, Close and clearing the intra positions run under the dispose lock
        /// only when disposing is true; buffers and statistics are released on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                lock (InternalDisposeLockObject)
                {
                    tokenSource?.Cancel();
                    Close();
                    lock (intraVideoFramesPositions)
                    {
                        intraVideoFramesPositions.Clear();
                    }
                    try
                    {
                        tokenSource?.Dispose();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        tokenSource = null;
                    }

                }
            }
        
            frame_content = null;
            streamStatistic?.FramesStatistic?.Clear();
            streamStatistic = null;
            testParameters = null;

            frameStatistic?.Clear();
            frameStatistic = null;
        }

        //
        //               Class public methods
        //
        //----------------------------------------------
        #endregion Class public methods

    }

    /// <summary>
    /// Settings holder in which StreamBegin, ByteLimitBeforeInterruption and
    /// TimeoutBeforeInterruption start at -1 and PartNumber at 0.
    /// </summary>
    public class TestParameters
    {
        public long StreamBegin { get; set; }
        public int PartNumber { get; set; }
        public int ByteLimitBeforeInterruption { get; set; }
        public int TimeoutBeforeInterruption { get; set; }

        public TestParameters()
        {
            StreamBegin = -1;
            PartNumber = 0;
            ByteLimitBeforeInterruption = -1;
            TimeoutBeforeInterruption = -1;
        }
    }
}
