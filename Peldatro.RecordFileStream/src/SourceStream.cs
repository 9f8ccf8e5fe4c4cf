/*
 * Presents an ordered list of recorded files as one continuous source of frames, for reading in
 * sequence and for seeking by time. A time or file name is first resolved through the
 * RecordFileList to a full file name. That name is then turned into an IFrameStream, which is
 * created once, cached in CreatedStreams, opened lazily and marked corrupted if opening fails, so
 * that later navigation skips it. Sequential reading keeps one current stream in curFrameStream
 * and moves on to the next file when that stream runs out, raising ChangeFrameStream at each
 * switch. Aggregates such as frame rate, duration, bytes, frame counts, GOP size and frame
 * statistics are computed by opening every file that overlaps a time bound, and several are cached
 * until the list is reloaded. A list must be loaded through a LoadFileList overload or the Files
 * setter before any navigation; external streams can be injected and optionally preloaded through
 * a FrameStreamPreloadedPool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using Peldatro.Net;
using Peldatro.RecordFileStreamBase;
using Peldatro.RecordStorage;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.RecordFileStream
{
    public class SourceStream : CheckDisposable, ISourceStream
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); 

        /// <summary>
        /// Set only by LoadFileList(ip, channel, ...), where it is part of the key that decides
        /// whether the list must be reloaded; it is also used as the stream label in log messages
        /// when StreamName is blank.
        /// </summary>
        public string IP
        {
            get;
            private set;
        } = "";

        /// <summary>
        /// Starts at -1, so the first LoadFileList(ip, channel, ...) call sees a changed key for
        /// any real channel number and loads the list.
        /// </summary>
        public int Channel
        {
            get;
            private set;
        } = -1;

        /// <summary>
        /// LoadFileList(ip, channel, ...) does nothing while this is null, not even updating IP,
        /// Channel, TimeBounds or Port; Dispose sets it back to null.
        /// </summary>
        public RecordStorage.RecordStorage RecordStorage
        {
            get;
            set;
        }

        #region members

        /// <summary>
        /// Caches, per directory name, whether the directory could be listed. The entry is added as
        /// false before the probe, so a directory that failed once stays false and every later file
        /// in it is reported unavailable without probing again.
        /// </summary>
        private IDictionary<string, bool>               validateDirectories;

        /// <summary>
        /// The stream that sequential reads come from, and the one FileName, FileFullName,
        /// Position, PresentTime and SaveContext report on; null makes the next GetNextFrame start
        /// over from GetFirstFrame. Writes are mostly made under sourceLocked.
        /// </summary>
        protected IFrameStream                          curFrameStream;

        /// <summary>
        /// Lazy cache for VideoFrameRate, where 0.0 means not yet computed; the Files setter and
        /// every LoadFileList overload reset it.
        /// </summary>
        private double                                  videoFrameRate;

        /// <summary>
        /// Lazy caches for TotalDuration, TotalBytes and VideoFramesTotalCount, where 0 means not
        /// computed. A genuinely zero result is therefore recalculated on every read. The
        /// Fill-based LoadFileList overloads reset all three; the overloads that append external
        /// streams do not.
        /// </summary>
        private long                                    totalDuration;

        private long                                    totalBytes;

        private long                                    totalVideoFrames;

        /// <summary>
        /// Replaced only through the Files setter, which also moves the
        /// FileDescriptionUpdateHandler subscription; Dispose sets it to null.
        /// </summary>
        private RecordFileList                          files = new RecordFileList();

        /// <summary>
        /// Comes from the constructor, or is created lazily by LoadFileList when the first
        /// IPreloaded stream arrives. DisposeExternalStreams disposes it and sets it to null, after
        /// which IsPreloadSupported is false.
        /// </summary>
        private FrameStreamPreloadedPool                preloadedFrameStreamPool;

        /// <summary>
        /// Cache of every stream this instance has produced or been given, keyed by the file name
        /// passed to GetFrameStream (normally the full name). GetFrameStream locks the dictionary
        /// itself while it looks up or adds an entry.
        /// </summary>
        public IDictionary<string, IFrameStream> CreatedStreams { get; }

        /// <summary>
        /// Streams supplied from outside through LoadFileList(files, frameStreams) or
        /// AddFrameStream. ClearCreatedStreams never disposes these; DisposeExternalStreams does.
        /// </summary>
        private IDictionary<string, IFrameStream>       externalStreams;

        /// <summary>
        /// Names of files that failed to open or to be processed. The pool receives the same list
        /// through BindCorruptedFilesList, so both see one set of names. This class only adds
        /// entries, always under a lock on the list itself.
        /// </summary>
        private List<string>                            corruptedFiles;

        /// <summary>
        /// Guards files and curFrameStream. Monitor locks are re-entrant, so methods that hold it,
        /// such as GetNearIntraFrame, can still call GetFrameStream and GetNextFileName, which take
        /// it again.
        /// </summary>
        private readonly object                         sourceLocked = new object();
        
        /// <summary>
        /// Хранилище шаблонов кадров.
        /// </summary>
        private List<RawFrame>                          frameTemplates; // For example: Audio, Mjpeg, H264...

        /// <summary>
        /// Хранилище пустышек кадров, созданных на основе хранилища <see cref="frameTemplates"/> конкретно для потоков кадров.
        /// </summary>
        private IDictionary<Type, RawFrame>             frameBlanks;    // For example: Mp4StreamFrameStreamAudio, Mp4StreamFrameStreamH264...

        /// <summary>
        /// Статистика фреймов.
        /// </summary>
        private FrameDescriptorCollection<FrameStatisticItem> frameStatistic;

        /// <summary>
        /// Граница временных меток, для которых построена статистика фреймов.
        /// </summary>
        private TimeSpanBound                           frameStatisticBound;

        /// <summary>
        /// Тип фреймов, для которых построена статистика фреймов.
        /// </summary>
        private FrameType                               frameStatisticFrameType;
        #endregion

        #region constructors

        /// <summary>
        /// Allocates all collections, but no preload pool, so IsPreloadSupported stays false until
        /// LoadFileList meets an IPreloaded stream.
        /// </summary>
        public SourceStream()
        {
            validateDirectories = new Dictionary<string, bool>();
            CreatedStreams = new Dictionary<string, IFrameStream>();
            externalStreams = new Dictionary<string, IFrameStream>();
            corruptedFiles = new List<string>();
            frameTemplates = new List<RawFrame>();
            frameBlanks = new Dictionary<Type, RawFrame>();
            OperationStatistic = new SourceStreamOperationStatistic();
        }

        /// <summary>
        /// The pool must not be null, because it is dereferenced at once. Binding it to
        /// corruptedFiles means files the pool flags are skipped here too, and the reverse.
        /// </summary>
        public SourceStream(FrameStreamPreloadedPool pool): this()
        {
            preloadedFrameStreamPool = pool;

            preloadedFrameStreamPool.BindCorruptedFilesList(corruptedFiles);
        }

		#endregion

        #region methods

       
        /// <summary>
        /// Registers the blank frame for a stream class in frameBlanks. If a template of the same
        /// runtime frame class already exists, that template is stored instead and the new frame is
        /// disposed. Otherwise the new frame becomes a template as well. As a result, every value
        /// in frameBlanks is also in frameTemplates, and streams of different classes that produce
        /// the same frame class share one RawFrame instance.
        /// </summary>
        private void IncludeFrameBar(Type type, RawFrame frame)
        {
            foreach (var template in frameTemplates)
            {
                if (template.GetType() == frame.GetType())
                {
                    lock (frameBlanks)
                        frameBlanks.Add(type, template);
                    frame.Dispose();
                    frame = null;
                    break;
                }
            }

            if (frame != null)
            {
                lock (frameTemplates)
                    frameTemplates.Add(frame);

                lock (frameBlanks)
                    frameBlanks.Add(type, frame);
            }
        }

        /// <summary>
        /// Returns an empty name, with registrationTime left at DateTime.MinValue, when the object
        /// is disposed or has no list; otherwise the list does the lookup for the given seek type.
        /// </summary>
        public string GetFileNameByTime(DateTime time, PositionSeekType seekType, out DateTime registrationTime)
        {
            registrationTime = DateTime.MinValue;

            if (IsDisposed)
            {
                return string.Empty;
            }

            lock (sourceLocked)
            {
                if (files != null)
                {
                    return files.GetFullFileNameOnTime(time, seekType, out registrationTime);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Asks the list for the successor of fileName, and keeps stepping forward while the
        /// candidate is registered as corrupted. It stops on an empty name, the end of the list, or
        /// on disposal. registrationTime always belongs to the last candidate returned by the list.
        /// </summary>
        public string GetNextFileName(string fileName, out DateTime registrationTime)
        {
            registrationTime = DateTime.MinValue;

            if (IsDisposed)
            {
                return string.Empty;
            }

            lock (sourceLocked)
            {
                if (files != null)
                {
                    var file = files.GetNextFileName(fileName, out registrationTime);
					
                    while (!IsDisposed && !string.IsNullOrEmpty(file))
                    {
                        if (!IsFileCorrupted(file))
                        {
                            break;
                        }

                        file = files.GetNextFileName(file, out registrationTime);
                    }
					
                    return file;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// This returns the nearest earlier non-corrupted file before fileName and sets
        /// registrationTime to that earlier file's time tag. An empty string is returned when fileName
        /// is first or not in the list.
        /// </summary>
        public string GetPreviousFileName(string fileName, out DateTime registrationTime)
        {
            registrationTime = DateTime.MinValue;

            if (IsDisposed)
            {
                return string.Empty;
            }

            lock (sourceLocked)
            {
                if (files != null)
                {
                    var prev = string.Empty;
                    var prevTime = DateTime.MinValue;

                    // Walks the list in its stored order, remembering the last non-corrupted entry
                    // seen. Example: with A, B (corrupted), C, asking for the predecessor of C
                    // returns A together with A's Timetag, because B was never remembered.
                    foreach (var file in files.RecordFiles)
                    {
                        if (file.Name == fileName)
                        {
                            registrationTime = prevTime;
                            return prev;
                        }
						
                        if (!IsFileCorrupted(file.Name))
                        {
                            prev = file.Name;
                            prevTime = file.Timetag;
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// CreatedStreams and the corrupted list are keyed by full names, so a short name is first
        /// expanded through the list. The stream is then requested with no registration time.
        /// </summary>
        public IFrameStream GetFrameStream(string fileName)
        {
            if (files != null)
            {
                fileName = files.GetFullFileNameOnName(fileName);
            }

            return GetFrameStream(fileName, DateTime.MinValue);
        }

		/// <summary>
		/// Works in three phases. Under the CreatedStreams lock the stream is found or created, and
		/// only a created non-null stream is cached. Under the stream's own lock a closed stream is
		/// opened, and a failed open marks the file corrupted. Last, under sourceLocked,
		/// IsFileComplete is refreshed. It returns null when disposed, when the file is missing, or
		/// when the file is corrupted. A FrameStreamException thrown by CreateFrameStream is not
		/// caught here, so it reaches the caller.
		/// </summary>
		public IFrameStream GetFrameStream(string fileName, DateTime registrationDate)
		{
			DateTime operationStarted = DateTime.Now;

            if (IsDisposed)
            {
                return null;
            }

		    IFrameStream frameStream = null;

            operationStarted = DateTime.Now;

            lock (CreatedStreams)
            {
                // Time spent waiting for the CreatedStreams lock is added to LockWaitDuration; the
                // later waits for the stream lock and for sourceLocked are added the same way.
                OperationStatistic.LockWaitDuration = OperationStatistic.LockWaitDuration.Add(DateTime.Now - operationStarted);

                if (!CreatedStreams.ContainsKey(fileName))
		        {
		            var fileInfo = new FileInfo(fileName);

                    var createFrameStreamStarted = DateTime.Now;

                    // A missing file or unreachable directory only logs a warning and yields null.
                    // The file is not marked corrupted and is not cached, so the next call checks
                    // it again.
                    if (FileIsAvailable(fileInfo))
		            {
                        // withOpen is true, so a newly created stream is normally already open
                        // when the open check below runs.
                        frameStream = CreateFrameStream(fileInfo, registrationDate, true);

                        if (frameStream != null)
                        {
                            OperationStatistic.CreateFrameStreamDuration = OperationStatistic.CreateFrameStreamDuration.Add(DateTime.Now - createFrameStreamStarted);
                            CreatedStreams.Add(fileName, frameStream);
                        }
		            }
		            else
		            {
		                log.WarnFormat(Messages.Log_MissingFileDetected, fileName);
		            }
		        }
		        else
		        {
		            frameStream = CreatedStreams[fileName];
		        }
            }

		    if (frameStream != null)
		    {
		        operationStarted = DateTime.Now;

                lock (frameStream)
                {
                    OperationStatistic.LockWaitDuration = OperationStatistic.LockWaitDuration.Add(DateTime.Now - operationStarted);

                    // A cached stream, or an external one added through LoadFileList, may still be
                    // closed. An IPreloaded stream that has not finished loading gets a
                    // high-priority load request from the pool before Open is called.
                    if (!frameStream.IsOpen)
                    {
                        if (frameStream is IPreloaded && !((IPreloaded)frameStream).IsLoaded && preloadedFrameStreamPool != null)
                        {
                            preloadedFrameStreamPool.Load(frameStream.FileFullName, FrameStreamPreloadedPool.PreloadPriority.High);
                        }

                        try
                        {
                            frameStream.Open();

                            OperationStatistic.OpenFrameStreamDuration = OperationStatistic.OpenFrameStreamDuration.Add(frameStream.OperationStatistic?.OpenStreamDuration ?? TimeSpan.Zero);
                            OperationStatistic.FrameStreamCheckParametersDuration = OperationStatistic.FrameStreamCheckParametersDuration.Add(frameStream.OperationStatistic?.CheckStreamParametersDuration ?? TimeSpan.Zero);
                            OperationStatistic.FrameStreamAnalizeMetadataDuration = OperationStatistic.FrameStreamAnalizeMetadataDuration.Add(frameStream.OperationStatistic?.AnalizeMetadataDuration ?? TimeSpan.Zero); 
                        }
                        catch (Exception e)
                        {
                            // On a failed open the stream is disposed but stays in CreatedStreams.
                            // Registering the file as corrupted makes the check below return null,
                            // and makes every navigation method skip the file from then on.
                            // Dispose and publishing errors are swallowed, so only the corrupted
                            // mark remains.
                            try
                            {
                                frameStream.Dispose();
                            }
                            catch
                            {
                            }

                            // ThreadAbortException is not published, but the file is still marked
                            // corrupted; the runtime raises that exception again at the end of the
                            // catch block.
                            if (!(e is ThreadAbortException))
                                try
                                {
                                    ExceptionManager.Publish(e);
                                }
                                catch
                                {
                                }

                            RegisterCorruptedFile(fileName);
                        }
                    }
                }

                // This check also catches files that another path, such as the shared preload
                // list, flagged earlier, even when this call opened nothing.
                if (IsFileCorrupted(fileName))
                {
                    frameStream = null;
                }
            }

            if (frameStream != null)
            {
                operationStarted = DateTime.Now;
                lock (sourceLocked)
                {
                    OperationStatistic.LockWaitDuration = OperationStatistic.LockWaitDuration.Add(DateTime.Now - operationStarted);

                    if (files != null)
                    {
                        // A preloaded stream counts as complete once it is fully loaded; any other
                        // stream takes completeness from the file list entry.
                        frameStream.IsFileComplete = frameStream is IPreloaded ? ((IPreloaded)frameStream).IsLoaded : files.IsFileComplete(frameStream.FileFullName);
                    }
                }
            }

		    return frameStream;
		}

        /// <summary>
        /// Вернуть созданный по расширению файла экземпляр класса, производного от <see cref="RecordFileStreamBase.FrameStream"/>.
        /// </summary>
        /// <param name="fileInfo">Данные файла, для которого создаётся потоковый класс.</param>
        /// <param name="registrationTime">Время регистрации файла (из спец. таблицы `storage`).</param>
        /// <param name="withOpen">Произвести открытие файла после создания экземпляра класса.</param>
        /// <param name="onlyStandardContainer">Необходимо создание только потокового класса для контейнера стандартного формата.</param>
        /// <param name="withAudioCompensation">Применить компенсацию аудио.</param>
        /// <param name="withVideoCompensation">Применить компенсацию видео.</param>
        public static FrameStream CreateFrameStream(FileInfo fileInfo, DateTime registrationTime, bool withOpen = false 
            , bool withoutIndexTable = false
            , bool onlyStandardContainer = false
            , bool withAudioCompensation = false, bool withVideoCompensation = false
            , CultureInfo culture = null)
        {
            // The factory is tried first. If it throws, only the first failure in the whole
            // process is published, because the flag is static and shared by all instances, and
            // creation then falls back to the file extension. The method either returns a non-null
            // stream, opened when withOpen is set, or throws a FrameStreamException carrying the
            // full file name. ThreadAbortException is always rethrown unchanged.
            FrameStream frameStream = null;

            try
            {
                frameStream = FrameStreamFactory.CreateFrameStream(fileInfo, registrationTime, culture);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                if (!frameStreamFactoryErrorWasLogged)
                {
                    ExceptionManager.Publish(new FrameStreamException(fileInfo.FullName, e));
                    frameStreamFactoryErrorWasLogged = true;
                }
            }
            
            try
            {
                if (frameStream == null)
                {
                    // The fallback handles only .mp4 and .flv, compared case-insensitively. Any
                    // other extension throws UnknownContainerTypeException, which the catch below
                    // handles like any other failure.
                    switch (fileInfo.Extension.ToLower())
                    {
                        case ".mp4": frameStream = new FrameStreamMP4(fileInfo.FullName, registrationTime); break;
                        case ".flv": frameStream = new FrameStreamFLV(fileInfo.FullName, registrationTime); break;
                        default: throw new UnknownContainerTypeException(fileInfo.Extension);
                    }
                }

                // withoutIndexTable is passed on as Open's second argument, and the two
                // compensation flags as its first and third.
                if (frameStream != null && withOpen)
                {
                    frameStream.Open(withAudioCompensation, withoutIndexTable, withVideoCompensation);
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                // The inner catch swallows a failing Dispose, and the finally block clears the
                // variable in every case. The decision that follows therefore always starts with
                // no stream.
                if (frameStream != null)
                {
                    try
                    {
                        try
                        {
                            frameStream.Dispose();
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        frameStream = null;
                    }
                }

                // The FFmpeg-based stream is tried only when all of these hold: non-standard
                // containers are allowed, the file is .avi, and the failure is a
                // FileOpeningException with no FileMissingException or FileNotFoundException in
                // its inner chain. Every other failure is wrapped and rethrown at once.
                if (!onlyStandardContainer && (fileInfo.Extension.ToLower() == ".avi") && e is FileOpeningException 
                    && !e.CheckInnerException(ex => ex is FileMissingException || ex is FileNotFoundException))
                {
                    try
                    {
                        log.WarnFormat(Messages.Log_FileOpenedByNonStandardContainer, fileInfo.FullName, "FrameStreamFFmpeg", e.UnitedMessage());
                        frameStream = new FrameStreamFFmpeg(fileInfo, registrationTime);
                        if (frameStream != null && withOpen)
                        {
                            frameStream.Open(withAudioCompensation, withoutIndexTable, withVideoCompensation);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // If the FFmpeg stream also fails, it is disposed the same way, and its
                        // own exception, not the first one, is wrapped in the
                        // FrameStreamException.
                        if (frameStream != null)
                        {
                            try
                            {
                                try
                                {
                                    frameStream.Dispose();
                                }
                                catch
                                {
                                }
                            }
                            finally
                            {
                                frameStream = null;
                            }
                        }

                        throw new FrameStreamException(fileInfo.FullName, ex);
                    }
                }
                else
                {
                    throw new FrameStreamException(fileInfo.FullName, e);
                }
            }

            return frameStream;
        }

	    /// <summary>
	    /// Uses exact, case-sensitive string matching, so a file registered under its full name is
	    /// not found under a short name.
	    /// </summary>
	    private bool IsFileCorrupted(string fileName)
	    {
            lock (corruptedFiles)
            {
                return corruptedFiles.Contains(fileName);
            }
        }

	    /// <summary>
	    /// Ignores null or empty names and names already registered, so each corrupted file is
	    /// logged only once. The log call runs after the lock is released. The local flag named log
	    /// hides the static logger, which is why the logger is reached through the class name.
	    /// </summary>
	    private void RegisterCorruptedFile(string fileName)
	    {
	        var log = false;

	        if (!string.IsNullOrEmpty(fileName))
	        {
	            lock (corruptedFiles)
	            {
	                if (!IsFileCorrupted(fileName))
	                {
	                    log = true;
                        corruptedFiles.Add(fileName);
	                }
	            }
	        }

	        if (log)
	        {
	            SourceStream.log.ErrorFormat(Messages.Log_CorruptedFileDetected, fileName);
	        }
	    }
		
		/// <summary>
		/// Searches for a key frame from the list's lower time bound; returns null when there is no
		/// list.
		/// </summary>
		public RawFrame GetFirstIntraFrame()
		{
		    RawFrame frame = null;

		    if (Files != null)
		    {
		        frame = GetNearIntraFrame(Files.LowTimeBound, PositionSeekType.KeyFrame);
		    }

		    return frame;
		}

        /// <summary>
        /// Chooses a starting file from fileName or from the time, then loops. Corrupted files are
        /// skipped; otherwise the stream is opened and asked for the intra-frame position nearest
        /// desiredTime. A miss moves to a neighbouring file: After moves to the previous file, and
        /// Previous and KeyFrame move to the next. Only the first file's -1 result triggers a move.
        /// Example: the first file gives -1, so iters is 1 and the next file is tried; the next
        /// file also gives -1, but iters is 2, so the loop ends and null is returned.
        /// </summary>
        public RawFrame GetNearIntraFrame(DateTime desiredTime, PositionSeekType seekType = PositionSeekType.KeyFrame, string fileName = "")
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
            }

            if (log.IsDebugEnabled)
            {
                log.DebugFormat(Messages.Log_GetNearIntraFrameStarted, IP, desiredTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), seekType);
            }

            RawFrame frame = null;

            // Remembered so that ChangeFrameStream is raised when the frame found lies in a
            // different file than the one current before the call; nothing is raised when there
            // was no current stream.
            var prevFileName = curFrameStream?.FileFullName ?? "";

            try
            {
                if (files != null)
                {
                    var registrationTime = DateTime.MinValue;
                    IFrameStream fs = null;

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // When an explicit file name is given, registrationTime stays DateTime.MinValue, so the
                        // stream is opened without a registration time.
                        fileName = files != null ? files.GetFullFileNameOnName(fileName) : "";
                    }

                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = GetFileNameByTime(desiredTime, seekType, out registrationTime);
                    }
                    
                    long position = -1;
                    bool found = false;
                    var iters = 0;

                    while (fileName != string.Empty && !found && !IsDisposed)
                    {
                        found = true;
                        iters = ++iters;

                        // sourceLocked is held for each whole iteration, including the nested
                        // GetFrameStream, GetNextFileName and GetPreviousFileName calls, which
                        // take the same lock again.
                        lock (sourceLocked)
                        {
                            if (IsFileCorrupted(fileName))
                            {
                                found = false;
                            }
                            else
                            {
                                // The corrupted check is repeated after GetFrameStream, because a
                                // failed open inside that call registers the file.
                                fs = GetFrameStream(fileName, registrationTime);

                                if (IsFileCorrupted(fileName))
                                {
                                    found = false;
                                }
                                else if (fs != null)
                                {
                                    curFrameStream = fs;

                                    position = curFrameStream.GetNearIntraPosition(desiredTime, seekType);

                                    if (position == -1 && iters < 2)
                                    {
                                        // A file that yields no stream without being corrupted
                                        // leaves found true, so the search stops there with
                                        // position still -1.
                                        found = false;
                                    }
                                }
                            }

                            // Only the three seek types listed move to a neighbour; for any other
                            // type, fileName stays the same and the same file is tried again.
                            if (!found)
                            {
                                switch (seekType)
                                {
                                    case PositionSeekType.After:
                                        fileName = GetPreviousFileName(fileName, out registrationTime);
                                        break;

                                    case PositionSeekType.Previous:
                                    case PositionSeekType.KeyFrame:
                                        fileName = GetNextFileName(fileName, out registrationTime);
                                        break;
                                }
                            }
                        }
                    }

                    if (position != -1)
                    {
                        // The blank comes from the shared template caches and is filled in place
                        // by GetFrame. The same RawFrame instance is therefore returned again by
                        // later reads of that frame class, and GetGopGroup stores clones rather
                        // than the returned instances.
                        frame = GetFrameBlankForFrameStream(fs);

                        if (!fs.GetFrame(position, frame))
                        {
                            frame = null;
                        }
                        else if (!string.IsNullOrWhiteSpace(prevFileName) && fs.FileFullName != prevFileName)
                        {
                            OnChangeFrameStream(prevFileName, fs.FileFullName, FrameType.VideoI, frame);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                // A failure whose inner message contains HHERR_USER_FULL is swallowed and the
                // method returns null. Any other failure marks the current file corrupted and is
                // rethrown as NearIntraFrameFindException.
                if (e.InnerException == null || !e.InnerException.Message.Contains("HHERR_USER_FULL"))
                {
                    RegisterCorruptedFile(fileName);
                    throw new NearIntraFrameFindException(desiredTime, fileName, e);
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(
                        Messages.Log_GetNearIntraFrameFinished,
                        IP,
                        desiredTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"),
                        seekType,
                        frame != null ? 
                            string.Format(Messages.FrameDetail, frame.FrameTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), fileName) : 
                            string.Format(Messages.FrameMissing, files.Count));
                }

                // With no frame found, the current stream is dropped, so the next GetNextFrame
                // starts again from the first file.
                if (frame == null)
                {
                    lock (sourceLocked)
                        curFrameStream = null;
                }
            }

            return frame;
        }
		
		/// <summary>
		/// Makes the first file that yields a stream the current one, then reads the first frame of
		/// the requested type from it. If that read fails, null is returned, but the stream stays
		/// current. This method takes no lock itself; GetNextFrame calls it while holding
		/// sourceLocked.
		/// </summary>
		public RawFrame GetFirstFrame(FrameType frameType)
		{
		    if (IsDisposed)
		    {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);
		    }
		    
		    if (0 < Files.Count)
		    {
                curFrameStream = null;

                foreach (var rfi in Files.RecordFiles)
                {
                    curFrameStream = GetFrameStream(rfi.Name);

                    if (curFrameStream != null)
                    {
                        break;
                    }
                }

                if (curFrameStream != null)
                {
                    var newFrame = GetFrameBlankForFrameStream(curFrameStream);

                    if (curFrameStream.GetFirstFrame(newFrame, frameType))
                    {
			            return newFrame;
                    }
		        }
            }

		    return null;
		}

        /// <summary>
        /// Runs entirely under sourceLocked. With no current stream it returns the first frame of
        /// the list. Otherwise it reads the next frame of the type into the shared blank. When the
        /// stream is exhausted, it moves on through the following files using
        /// GetFrameNextFrameStream.
        /// </summary>
        public RawFrame GetNextFrame(FrameType frameType)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
            }

            RawFrame frame = null;

            lock (sourceLocked)
            {
		        if (curFrameStream == null)
		        {
			        return GetFirstFrame(frameType);
		        }

                frame = GetFrameBlankForFrameStream(curFrameStream);

                if (!curFrameStream.GetNextFrame(frame, frameType))
                {
		        	frame = null;

			        if (files != null)
			        {
                        var curFileName = curFrameStream.FileFullName;

                        // When CheckPreloadedStreamUnloaded is set, an exhausted IPreloaded stream
                        // that is not fully loaded throws PreloadedStreamUnloadedException instead
                        // of moving to the next file. The caller can then tell missing data apart
                        // from the real end of the file.
                        if (CheckPreloadedStreamUnloaded && frame == null && curFrameStream != null)
                        {
                            var preloadedFrameStream = curFrameStream as IPreloaded;

                            if (preloadedFrameStream != null)
                            {
                                if (!preloadedFrameStream.IsLoaded)
                                {
                                    throw new PreloadedStreamUnloadedException(curFrameStream);
                                }
                            }
                        }
                        
                        GetFrameNextFrameStream(frameType, curFileName, ref frame);
                    }
		        }
            }

            return frame;
        }

        /// <summary>
        /// Tries each following file in turn. It requests a preload, obtains the stream and reads
        /// the first frame of the type; on success that stream becomes current. ChangeFrameStream
        /// is raised for every file tried, with or without a frame. Example: from A, if B has no
        /// matching frame, the events are (A, B, no frame) and then (B, C, frame). When the list
        /// ends, frame stays null and the old stream stays current.
        /// </summary>
        public void GetFrameNextFrameStream(FrameType frameType, string curFileName, ref RawFrame frame)
        {
            while (frame == null)
            {
                var registrationTime = DateTime.MinValue;
                var fileName = GetNextFileName(curFileName, out registrationTime);
                
                if (fileName == string.Empty)
                {
                    break;
                }

                VerifyPreloading(fileName);
                var fs = GetFrameStream(fileName, registrationTime);

                if (fs != null)
                {
                    frame = GetFrameBlankForFrameStream(fs);
                    if (fs.GetFirstFrame(frame, frameType))
                    {
                        curFrameStream = fs;
                    }
                    else
                    {
                        frame = null;
                    }
                }

                OnChangeFrameStream(curFileName, fileName, frameType, frame);
                
                if (frame == null)
                {
                    // Only after a miss does the starting point move forward, so the next
                    // GetNextFileName call searches past the file just tried.
                    curFileName = fileName;
                }
            }
        }
		

        /// <summary>
        /// Convenience form of GetNextFrame for FrameType.Video.
        /// </summary>
        public RawFrame GetNextVideoFrame()
        {
            return GetNextFrame(FrameType.Video);
        }

        /// <summary>
        /// Logs the switch at debug level, then raises ChangeFrameStream. Exceptions thrown by
        /// handlers are published, not passed to the reader, so a faulty subscriber cannot stop
        /// navigation. The handler is copied to a local first, so the null check and the call use
        /// the same delegate.
        /// </summary>
        private void OnChangeFrameStream(string previousFileName, string nextFileName, FrameType frameType, RawFrame extractedFrame)
        {
            if (log.IsDebugEnabled)
            {
                if (extractedFrame != null)
                {
                    log.DebugFormat(
                        Messages.Log_GoToFileWithFrame,
                        nextFileName,
                        StreamName,
                        frameType,
                        extractedFrame.FrameTime.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                }
                else
                {
                    log.DebugFormat(
                        Messages.Log_GoToFileWithoutFrame,
                        nextFileName,
                        StreamName,
                        frameType);
                }
            }
            var handler = ChangeFrameStream;
            if (handler != null)
            {
                try
                {
                    handler(this, new ChangeFrameStreamEventArgs(previousFileName, nextFileName));
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new OnChangeFrameStreamEventHandledExcetion(nextFileName, IP, e));
                }
            }
        }
        public void GetGopGroup(DateTime wantedFrameTime, List<RawFrame> frames)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);
            }

            RawFrame frame = GetNearIntraFrame(wantedFrameTime, PositionSeekType.After);

            if (frame != null)
            {
                frames.Add((RawFrame)frame.Clone());

                while (frame != null)
                {
                    frame = GetNextVideoFrame();

                    if (frame != null)
                    {
                        // The position is read before the decision, because it is the point the
                        // current stream is rewound to when the group ends.
                        var streamPosition = frame.StreamPosition;
                        
                        if (frame.Type != FrameType.VideoI && frame.FrameTime <= wantedFrameTime)
                        {
                            frames.Add((RawFrame)frame.Clone());
                        }
                        else 
                        {
                            // A negative stream position cannot be restored, so the method stops
                            // without rewinding.
                            if (streamPosition < 0)
                            {
                                break;
                            }

                            // curFrameStream is the stream that produced this frame, even after a
                            // file switch, because GetFrameNextFrameStream makes the yielding
                            // stream current.
                            curFrameStream.StreamPosition = streamPosition;
                            return;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Each directory is probed only once by listing its subdirectories, and the result is
		/// cached in validateDirectories. The file's existence is then checked on every call
		/// through ToolsClass.PathFileExists. The cache is read and written while GetFrameStream
		/// holds the CreatedStreams lock.
		/// </summary>
		private bool FileIsAvailable(FileInfo fileInfo)
		{
			if (!validateDirectories.ContainsKey(fileInfo.DirectoryName))
			{
				try
				{
					validateDirectories.Add(fileInfo.DirectoryName, false);
					fileInfo.Directory.GetDirectories();
					validateDirectories[fileInfo.DirectoryName] = true;
				}
				catch (DirectoryNotFoundException)
				{
					return false;
				}
				catch (IOException)
				{
					// For paths that begin with two backslashes (UNC shares), an I/O error leads
					// to a credentials request. The share is then connected with the returned user
					// name and password. Only a successful connection marks the directory usable.
					if (fileInfo.DirectoryName.Substring(0, 2) == @"\\")
					{
						var strUserName = "";
						var strPasswd = "";

						if (Win32NetApi.PromptForCredentials(fileInfo.DirectoryName, ref strUserName, ref strPasswd, IntPtr.Zero))
						{
							try
							{
								Win32NetApi.ConnectSharedFolder(fileInfo.DirectoryName, strUserName, strPasswd, ""); 
								validateDirectories[fileInfo.DirectoryName] = true;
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
					}
					else
					{
						return false;
					}
				}
			}

			if (validateDirectories[fileInfo.DirectoryName])
			{
                return ToolsClass.PathFileExists(fileInfo.FullName);
			}
			
			return false;
		}

        /// <summary>
        /// The whole representable time range acts as the outer bound.
        /// </summary>
        public List<TimeSpanBound> GetTimeSpanBounds()
        {
            return GetTimeSpanBounds(new TimeSpanBound(DateTime.MinValue, DateTime.MaxValue));
        }

        /// <summary>
        /// Bounds come from the file list's timetags, not from frame data; null is returned when
        /// there is no list.
        /// </summary>
        public List<TimeSpanBound> GetTimeSpanBounds(TimeSpanBound outerBound)
        {
            lock (sourceLocked)
            {
                if (files != null)
                {
                    return files.GetTimeSpanBounds(outerBound);
                }
            }

            return null;
        }

        /// <summary>
        /// If any file still needs loading in the pool, frame times are not available yet, so
        /// list-based bounds are returned instead. Otherwise every overlapping file is opened and
        /// its first and last frame times are clipped to outerBound. Example: outer bound 10:00 to
        /// 11:00 and frames from 09:50 to 10:20 give 10:00 to 10:20. The break statements rely on
        /// the list being ordered by ascending Timetag.
        /// </summary>
        public List<TimeSpanBound> GetTimeSpanBoundsOnFrames(TimeSpanBound outerBound)
        {
            var innerBounds = new List<TimeSpanBound>();

            if (Files.RecordFiles.Any(file => preloadedFrameStreamPool?.IsLoadRequired(file.Name) == true))
            {
                return GetTimeSpanBounds(outerBound);
            }

            foreach (var file in Files.RecordFiles)
            {
                if (file.Timetag > outerBound.highBound)
                {
                    break;
                }

                if (file.CloseTimetag < outerBound.lowBound)
                {
                    continue;
                }

                var frameStream = GetFrameStream(file.Name);

                if (frameStream != null)
                {
                    if (frameStream.FirstFrameTime > outerBound.highBound)
                    {
                        break;
                    }

                    // A file whose last frame is at or before the lower bound adds nothing, even
                    // though its list entry overlapped.
                    if (frameStream.LastFrameTime > outerBound.lowBound)
                    {
                        innerBounds.Add(new TimeSpanBound(
                            (DateTime.Compare(frameStream.FirstFrameTime, outerBound.lowBound) < 0) ? outerBound.lowBound : frameStream.FirstFrameTime,
                            (DateTime.Compare(frameStream.LastFrameTime, outerBound.highBound) < 0) ? frameStream.LastFrameTime : outerBound.highBound));
                    }
                }
            }

            return innerBounds;
        }

		/// <summary>
		/// Captures the current file's full name and stream position, or -1 when there is no
		/// current stream, under sourceLocked.
		/// </summary>
		public SourceStreamContext SaveContext()
		{
			var context = new SourceStreamContext();

			lock (sourceLocked)
			{
				context.fileFullName= FileFullName;
				context.streamPosition = curFrameStream != null ? curFrameStream.StreamPosition : -1;
			}

			return context;
		}

		/// <summary>
		/// An empty name clears the current stream. Otherwise the file is reopened through
		/// GetFrameStream(name), which resolves short names. The saved position is applied only
		/// when both a stream and a position exist. If the stream cannot be obtained, the current
		/// stream ends up null.
		/// </summary>
		public void RestoreContext(SourceStreamContext context)
		{
			lock (sourceLocked)
			{
				if (context.fileFullName != "")
				{
					curFrameStream = GetFrameStream(context.fileFullName);
                    if (curFrameStream != null && context.streamPosition != -1)
                    {
                        curFrameStream.StreamPosition = context.streamPosition;
                    }
				}
				else
				{
					curFrameStream = null;
				}
			}
		}

	    public string FileName
	    {
	        // These three report on the current stream and give an empty name or false when there
	        // is none.
	        get { return curFrameStream?.FileName ?? ""; }
	    }

        public string FileFullName
        {
            get { return curFrameStream?.FileFullName ?? ""; }
        }

        public bool IsFileComplete
        {
            get
            {
                return curFrameStream?.IsFileComplete ?? false;
            }
        }

        /// <summary>
        /// The value must not be null, because the new list is subscribed to at once. Assigning the
        /// same list changes nothing but videoFrameRate. Assigning a new list moves the update
        /// subscription under sourceLocked, but leaves cached streams and the other totals
        /// untouched.
        /// </summary>
        public RecordFileList Files
        {
            get { return files; }
            set
            {
                if (files != value)
                {
                    lock (sourceLocked)
                    {
                        if (files != null)
                        {
                            files.FileDescriptionUpdateHandler -= Files_FileDescriptionUpdateHandler;
                        }
                        
                        files = value;
                        files.FileDescriptionUpdateHandler += Files_FileDescriptionUpdateHandler;
                    }
                }

                videoFrameRate = 0.0;
            }
        }
        
		public DateTime LowTimeBound
		{
			// Both bounds are DateTime.MinValue when there is no list.
			get { return files == null ? DateTime.MinValue : files.LowTimeBound; }
		}

		public DateTime HighTimeBound
		{
			get { return files == null ? DateTime.MinValue : files.HighTimeBound; }
		}

        public ushort Port { get; private set; }

        /// <summary>
        /// LoadFileList(ip, channel, ...) sets this to the requested scope. LoadFileList(files,
        /// frameStreams) creates or widens it using only each stream's FirstFrameTime.
        /// CalculateVideoFrameRate() with no arguments uses it.
        /// </summary>
        public TimeSpanBound TimeBounds { get; private set; }

        /// <summary>
        /// Computed over the list's full time range on first read. A result of 0.0, for example
        /// with no readable files, is recalculated on every read.
        /// </summary>
        public double VideoFrameRate
        {
            get
            {
                if (videoFrameRate == 0.0)
                {
                    videoFrameRate = CalculateVideoFrameRate(new TimeSpanBound(LowTimeBound, HighTimeBound));
                }

                return videoFrameRate;
            }
        }

        public long TotalDuration
        {
            get
            {
                if (totalDuration == 0)
                {
                    totalDuration = CalculateTotalDuration(new TimeSpanBound(LowTimeBound, HighTimeBound));
                }

                return totalDuration;
            }
        }

        public long TotalBytes
        {
            get
            {
                if (totalBytes == 0)
                {
                    totalBytes = CalculateTotalBytes(new TimeSpanBound(LowTimeBound, HighTimeBound));
                }

                return totalBytes;
            }
        }

        /// <summary>
        /// Not cached. It estimates the bytes from the current stream time up to the list's high
        /// bound, or over the whole range when there is no current stream.
        /// </summary>
        public long RemainingBytes
        {
            get
            {
                var timeScope = new TimeSpanBound(LowTimeBound, HighTimeBound);

                if (curFrameStream != null)
                {
                    timeScope.lowBound = curFrameStream.StreamTime;
                }

                return CalculateTotalBytes(timeScope);
            }
        }

        public long VideoFramesTotalCount
        {
            get
            {
                if (totalVideoFrames == 0)
                {
                    totalVideoFrames = CalculateTotalVideoFrames(new TimeSpanBound(LowTimeBound, HighTimeBound));
                }

                return totalVideoFrames;
            }
        }

        /// <summary>
        /// Milliseconds from the list's low bound to the current stream time. Example: low bound
        /// 10:00:00.000 and stream time 10:00:02.500 give 2500. It is 0 when disposed or when there
        /// is no current stream time.
        /// </summary>
        public long Position
        {
            get
            {
                if (IsDisposed)
                {
                    return 0;
                }

                var streamTime = DateTime.MinValue;

                lock (sourceLocked)
                {
                    if (curFrameStream != null)
                    {
                        streamTime = curFrameStream.StreamTime;
                    }
                }

                if (streamTime == DateTime.MinValue)
                {
                    return 0;
                }

                return (long)(streamTime - LowTimeBound).TotalMilliseconds;
            }
        }

        /// <summary>
        /// DateTime.MinValue when disposed or when no stream is current.
        /// </summary>
        public DateTime PresentTime
        {
            get
            {
                if (IsDisposed)
                {
                    return DateTime.MinValue;
                }

                var streamTime = DateTime.MinValue;

                lock (sourceLocked)
                {
                    if (curFrameStream != null)
                    {
                        streamTime = curFrameStream.StreamTime;
                    }
                }

                return streamTime;
            }
        }

        public string StreamName { get; set; }

        /// <summary>
        /// True once a preload pool exists, either from the constructor or from LoadFileList
        /// meeting an IPreloaded stream.
        /// </summary>
        public bool IsPreloadSupported
        {
            get { return preloadedFrameStreamPool != null; }
        }

        /// <summary>
        /// Raised by CalculateVideoFrameRate with percent values: 20 after each of the up to five
        /// sampled files, and a final 100.
        /// </summary>
        public event FramerateProgressHandler FramerateProgress;

        public double CalculateVideoFrameRate()
        {
            return CalculateVideoFrameRate(TimeBounds);
        }

        /// <summary>
        /// Samples at most five files that overlap the bound and are not corrupted; a file counts
        /// even when no stream was obtained for it. Each stream supplies its own rate, or else
        /// frames divided by its frame time span, with the span taken as at least one second. The
        /// samples are averaged. Example: 12 frames spanning 0.5 s give 12, because the span
        /// becomes 1 s. The result is 0.0 when nothing was sampled. sourceLocked is held
        /// throughout, including during progress callbacks.
        /// </summary>
        public double CalculateVideoFrameRate(TimeSpanBound bound)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);
            }

            double avr = 0.0;

            lock (sourceLocked)
            {
                if (files != null)
                {
                    var list = new List<double>();
                    var maxAnalyzedFilesCount = 5;
                    var realCounter = 0;

                    foreach (var file in files.RecordFiles)
                    {
                        if (realCounter >= maxAnalyzedFilesCount)
                        {
                            break;
                        }

                        if (file.CloseTimetag < bound.lowBound || 
                            file.Timetag > bound.highBound)
                        {
                            continue;
                        }

                        var fileName = file.Name;

                        if (IsFileCorrupted(fileName))
                        {
                            continue;
                        }

                        IFrameStream fs = null;

                        try
                        {
                            fs = GetFrameStream(fileName);
                        }
                        catch (ThreadAbortException)
                        {
                            // A thread abort during stream creation ends the calculation with 0.
                            return 0;
                        }
                        catch (Exception e)
                        {
                            RegisterCorruptedFile(fileName);
                            ExceptionManager.Publish(new FramerateDeterminationException(fileName, e));
                        }

                        if (fs != null)
                        {
                            if (0 < fs.VideoFrameRate)
                            {
                                list.Add(fs.VideoFrameRate);
                            }
                            else if (0 < fs.VideoFramesTotalCount)
                            {
                                list.Add((double)fs.VideoFramesTotalCount / Math.Max((fs.LastFrameTime - fs.FirstFrameTime).TotalSeconds, 1));
                            }
                        }

                        realCounter++;

                        if (FramerateProgress != null)
                        {
                            try
                            {
                                FramerateProgress((int) (((double)realCounter / (double)maxAnalyzedFilesCount) * 100));
                            }
                            catch (ThreadAbortException)
                            { 
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(ex);
                            }
                        }
                    }

                    // The final 100 is reported even when fewer than five files were sampled.
                    if (FramerateProgress != null)
                    {
                        try
                        {
                            FramerateProgress(100);
                        }
                        catch (ThreadAbortException)
                        {
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }
                    }

                    if (0 < list.Count)
                    {
                        double sum = 0;
                        foreach (var i in list)
                        {
                            sum += i;
                        }

                        avr = sum / list.Count;
                    }
                }
            }

            return avr;
        }
        
        /// <summary>
        /// Adds up stream durations in milliseconds for overlapping files. When the first frame
        /// precedes the low bound, the leading part is removed; otherwise, a trailing overrun past
        /// the high bound is removed. Example: a stream starting 10 s before the low bound with a
        /// 60000 ms duration contributes 50000. InternalDisposeLockObject is taken per file, so
        /// Dispose waits for the current file; disposal found mid-walk returns 0.
        /// </summary>
        public long CalculateTotalDuration(TimeSpanBound bound)
        {
            long duration = 0;

            foreach (var file in files.RecordFiles)
            {
                if (file.CloseTimetag < bound.lowBound || 
                    file.Timetag > bound.highBound)
                {
                    continue;
                }

                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                    {
                        return 0;
                    }

                    var fs = GetFrameStream(file.Name);

                    if (fs != null)
                    {
                        var fsd = fs.Duration;
                        if (fsd == 0)
                        {
                            continue;
                        }

                        if (fs.FirstFrameTime < bound.lowBound)
                        {
                            fsd -= (long) (bound.lowBound - fs.FirstFrameTime).TotalMilliseconds;
                        }
                        else if (fs.FirstFrameTime.AddMilliseconds(fsd) > bound.highBound)
                        {
                            fsd -= (long) (fs.FirstFrameTime.AddMilliseconds(fsd) - bound.highBound).TotalMilliseconds;
                        }

                        if (0 < fsd)
                        {
                            duration += fsd;
                        }
                    }
                }
            }

            return duration;
        }

        /// <summary>
        /// Estimates bytes in the bound by removing, on each side, a share of the file's bytes
        /// equal to the share of duration lying outside the bound. Example: 6,000,000 bytes over
        /// 60000 ms with 15000 ms before the low bound removes 15000 × 6,000,000 / 60000 =
        /// 1,500,000, leaving 4,500,000. Files with zero bytes or zero duration are skipped.
        /// </summary>
        public long CalculateTotalBytes(TimeSpanBound bound)
        {
            long totalBytesInt = 0;

            foreach (var file in files.RecordFiles)
            {
                if (file.CloseTimetag < bound.lowBound || 
                    file.Timetag > bound.highBound)
                {
                    continue;
                }

                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                    {
                        return 0;
                    }

                    var fs = GetFrameStream(file.Name);

                    if (fs != null)
                    {
                        var fileBytes = fs.TotalBytes;

                        if (fileBytes == 0 || fs.Duration == 0)
                        {
                            continue;
                        }

                        if (fs.FirstFrameTime < bound.lowBound)
                        {
                            fileBytes -= (long) (bound.lowBound - fs.FirstFrameTime).TotalMilliseconds*fs.TotalBytes/fs.Duration;
                        }

                        if (fs.FirstFrameTime.AddMilliseconds(fs.Duration) > bound.highBound)
                        {
                            fileBytes -= (long) (fs.FirstFrameTime.AddMilliseconds(fs.Duration) - bound.highBound).TotalMilliseconds*fs.TotalBytes/fs.Duration;
                        }

                        if (0 < fileBytes)
                        {
                            totalBytesInt += fileBytes;
                        }
                    }
                }
            }

            return totalBytesInt;
        }

        /// <summary>
        /// Estimates video frames in the bound with the same proportional cut as the byte estimate,
        /// removing either the part before the low bound or, failing that, the part after the high
        /// bound. Example: 1500 frames over 60000 ms with 20000 ms before the bound gives 1500 -
        /// 500 = 1000.
        /// </summary>
        private long CalculateTotalVideoFrames(TimeSpanBound bound)
        {
            long videoFrames = 0;

            foreach (var file in files.RecordFiles)
            {
                if (file.CloseTimetag < bound.lowBound || 
                    file.Timetag > bound.highBound)
                {
                    continue;
                }

                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                    {
                        return 0;
                    }

                    var fs = GetFrameStream(file.Name);

                    if (fs != null)
                    {
                        long fileVideoFrames = fs.VideoFramesTotalCount;
                        if (fileVideoFrames == 0 || fs.Duration == 0)
                        {
                            continue;
                        }

                        if (fs.FirstFrameTime < bound.lowBound)
                        {
                            fileVideoFrames -= (long) (bound.lowBound - fs.FirstFrameTime).TotalMilliseconds*fileVideoFrames/fs.Duration;
                        }
                        else if (fs.FirstFrameTime.AddMilliseconds(fs.Duration) > bound.highBound)
                        {
                            fileVideoFrames -= (long) (fs.FirstFrameTime.AddMilliseconds(fs.Duration) - bound.highBound).TotalMilliseconds*fileVideoFrames/fs.Duration;
                        }

                        if (0 < fileVideoFrames)
                        {
                            videoFrames += fileVideoFrames;
                        }
                    }
                }
            }

            return videoFrames;
        }
        
        /// <summary>
        /// FrameType.Unknown means no type filtering; both shorter overloads cover the list's full
        /// time range.
        /// </summary>
        public FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            return GetFrameStatistic(FrameType.Unknown);
        }

        public FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic(FrameType frameType)
        {
            return GetFrameStatistic(new TimeSpanBound(LowTimeBound, HighTimeBound), frameType);
        }

        /// <summary>
        /// The result is cached for one bound and frame type, and a different pair discards it.
        /// Each overlapping, non-corrupted file contributes its stream's statistic, filtered by
        /// type, with Video meaning I, P and B frames. The items are sorted, and trimmed at the low
        /// bound on the first contributing file and at the high bound on the last. Stream positions
        /// are then shifted so that consecutive files form one running byte offset. The result is
        /// null when disposed or when no file in range was reached; a file reached without data
        /// leaves an empty collection.
        /// </summary>
        public FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic(TimeSpanBound bound, FrameType frameType)
        {
            if (frameStatistic != null)
            {
                if (frameStatisticBound != bound || frameStatisticFrameType != frameType)
                {
                    frameStatistic.Clear();
                    frameStatistic = null;
                }
            }

            if (frameStatistic == null)
            {
                frameStatisticBound = bound;
                frameStatisticFrameType = frameType;
                long totalBytesInt = 0;
                var isFirstAnalyze = true;
                bool isLastFileAnalyze = false;
                var counter = 0;
                DateTime operationStarted;

                foreach (var file in files.RecordFiles)
                {
                    ++counter;
                    
                    if (file.CloseTimetag < bound.lowBound)
                    {
                        continue;
                    }

                    if (file.Timetag > bound.highBound)
                    {
                        break;
                    }
                    
                    var fileName = file.Name;

                    if (IsFileCorrupted(fileName))
                    {
                        continue;
                    }

                    if (frameStatistic == null)
                    {
                        frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();
                    }

                    operationStarted = DateTime.Now;

                    lock (InternalDisposeLockObject)
                    {
                        OperationStatistic.LockWaitDuration = OperationStatistic.LockWaitDuration.Add(DateTime.Now - operationStarted);

                        if (IsDisposed)
                        {
                            return null;
                        }

                        // A file counts as last when it is the final entry of the whole list, or
                        // when no later file starts at or before the upper bound.
                        isLastFileAnalyze = counter == files.Count || !files.RecordFiles.Skip(counter).Any(f => f.Timetag <= bound.highBound);
                        IFrameStream fs = null;

                        try
                        {
                            fs = GetFrameStream(fileName);
                        }
                        catch (ThreadAbortException)
                        {
                            return null;
                        }
                        catch (Exception e)
                        {
                            RegisterCorruptedFile(fileName);
                            ExceptionManager.Publish(new FrameStatisticObtainingException(fileName, e));
                        }

                        var frameStat = (fs != null) ? fs.GetFrameStatistic()?.Clone() : null;

                        if (frameStat != null)
                        {
                            OperationStatistic.FrameStreamCreateFrameStatisticDuration = OperationStatistic.FrameStreamCreateFrameStatisticDuration.Add(fs.OperationStatistic.CreateFrameStatisticDuration);
                            OperationStatistic.FrameStreamProcessingFrameStatisticDuration = OperationStatistic.FrameStreamProcessingFrameStatisticDuration.Add(fs.OperationStatistic.ProcessingFrameStatisticDuration);
                            var unionStarted = DateTime.Now;

                            if (frameType != FrameType.Unknown)
                            {
                                if (frameType == FrameType.Video)
                                {
                                    frameStat.Remove(item => item.type != FrameType.VideoI &&
                                                             item.type != FrameType.VideoP &&
                                                             item.type != FrameType.VideoB);
                                }
                                else
                                {
                                    frameStat.Remove(item => item.type != frameType);
                                }
                            }

                            if (frameStat.Count == 0)
                            {
                                continue;
                            }

                            frameStat.Sort(d => d, new Peldatro.CameraStream.FrameStatisticItemComparer());

                            // A single-file list is trimmed at both ends. Otherwise only the first
                            // file with data is trimmed at the low bound, and isFirstAnalyze is
                            // cleared only once such a file is met.
                            if (files.Count == 1)
                            {
                                frameStat.RemoveFirstWhile(item => (item.frameTime) < bound.lowBound);
                                frameStat.RemoveLastWhile(item => bound.highBound < item.frameTime);
                            }
                            else if (isFirstAnalyze)
                            {
                                frameStat.RemoveFirstWhile(item => (item.frameTime) < bound.lowBound);
                                isFirstAnalyze = false;
                            }
                            else if (isLastFileAnalyze)
                            {
                                frameStat.RemoveLastWhile(item => bound.highBound < item.frameTime);
                            }

                            if (frameStat.Count == 0)
                            {
                                continue;
                            }

                            // key starts at the first item's stream position and drops to the
                            // position of each audio item lying before it, stopping at the first
                            // audio item that does not. The file's data is then taken to start at
                            // key.
                            var key = frameStat[0].streamPosition;
                            if (fs.AudioFormat != StreamFormat.NONE)
                            {
                                foreach (FrameStatisticItem item in frameStat)
                                {
                                    if (item.type == FrameType.Audio)
                                    {
                                        if (key <= item.streamPosition)
                                        {
                                            break;
                                        }

                                        key = item.streamPosition;
                                    }
                                }
                            }

                            var fileBytes = fs.TotalBytes;
                            if (0 < fileBytes && 0 < fs.Duration)
                            {
                                // For a file that starts before the low bound, totalBytesInt
                                // becomes -key, so its items are shifted to start near 0, and only
                                // the bytes after key are counted. Example: key 1000 and
                                // TotalBytes 5000 shift items by -1000, and the running total then
                                // becomes 4000. A later file with key 200 is shifted by 4000 - 200
                                // = 3800, so its first item lands at 4000.
                                if (fs.FirstFrameTime < bound.lowBound)
                                {
                                    totalBytesInt = -key;
                                    fileBytes = fs.TotalBytes - key;
                                    key = 0;
                                }
                                else if (fs.FirstFrameTime.AddMilliseconds(fs.Duration) > bound.highBound)
                                {
                                    // A file that ends past the high bound has its byte count
                                    // reduced by the duration share beyond the bound. This only
                                    // changes where the next file's positions start.
                                    fileBytes -= (long) (fs.FirstFrameTime.AddMilliseconds(fs.Duration) - bound.highBound).TotalMilliseconds*fileBytes/fs.Duration;
                                }
                            }

                            // While the running total is still 0, as for a first file that needs
                            // no trimming, positions are kept as they are.
                            if (totalBytesInt != 0)
                            {
                                foreach (FrameStatisticItem item in frameStat)
                                {
                                    item.streamPosition += (int) (totalBytesInt - key);
                                }
                            }

                            frameStatistic.AddRange(frameStat.FrameDescriptors());
                            
                            if (totalBytesInt < 0)
                            {
                                totalBytesInt = 0;
                            }

                            totalBytesInt += fileBytes;

                            frameStat.Clear();

                            OperationStatistic.UnionFrameStatisticDuration = OperationStatistic.UnionFrameStatisticDuration.Add(DateTime.Now - unionStarted);
                        }
                    }
                }
            }

            return frameStatistic;
        }

        public int GetGopGroupSize()
        {
            return GetGopGroupSize(new TimeSpanBound(LowTimeBound, HighTimeBound));
        }

        /// <summary>
        /// Returns the largest GopGroupSize among overlapping, non-corrupted files. Disposal found
        /// mid-walk returns the maximum so far, and a thread abort returns 0.
        /// </summary>
        public int GetGopGroupSize(TimeSpanBound bound)
        {
            int gopGroupSize = 0;

            foreach (var file in files.RecordFiles)
            {
                if (file.CloseTimetag < bound.lowBound || 
                    file.Timetag > bound.highBound)
                {
                    continue;
                }

                var fileName = file.Name;

                if (IsFileCorrupted(fileName))
                {
                    continue;
                }

                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                    {
                        return gopGroupSize;
                    }

                    IFrameStream fs = null;

                    try
                    {
                        fs = GetFrameStream(fileName);
                    }
                    catch (ThreadAbortException)
                    {
                        return 0;
                    }
                    catch (Exception e)
                    {
                        RegisterCorruptedFile(fileName);
                        ExceptionManager.Publish(new GopGroupCalculationException(fileName, e));
                    }
                   
                    if (fs != null)
                    {
                        gopGroupSize = Math.Max(gopGroupSize, fs.GopGroupSize);
                    }
                }
            }

            return gopGroupSize;
        }

        /// <summary>
        /// Refills the current list from the table and invalidates the cached aggregates. Cached
        /// streams and the current stream are kept.
        /// </summary>
        public void LoadFileList(DataTable archive)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);
            }
            
            lock (sourceLocked)
            {
                files.Fill(archive);
                totalDuration = 0;
                totalBytes = 0;
                totalVideoFrames = 0;
            }
			
            videoFrameRate = 0.0;
        }
        
        public void LoadFileList(IEnumerable<RecordFileInfo> loadedFiles)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);
            }

            lock (sourceLocked)
            {
                files.Fill(loadedFiles);
                totalDuration = 0;
                totalBytes = 0;
                totalVideoFrames = 0;
            }
			
            videoFrameRate = 0.0;
        }

        /// <summary>
        /// The bound runs from month to one second before the same instant one month later.
        /// </summary>
        public void LoadFileList(string ip, int channel, DateTime month, ushort port = 0)
        {
            LoadFileList(ip, channel, new TimeSpanBound(month, month.AddMonths(1).AddSeconds(-1)), port);
        }

        /// <summary>
        /// Reloads only when ip, channel, scope or port differ from the last load, or when no scope
        /// was recorded; a repeated identical request returns at once. A reload disposes the
        /// non-external cached streams, drops the current stream, empties the list and records the
        /// new key. The archive is then fetched from RecordStorage and loaded.
        /// </summary>
        public void LoadFileList(string ip, int channel, TimeSpanBound timeScope, ushort port = 0)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);
            }

            if (RecordStorage != null)
            {
                DataTable archive;

                if (IP != ip || 
                    Channel != channel || 
                    TimeBounds == null || 
                    TimeBounds != timeScope || 
                    Port != port)
                {
                    lock (sourceLocked)
                    {
                        ClearCreatedStreams();
                        files.Clear();
                    }

                    IP = ip;
                    Channel = channel;
                    TimeBounds = timeScope;
                    Port = port;
                }
                else
                {
                    return;
                }

                archive = RecordStorage.GetVideoArchive("", "", "", ip, channel, timeScope, port);

                if (archive != null)
                {
                    var controlledColumnName = "ESTIMATED_DURATION";

                    // Only archives with fewer than 51 rows and an ESTIMATED_DURATION column are
                    // corrected. Each flagged row is fixed in parallel by opening its file,
                    // without an index table, and setting CLOSE_TIMETAG to the registration time
                    // plus the measured duration. Example: 12:00:00 with a 90000 ms duration gives
                    // 12:01:30. Failures are swallowed, so the row keeps its estimate.
                    if (archive.Rows.Count < 51 && 
                        archive.Columns.Contains(controlledColumnName))
                    {
                        var started = DateTime.UtcNow;
                        var updatedFilesTotal = 0L;

                        Parallel.ForEach(
                            archive.AsEnumerable(),
                            row =>
                            {
                                if (row[controlledColumnName] != DBNull.Value && Convert.ToBoolean(row[controlledColumnName]))
                                {
                                    try
                                    {
                                        // The counter is increased before the file is opened, so
                                        // the logged total counts attempted rows, successful or
                                        // not.
                                        Interlocked.Increment(ref updatedFilesTotal);
                                        var fileInfo = new RecordFileInfo(row);
                                        var finfo = new FileInfo(fileInfo.Name);
                                        var rtime = fileInfo.Timetag;

                                        // The temporary stream is disposed by using and never
                                        // enters CreatedStreams. Writes to the DataTable are
                                        // serialized with a lock on the table, because parallel
                                        // row writes are not safe.
                                        using (var fs = CreateFrameStream(finfo, rtime, true, true))
                                        {
                                            if (fs.Duration > 0)
                                            {
                                                lock (archive)
                                                {
                                                    row["CLOSE_TIMETAG"] = rtime.AddMilliseconds(fs.Duration);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            });

                        if (updatedFilesTotal > 0)
                        {
                            log.WarnFormat(Messages.Log_UpdateCloseTimetag, !string.IsNullOrWhiteSpace(StreamName) ? StreamName : IP, timeScope.lowBound.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), timeScope.highBound.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), updatedFilesTotal, (DateTime.UtcNow - started).ToString("c"));
                        }
                    }

                    lock (sourceLocked)
                    {
                        files.Fill(archive);
                        totalDuration = 0;
                        totalBytes = 0;
                        totalVideoFrames = 0;
                    }

                    videoFrameRate = 0.0;
                }
            }
        }

        /// <summary>
        /// Both arguments must be non-null. Each row is converted lazily into a RecordFileInfo
        /// while the list consumes the sequence.
        /// </summary>
        public void LoadFileList(DataTable archive, IEnumerable<IFrameStream> frameStreams, int maxParallelLoadCount = -1)
        {
            if (archive == null)
            {
                throw new ArgumentNullException("archive");
            }

            if (frameStreams == null)
            {
                throw new ArgumentNullException("frameStreams");
            }

            LoadFileList(archive.Rows.Cast<DataRow>().Select(row => new RecordFileInfo(row)), frameStreams, maxParallelLoadCount);
        }

        /// <summary>
        /// Appends the entries to the current list, rather than replacing it, and registers each
        /// stream by full name in CreatedStreams and externalStreams, skipping names already
        /// present. TimeBounds starts at the first stream's FirstFrameTime and is widened by later
        /// streams. IPreloaded streams are handed to the pool, which is created with the first one,
        /// taking its parallel-load flag and the list's sort order. Debug lines are collected under
        /// the lock and written after it is released.
        /// </summary>
        public void LoadFileList(IEnumerable<RecordFileInfo> loadedFiles, IEnumerable<IFrameStream> frameStreams, int maxParallelLoadCount = -1)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);
            }
            
            if (loadedFiles == null)
            {
                throw new ArgumentNullException("loadedFiles");
            }

            if (frameStreams == null)
            {
                throw new ArgumentNullException("frameStreams");
            }
            
            var traceRecords = new List<string>();

            lock (sourceLocked)
            {
                files.Add(loadedFiles);

                foreach (var frameStream in frameStreams)
                {
                    if (!CreatedStreams.ContainsKey(frameStream.FileFullName))
                    {
                        CreatedStreams.Add(frameStream.FileFullName, frameStream);
                    }

                    if (!externalStreams.ContainsKey(frameStream.FileFullName))
                    {
                        externalStreams.Add(frameStream.FileFullName, frameStream);

                        if (log.IsDebugEnabled)
                        {
                            traceRecords.Add($"В поток фреймов {(!string.IsNullOrWhiteSpace(StreamName) ? StreamName : IP)} добавлен внешний источник {frameStream.FileName}, всего внешних источников в потоке: {externalStreams.Count}.");
                        }
                    }

                    if (TimeBounds == null)
                    {
                        TimeBounds = new TimeSpanBound(
                            frameStream.FirstFrameTime,
                            frameStream.FirstFrameTime);
                    }
                    else
                    {
                        if (frameStream.FirstFrameTime < TimeBounds.lowBound)
                        {
                            TimeBounds.lowBound = frameStream.FirstFrameTime;
                        }
                        else if (TimeBounds.highBound < frameStream.FirstFrameTime)
                        {
                            TimeBounds.highBound = frameStream.FirstFrameTime;
                        }
                    }

                    if (frameStream is IPreloaded)
                    {
                        if (preloadedFrameStreamPool == null)
                        {
                            preloadedFrameStreamPool = new FrameStreamPreloadedPool(maxParallelLoadCount);
                            preloadedFrameStreamPool.IsParallelLoadSupperted = ((IPreloaded)frameStream).IsParallelLoadSupported;
                            preloadedFrameStreamPool.IsSortFilesDescending = files.IsSortFilesDescending;
                            preloadedFrameStreamPool.BindCorruptedFilesList(corruptedFiles);
                        }

                        preloadedFrameStreamPool.AddSource(frameStream);
                    }
                }
            }

            // Only the frame rate cache is reset; the duration, byte and frame totals keep their
            // values.
            videoFrameRate = 0.0;

            if (log.IsDebugEnabled && 0 < traceRecords.Count)
            {
                foreach (var line in traceRecords)
                {
                    log.Debug(line);
                }
            }
        }

        /// <summary>
        /// Wraps one stream as a permanent list entry lasting from the registration time to that
        /// time plus the stream's duration in milliseconds. Example: 10:00:00 with 30000 ms gives
        /// 10:00:30. It is then registered as an external stream.
        /// </summary>
        public void AddFrameStream(IFrameStream frameStream, DateTime fileRegistrationTime)
        {
            if (frameStream == null)
            {
                throw new ArgumentNullException(nameof(frameStream));
            }

            var files = new List<RecordFileInfo>()
            {
                new RecordFileInfo(frameStream.FileFullName, fileRegistrationTime, fileRegistrationTime.AddMilliseconds(frameStream.Duration), RecordType.Permanent)
            };

            LoadFileList(files, new List<IFrameStream>() { frameStream }, -1);
        }

        /// <summary>
        /// Removes the stream's file from the list, the cache and the external set, and drops it as
        /// the current stream if needed. The stream itself is not disposed here.
        /// </summary>
        public void RemoveFrameStream(IFrameStream frameStream)
        {
            var traceMessage = false;

            lock (sourceLocked)
            {
                Files.RemoveFile(frameStream.FileFullName);

                if (CreatedStreams.ContainsKey(frameStream.FileFullName))
                {
                    CreatedStreams.Remove(frameStream.FileFullName);
                }

                if (externalStreams.ContainsKey(frameStream.FileFullName))
                {
                    externalStreams.Remove(frameStream.FileFullName);
                    traceMessage = true;
                }

                if (curFrameStream != null && curFrameStream.FileFullName == frameStream.FileFullName)
                {
                    curFrameStream = null;
                }
            }

            if (traceMessage && log.IsDebugEnabled)
            {
                log.DebugFormat(
                    "Из потока фреймов {0} исключён внешний источник {1}, осталось внешних источников в потоке: {2}.",
                    !string.IsNullOrWhiteSpace(StreamName) ? StreamName : IP,
                    frameStream.FileName,
                    externalStreams.Count);
            }
        }

        /// <summary>
        /// When true, GetNextFrame throws PreloadedStreamUnloadedException instead of moving to the
        /// next file when an IPreloaded stream ends before it is fully loaded.
        /// </summary>
        public bool CheckPreloadedStreamUnloaded { get; set; }

        /// <summary>
        /// Does nothing without a pool. Otherwise it resolves the file for the time with KeyFrame
        /// seeking and asks the pool to load it at high priority.
        /// </summary>
        public void VerifyPreloading(DateTime desiredTime)
        {
            if (!IsPreloadSupported)
            {
                return;
            }

            lock (sourceLocked)
            {
                if (files != null)
                {
                    DateTime registrationTime;
                    var fileName = files.GetFullFileNameOnTime(desiredTime, PositionSeekType.KeyFrame, out registrationTime);

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        preloadedFrameStreamPool.Load(fileName, FrameStreamPreloadedPool.PreloadPriority.High);
                    }
                }
            }
        }

        /// <summary>
        /// The name is passed to the pool as given, without resolving it through the list.
        /// </summary>
        public void VerifyPreloading(string fileName)
        {
            if (!IsPreloadSupported)
            {
                return;
            }

            lock (sourceLocked)
            {
                if (files != null && !string.IsNullOrEmpty(fileName))
                {
                    preloadedFrameStreamPool.Load(fileName, FrameStreamPreloadedPool.PreloadPriority.High);
                }
            }
        }
		
		/// <summary>
		/// Returns a reusable RawFrame to read into. A stream whose frame type is not static gets a
		/// fresh blank, but an existing template of the same runtime class is returned instead, and
		/// the fresh one is disposed. A stream with a static frame type gets one blank per stream
		/// class, cached in frameBlanks. In every case the returned object is shared by later
		/// reads.
		/// </summary>
		private RawFrame GetFrameBlankForFrameStream(IFrameStream frameStream)
		{
			if (!frameStream.IsFrameTypeStatic)
            {
                var newFrame = frameStream.GetFrameBlank();

                // search for an equal frame among templates
			    foreach (var existingAudioFrame in frameTemplates)
			    {
			        if (existingAudioFrame.GetType() == newFrame.GetType())
			        {
			            newFrame.Dispose();
			            return existingAudioFrame;
			        }
			    }

			    lock (frameTemplates)
			    {
			        frameTemplates.Add(newFrame);
			    }

			    return newFrame;
            }

		    var type = frameStream.GetType();

		    if (!frameBlanks.ContainsKey(type))
		    {
                IncludeFrameBar(type, frameStream.GetFrameBlank());
		    }

		    return frameBlanks[type];
		}

        /// <summary>
        /// Opens every non-corrupted file in the list, with no time bound, and collects each
        /// stream's format parameters, adding a combination only when Contains does not already
        /// find it. Returns null when disposed or on a thread abort.
        /// </summary>
        public IEnumerable<AudioVideoParameters> GetAudioVideoFormats()
        {
            var ret = new List<AudioVideoParameters>();

            foreach (var file in files.RecordFiles)
            {
                var fileName = file.Name;

                if (IsFileCorrupted(fileName))
                {
                    continue;
                }

                if (IsDisposed)
                {
                    return null;
                }

                IFrameStream fs = null;

                try
                {
                    fs = GetFrameStream(fileName);
                }
                catch (ThreadAbortException)
                {
                    return null;
                }
                catch (Exception e)
                {
                    RegisterCorruptedFile(fileName);
                    ExceptionManager.Publish(new FrameStatisticObtainingException(fileName, e));
                }

                if (fs != null)
                {
                    var afv = new AudioVideoParameters(fs.VideoFormat,
                        fs.Resolution,
                        0,
                        fs.VideoFrameRate,
                        fs.AudioFormat,
                        fs.WaveFormat,
                        0,
                        0);

                    if (!ret.Contains(afv))
                    {
                        ret.Add(afv);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// When the list reports an updated entry, the matching cached stream's completeness is
        /// refreshed. A preloaded stream counts as complete when fully loaded; any other stream
        /// counts as complete once its entry has a close timetag other than DateTime.MinValue.
        /// </summary>
        private void Files_FileDescriptionUpdateHandler(object sender, RecordFileInfo recordFileInfo)
        {
            var fileName = recordFileInfo.Name;

            if (!string.IsNullOrWhiteSpace(fileName) && CreatedStreams.ContainsKey(fileName))
            {
                CreatedStreams[fileName].IsFileComplete =
                    CreatedStreams[fileName] is IPreloaded ? 
                        ((IPreloaded) CreatedStreams[fileName]).IsLoaded : 
                        recordFileInfo.CloseTimetag != DateTime.MinValue;
            }
        }

        /// <summary>
        /// Disposes the pool, ignoring errors, and sets it to null, which ends preload support. It
        /// then disposes each external stream under its own lock. The entries stay in
        /// externalStreams and CreatedStreams.
        /// </summary>
        public void DisposeExternalStreams()
        {
            try
            {
                preloadedFrameStreamPool?.Dispose();
            }
            catch
            {
            }
            finally
            {
                preloadedFrameStreamPool = null;
            }

            foreach (var fileName in externalStreams.Keys)
            {
                lock (externalStreams[fileName])
                {
                    externalStreams[fileName].Dispose();
                }
            }
        }

        /// <summary>
        /// Produces an instance without a pool, with a cloned list, clones of each cached stream
        /// (each must be a FrameStream for the cast) and the cached aggregates. IP, Channel, Port,
        /// TimeBounds, RecordStorage, StreamName, the corrupted list, the external set and the
        /// current stream are not copied, so external streams become ordinary cached streams in the
        /// copy.
        /// </summary>
        public object Clone()
        {
            SourceStream sourceStream = new SourceStream();

            sourceStream.Files = (RecordFileList)files.Clone();
            foreach (var fileName in CreatedStreams.Keys)
            {
                sourceStream.CreatedStreams.Add(fileName, (FrameStream)CreatedStreams[fileName].Clone());
            }

            sourceStream.videoFrameRate = videoFrameRate;

            sourceStream.totalDuration = totalDuration;
            sourceStream.totalBytes = totalBytes;
            sourceStream.totalVideoFrames = totalVideoFrames;

            return sourceStream;
        }

        /// <summary>
        /// Durations gathered by GetFrameStream and GetFrameStatistic accumulate across calls until
        /// ClearStatistic is called.
        /// </summary>
        public SourceStreamOperationStatistic OperationStatistic
        {
            get;
        }

        public void ClearStatistic()
        {
            OperationStatistic.Clear();
        }

		/// <summary>
		/// Disposes every cached stream that is not external, ignoring errors, then empties the
		/// cache, external entries included, and drops the current stream. External streams stay
		/// registered in externalStreams for DisposeExternalStreams.
		/// </summary>
		private void ClearCreatedStreams()
		{
			lock (sourceLocked)
			{
				foreach (FrameStream fs in CreatedStreams.Values)
				{
					try
					{
						if (!externalStreams.ContainsKey(fs.FileFullName))
						{
							fs.Dispose();
						}
					}
					catch
					{
					}
				}

				CreatedStreams.Clear();

				curFrameStream = null;
			}
		}

		/// <summary>
		/// Static, so one factory failure published by any instance silences the failures reported
		/// by all others.
		/// </summary>
		private static bool frameStreamFactoryErrorWasLogged = false;

        /// <summary>
        /// The base class runs first. The managed cleanup then runs under
        /// InternalDisposeLockObject, which the aggregate calculations take per file, so it waits
        /// for a file step in progress. Cached streams are released, the list is unsubscribed and
        /// emptied, external references are dropped without disposing them, and templates are
        /// disposed. frameBlanks is only cleared, because every blank in it is also a template. The
        /// closing assignments run whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                lock (InternalDisposeLockObject)
                {
                    lock (sourceLocked)
                    {
                        ClearCreatedStreams();
						
                        if (files != null)
                        {
                            files.FileDescriptionUpdateHandler -= Files_FileDescriptionUpdateHandler;
                            files.Clear();
                        }
                    }

                    if (externalStreams != null)
                    {
                        externalStreams.Clear();
                    }

                    lock (frameTemplates)
                    {
                        for (int i = 0; i < frameTemplates.Count; i++)
                        {
                            lock (frameTemplates[i])
                            {
                                frameTemplates[i].Dispose();
                            }
                        }
                        frameTemplates.Clear();
                    }

                    lock (frameBlanks)
                    {
                        frameBlanks.Clear();
                    }

                    frameStatistic?.Clear();
                }
            }

            RecordStorage = null;
            files = null;
            frameStatistic = null;
        }

		#endregion

        #region events

	    /// <summary>
	    /// Raised with the previous and next file names each time reading moves to a different
	    /// file, whether or not a frame was found there.
	    /// </summary>
	    public event ChangeFrameStreamEventHandler ChangeFrameStream;

        /// <summary>
        /// Receives progress from CalculateVideoFrameRate as a whole percentage no greater than
        /// 100.
        /// </summary>
        public delegate void FramerateProgressHandler(int percent);
		#endregion
    }
}
