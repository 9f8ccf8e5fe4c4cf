/*
 * Records audio and video frames from one source's frame buffer into a series of files in one
 * directory, using a dedicated background thread. StartRecord creates a TaskIOManager and the work
 * thread. WorkMethod then fetches frames, lets ChangeFileIfNeed close the current file at a key
 * video frame and open the next one, and writes each accepted frame. Every open, write and close
 * runs as its own TaskIO and is waited on with a time limit. TaskIOStatusChanged reports back,
 * updating fileStatus, currentFile and the last-written times. RegulateTaskIO handles failed or
 * hung tasks, and StopRecord ends a recording by moving to Stoping, letting the thread close the
 * file after the post-buffer, then tearing down the thread and manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;

using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using VideoSource;
using Peldatro.VideoCamRecord.FrameBuffer;
using Peldatro.VideoCamRecord.TaskIO;

namespace Peldatro.VideoCamRecord
{
   /// <summary>
   /// Holds at most one TaskIO at a time. Each IO helper first drops the previous completed task,
   /// and CreateAndStartTaskIO throws if an older task is still referenced.
   /// </summary>
   public class DirectoryRecorder: IRecorder, IDisposable
   {
      #region Nested types

      /// <summary>
      /// Определяет тип записи БИ.
      /// </summary>
      protected enum FileStatus
      {
         /// <summary>
         /// БИ закрыт.
         /// </summary>
         Closed = 0,
         /// <summary>
         /// БИ выполняет операцию закрытия.
         /// </summary>
         Closing,
         /// <summary>
         /// Во время закрытия БИ произошла ошибка.
         /// </summary>
         ClosingError,
         /// <summary>
         /// Запись начата.
         /// </summary>
         Opened,
         /// <summary>
         /// БИ выполняет операцию открытия.
         /// </summary>
         Opening,
         /// <summary>
         /// Во время открытия БИ произошла ошибка.
         /// </summary>
         OpeningError,
      }

      #endregion

      #region Protected constants

      /// <summary>
      /// Номинальный интервал между запросами кадра.
      /// </summary>
      protected const int intervalOfFrameRequest = 500;
      /// <summary>
      /// Интервал в секундах для публикации как одного исключения записи.
      /// </summary>
      protected const int intervalOfPublishException = 60;
      /// <summary>
      /// Интервал времени в мс для контроля превышения продолжительности операции записи.
      /// </summary>
      protected const int limitTimeOfIOOperation = 2000;
      /// <summary>
      /// Максимальное количество попыток закрыть файл записи перед публикации ошибки.
      /// </summary>
      protected const byte maxAttemptsCloseFile = 2;

      #endregion

      #region Protected fields

      private ILog log = LogManager.GetLogger(typeof(DirectoryRecorder));

      /// <summary>
      /// Identifier of the recorded stream, never null after the public constructor. It is passed
      /// into every published exception and log message and captured by each IO command.
      /// </summary>
      protected object sourceId;
      protected ISourceFrameBuffer frameBuffer;
      protected IAMRecorder fileRecorder;
      /// <summary>
      /// File produced by the last successful open. It is assigned only when an open task reports
      /// RanToCompletion and is not cleared after closing, so the write and close failure handlers
      /// can still name it.
      /// </summary>
      protected WrittenFile currentFile;
      /// <summary>
      /// State of the current file, written by the TaskIO status handlers and the Regulate methods
      /// and read by every IsCurrentFile check. Its default value is Closed (0).
      /// </summary>
      protected FileStatus fileStatus;
      /// <summary>
      /// Wall-clock time, from DateTimeProvider.Now, of the last successful write. It drives the
      /// ten-second rule in IsAllowedStopRecording.
      /// </summary>
      protected DateTime lastWriteFrameTime;
      /// <summary>
      /// Timestamp carried by the last successfully written video frame. It serves as the close
      /// time of a file and as the start of the post-buffer when stopping.
      /// </summary>
      protected DateTime lastWrittenVideoFrameTime;
      protected DateTime lastWrittenAudioInFrameTime;
      /// <summary>
      /// Timestamp of the last written second-audio frame. It is the base for measuring gaps that
      /// get padded with silence.
      /// </summary>
      protected DateTime lastWrittenAudioOutFrameTime;
      /// <summary>
      /// Copied from lastWrittenVideoFrameTime in StopRecord. The post-buffer length is measured
      /// from this point.
      /// </summary>
      protected DateTime startStoppingTime;
      protected RecorderState state;
      /// <summary>
      /// Guards state transitions shared by StartRecord, StopRecord, the work thread's stop branch
      /// and Dispose.
      /// </summary>
      protected object operationLock;
      /// <summary>
      /// StopRecord resets this event. The work thread sets it when it leaves or when recording is
      /// resumed, which releases the background stop task.
      /// </summary>
      protected ManualResetEventSlim operationResetEvent;
      /// <summary>
      /// Set by a SuddenStop request. It lets IsAllowedStopRecording end the recording without
      /// waiting for the post-buffer.
      /// </summary>
      protected bool isNeedForciblyStop;
      protected Thread workThread;
      /// <summary>
      /// The single IO operation currently in flight, or null between operations. DestroyTaskIO
      /// with true clears it only after a successful completion, so failed or running tasks stay
      /// visible to RegulateTaskIO.
      /// </summary>
      protected TaskIO.TaskIO taskIO;
      /// <summary>
      /// Runs the TaskIO operations. When an open or close hangs, this manager is moved to
      /// hungTaskIOManagers and replaced by a new one.
      /// </summary>
      protected TaskIOManager taskIOManager;
      /// <summary>
      /// Milliseconds after the first wait timeout during which the loop keeps waiting on a slow
      /// task instead of treating it as hung.
      /// </summary>
      protected int intervalHungTask = 6000;
      /// <summary>
      /// IO errors counted since the last summary log line. It is reset when the summary is
      /// written, at most once a minute.
      /// </summary>
      private int _IOErrorOccuredCount;
      private DateTime _IOErrorOccuredPublishTime = DateTime.MinValue;
      /// <summary>
      /// Managers whose open or close task hung. Each stays here until its task completes, then it
      /// is disposed on the thread pool. The list also serves as the lock for
      /// CountNotClosedRecording.
      /// </summary>
      protected List<TaskIOManager> hungTaskIOManagers;
      /// <summary>
      /// Попытки закрытия файла.
      /// </summary>
      protected byte attemptCloseFile;
      /// <summary>
      /// Last published IO exception and its time. PublishIOException uses them to suppress repeats
      /// of the same exception type within a minute.
      /// </summary>
      protected Exception lastIOException;
      protected DateTime lastIOExceptionTime;
      protected bool hasNotSpaceForArchive;
      /// <summary>
      /// Time of the first wait timeout in the current hang episode, or DateTimeProvider.MinValue
      /// when there is none.
      /// </summary>
      protected DateTime timeStartHungTask;
      /// <summary>
      /// Stream characteristics, null until AudioVideoStreamParametersReceived runs. Each open
      /// receives the value current at that moment so it can create the second audio stream.
      /// </summary>
      private AudioVideoStreamParameters? avStreamParameters;
      /// <summary>
      /// Index of the second audio stream inside the current file. The value -1 makes
      /// CheckFrameAssignment reject second-audio frames and makes the write command skip them.
      /// </summary>
      private int optionalAudioStreamItem = -1;

      #endregion

      #region Public constructors

      /// <summary>
      /// Конструктор по умолчанию.
      /// </summary>
      protected DirectoryRecorder()
      {
         state = RecorderState.Stopped;
         FrameSkiper = new NotSkip();
         operationLock = new object();
         operationResetEvent = new ManualResetEventSlim(false);
         hungTaskIOManagers = new List<TaskIOManager>();

         // Sets every frame timestamp to DateTimeProvider.MinValue, the value later compared
         // against to mean that nothing has been written yet.
         InitializeWorkingParams();
      }

      /// <summary>
      /// Инициализирует новый экземпляр класса <see cref="DirectoryRecorder"/>.
      /// </summary>
      /// <param name="recordSettings">Параметры записи архива отдельного потока</param>
      /// <param name="fileRecorder">Объект, управляющий записью в файлы</param>
      /// <param name="frameBuffer">Аудио-видео кадровый буфер</param>
      /// <param name="sourceId">Идентификатор потока</param>      
      public DirectoryRecorder(IRecordDirectorySettings recordSettings, IAMRecorder fileRecorder, ISourceFrameBuffer frameBuffer, object sourceId):
         this()
      {
         // Rejecting a null or empty directory path here lets later code use
         // RecordSettings.DirectoryPath without checks.
         if (recordSettings == null) throw new ArgumentNullException("recorderSettings");
         if (String.IsNullOrEmpty(recordSettings.DirectoryPath)) throw new ArgumentException("recorderSettings.DirectoryPath");
         if (fileRecorder == null) throw new ArgumentNullException("fileRecorder");
         if (frameBuffer == null) throw new ArgumentNullException("frameBuffer");
         if (sourceId == null) throw new ArgumentNullException("sourceId");

         this.sourceId = sourceId;
         this.fileRecorder = fileRecorder;
         this.frameBuffer = frameBuffer;
         this.RecordSettings = recordSettings;
      }

      #endregion

      #region Public properties

      /// <summary>
      /// Пользовательские параметры.
      /// </summary>
      public IRecordDirectorySettings RecordSettings { get; protected set; }
      /// <summary>
      /// The explicit interface member returns the same object as the public property, exposed
      /// through its narrower interface type.
      /// </summary>
      IRecordSettings IRecorder.RecordSettings { get { return RecordSettings; } }
      /// <summary>
      /// Последнее время записи кадра в файл.
      /// </summary>
      public DateTime LastWriteFrameTime { get { return lastWriteFrameTime; } }
      /// <summary>
      /// Последнее время записи видеокадра в файл.
      /// </summary>
      public DateTime LastWrittenFrameTime { get { return lastWrittenVideoFrameTime; } }
      /// <summary>
      /// Текущее состояние записи.
      /// </summary>
      public RecorderState State 
      { 
         get { return state; }
         private set
         {
            // The event fires only on an actual change, so assigning the current state again
            // notifies nobody.
            if (value != state)
            {
               state = value;
               OnRecorderStateChanged(new RecorderStateArgs(state));
            }
         }
      }
      /// <summary>
      /// Запись/потокового вывода видеопотока разрешена.
      /// </summary>
      public bool IsVideoEnabled 
      { 
         // Has no field of its own and forwards directly to fileRecorder. The same applies to
         // IsAudioInEnabled.
         get { return fileRecorder.IsVideoEnabled; } 
         set { fileRecorder.IsVideoEnabled = value; } 
      }
      /// <summary>
      /// Запись/потокового вывода первого аудиопотока разрешена.
      /// </summary>
      public bool IsAudioInEnabled
      { 
         get { return fileRecorder.IsAudioEnabled; }
         set { fileRecorder.IsAudioEnabled = value; } 
      }
      /// <summary>
      /// Запись/потокового вывода второго аудиопотока разрешена.
      /// </summary>
      public bool IsAudioOutEnabled { get; set; }
      /// <summary>
      /// Set when a task faulted or the loop caught an exception, and cleared when a frame is
      /// accepted. While it is set, the loop regulates the pending task before writing again.
      /// </summary>
      public bool IOErrorOccured { get; protected set; }
      /// <summary>
      /// Number of files that were given up on. It rises when a close is abandoned or when a hung
      /// open completes late, and falls when a hung close later completes successfully. It is
      /// always changed under the hungTaskIOManagers lock.
      /// </summary>
      public int CountNotClosedRecording { get; protected set; }
      /// <summary>
      /// Set when a wait times out; FrameSkiper is started at the same moment. Cleared when a frame
      /// is accepted.
      /// </summary>
      public bool SkipOccured { get; protected set; }
      /// <summary>
      /// Признак нехватки свободного места на диске для архива.
      /// </summary>
      public bool HasNotSpaceForArchive
      {
         get { return hasNotSpaceForArchive; }
         protected set
         {
            // Raises DiskNotSpace only when the value changes, carrying the new value. Subscribers
            // get one notification when space runs out and one when it returns.
            if (hasNotSpaceForArchive == value) return;
            hasNotSpaceForArchive = value;
            OnRecorderIOError(new RecorderIOErrorArgs(RecorderTypeIOError.DiskNotSpace, RecordSettings.DirectoryPath, hasNotSpaceForArchive));
         }
      }
      /// <summary>
      /// Объект, реализующий алгоритм пропуска кадров. 
      /// </summary>
      public IFrameSkiper FrameSkiper { get; set; }
      /// <summary>
      /// Статистика по усредненному интервалу времени добавления кадров в записывающий 
      /// аудио-видео кадровый буфер <see cref="Peldatro.VideoCamRecord.FrameBuffer.ISourceFrameBuffer"/>.
      /// </summary>
      public AverageTimeStatistic VideoFramesAddStatistic { get; set; }
      /// <summary>
      /// Статистика по усредненному интервалу времени получения кадров из 
      /// аудио-видео кадрового буфера <see cref="Peldatro.VideoCamRecord.FrameBuffer.ISourceFrameBuffer"/>.
      /// </summary>
      public AverageTimeStatistic VideoFramesGetStatistic { get; set; }
      /// <summary>
      /// Общее количество создаваемых в данный момент потоков.
      /// </summary>
      public static int WorkThreadCount { get { return workThreadCount; } }
      /// <summary>
      /// Количество зависших в данный момент операций IO записи.
      /// </summary>
      public static int HungTaskIOCount { get { return hungTaskIOCount; } }
      /// <summary>
      /// Количество фатальных ошибок старта записи.
      /// </summary>
      public static int StartRecordingFatalErrorCount { get { return startRecordingFatalErrorCount; } }
      /// <summary>
      /// Counters shared by all instances and always updated with Interlocked.
      /// </summary>
      private static int workThreadCount;
      private static int hungTaskIOCount;
      private static int startRecordingFatalErrorCount;

      #endregion

      #region Events

      protected event RecorderStateChangedHandler recorderStateChanged;
      /// <summary>
      /// Обработчик события <see cref="Peldatro.VideoCamRecord.RecorderStateChangedHandler"/>.
      /// </summary>
      public event RecorderStateChangedHandler RecorderStateChanged
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add
         {
            // Removing before adding keeps a handler from being attached twice. The Synchronized
            // attribute locks on this instance, so concurrent add and remove calls do not
            // interleave.
            recorderStateChanged -= value;
            recorderStateChanged += value;
         }
         [MethodImpl(MethodImplOptions.Synchronized)]
         remove { recorderStateChanged -= value; }
      }
      protected void OnRecorderStateChanged(RecorderStateArgs args)
      {
         // Taking a local copy means an unsubscribe between the null check and the invocation
         // cannot cause a null call.
         var tmpEvent = recorderStateChanged;
         if (tmpEvent == null) return;

         // Each subscriber runs asynchronously via delegate BeginInvoke, so a slow handler does
         // not hold up the calling thread. EndInvoke in the callback surfaces the handler's
         // exception, which is published rather than rethrown.
         Delegate[] arSubscribers = tmpEvent.GetInvocationList();
         arSubscribers.ForAll(subscriber =>
         {
            ((RecorderStateChangedHandler)subscriber).
               BeginInvoke(this, args,
                  ar => 
                  {
                     try
                     {
                        ((RecorderStateChangedHandler)subscriber).EndInvoke(ar);
                     }
                     catch (Exception e)
                     {
                        ExceptionManager.Publish(new EventProcessingException("DirectoryRecorder.OnStateChanged", this, e));
                     }
                  },
                  null);
         });
      }

      /// <summary>
      /// Обработчик события <see cref="Peldatro.VideoCamRecord.RecorderIOErrorHandler"/>.
      /// </summary>
      public event RecorderIOErrorHandler RecorderIOError;
      protected void OnRecorderIOError(RecorderIOErrorArgs args)
      {
         // Unlike state changes, IO error handlers run synchronously on the caller's thread.
         // ThreadAbortException is rethrown so a thread abort proceeds, and every other handler
         // exception is published.
         var tmpEvent = RecorderIOError;
         if (tmpEvent == null) return;
         try
         {
            tmpEvent(this, args);
         }
         catch (ThreadAbortException)
         {
            throw;
         }
         catch (Exception e)
         {
            ExceptionManager.Publish(new EventProcessingException("DirectoryRecorder.OnRecorderIOError", this, e));
         }
      }

      protected event FileReadyHandler fileReady;
      /// <summary>
      /// Обработчик события <see cref="Peldatro.VideoCamRecord.FileReadyHandler"/>.
      /// </summary>
      public event FileReadyHandler FileReady
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add
         {
            fileReady -= value;
            fileReady += value;
         }
         [MethodImpl(MethodImplOptions.Synchronized)]
         remove { fileReady -= value; }
      }
      protected void OnFileReady(FileReadyArgs args)
      {
         var tmpEvent = fileReady;
         // A null argument is also ignored, and subscribers are called asynchronously in the same
         // way as for state changes.
         if (tmpEvent == null || args == null) return;
            
         Delegate[] arSubscribers = tmpEvent.GetInvocationList();
         arSubscribers.ForAll(subscriber =>
         {
            ((FileReadyHandler)subscriber).BeginInvoke(this, args,
               ar =>
               {
                  try { ((FileReadyHandler)subscriber).EndInvoke(ar); }
                  catch (Exception e)
                  {
                     ExceptionManager.Publish(new EventProcessingException("DirectoryRecorder.OnFileReady", this, e));
                  }
               },
            null);
         });
      }

      #endregion

      #region Protected methods

      /// <summary>
      /// Инициализировать параметры записи.
      /// </summary>
      protected virtual void InitializeWorkingParams()
      {
         // Resets the stop flags and timestamps, and clears the read statistic if one is attached.
         // It runs in the constructor and again at the start of every work thread.
         InitializeStoppingParams();
         InitializeDateTimeParams();
         if (VideoFramesGetStatistic != null) VideoFramesGetStatistic.Clear();
      }

      /// <summary>
      /// Инициализировать параметры записи для режимов остановки записи.
      /// </summary>
      protected virtual void InitializeStoppingParams()
      {
         isNeedForciblyStop = false;
         // MinValue means no stop is in progress. StopRecord later replaces it with the last video
         // frame time.
         startStoppingTime = Singleton<DateTimeProvider>.Instance.MinValue;
         SkipOccured = false;
         IOErrorOccured = false;
         // MinValue here means no wait has timed out yet.
         timeStartHungTask = Singleton<DateTimeProvider>.Instance.MinValue;
      }

      /// <summary>
      /// Инициализировать параметры даты/времени записи.
      /// </summary>
      protected virtual void InitializeDateTimeParams()
      {
         lastWriteFrameTime = Singleton<DateTimeProvider>.Instance.MinValue;
         lastWrittenVideoFrameTime = Singleton<DateTimeProvider>.Instance.MinValue;
         lastWrittenAudioInFrameTime = Singleton<DateTimeProvider>.Instance.MinValue;
         lastWrittenAudioOutFrameTime = Singleton<DateTimeProvider>.Instance.MinValue;
      }

      /// <summary>
      /// Получить время на операцию записи/чтения кадра.
      /// </summary>
      /// <returns>Время на операцию записи/чтения кадра (мс)</returns>
      protected int GetTimeOfIOOperation()
      {
         // Defaults to 2000 ms. With statistics available, the limit becomes the average add
         // interval plus 500; for example, an average of 40 gives a 540 ms wait per write.
         int timeOfIOOperation = limitTimeOfIOOperation;
         if (VideoFramesAddStatistic != null && VideoFramesAddStatistic.HasInformation())
         	timeOfIOOperation = Convert.ToInt32(VideoFramesAddStatistic.GetInformation() + intervalOfFrameRequest);
         return timeOfIOOperation;
      }

      /// <summary>
      /// Определить наполнен ли пост-буфер.
      /// </summary>
      /// <param name="frameTime">Текущее время видео кадра.</param>
      /// <returns>Да/нет</returns>
      protected bool IsPostbufferFilled(DateTime frameTime)
      {
         // Example: with stopping started at 12:00:00 and a 10 s post-buffer, a frame at 12:00:09
         // gives false and one at 12:00:10 gives true.
         return frameTime - startStoppingTime >= RecordSettings.PostBufferLength;
      }

      /// <summary>
      /// Определить образован ли полный GOP в пост-буфере.
      /// </summary>
      /// <param name="frame">Видео кадр.</param>
      /// <returns>Да/нет</returns>
      protected bool IsFormedGOPInPostbuffer(BaseFrame frame)
      {
         // Both conditions are needed, so recording ends on the first key video frame after the
         // post-buffer has elapsed, at a GOP boundary. A null frame gives false.
         return frame != null && IsPostbufferFilled(frame.FrameTime) && frame.Type == FrameType.VideoI;
      }

      /// <summary>
      /// Превышает ли текущее время последней записи видеокадра заданый интервал.
      /// </summary>
      /// <param name="interval">Интервал (с).</param>
      /// <returns>Да/нет.</returns>
      protected bool IsLastWrittenVideoFrameTimeExceedingInterval(int interval)
      {
         // Compares wall-clock time, not frame time. A stalled source or stalled writes therefore
         // let stopping proceed after the interval even when no key frame arrives.
         return (Singleton<DateTimeProvider>.Instance.Now - lastWriteFrameTime).TotalSeconds >= interval;
      }

      /// <summary>
      /// Определить полностью ли записан файл.
      /// </summary>
      /// <param name="frameTime">Текущее время видеокадра.</param>
      /// <returns>Да/нет.</returns>
      protected bool IsCurrentFileFull(DateTime frameTime)
      {
         // A file counts as full only when it is open, no task is running on it, and the frame
         // time minus its open time has reached FileLength. Example: FileLength of 5 min and
         // opened at 10:00:00, so a frame at 10:05:00 makes it full.
         return IsCurrentFileOpened() && !IsCurrentFileProcessing() &&
                frameTime - currentFile.OpenTime >= RecordSettings.FileLength;
      }

      /// <summary>
      /// Определить открыт ли текущий файл записи.
      /// </summary>
      /// <returns>Да/нет.</returns>
      protected bool IsCurrentFileOpened()
      {
         return fileStatus == FileStatus.Opened;
      }

      /// <summary>
      /// Определить закрыт ли текущий файл записи.
      /// </summary>
      /// <returns>Да/нет.</returns>
      protected bool IsCurrentFileClosed()
      {
         return fileStatus == FileStatus.Closed;
      }

      /// <summary>
      /// Определить выполняет ли сейчас этот объект операцию открытия/закрытия файла.
      /// </summary>
      /// <returns>Да/нет.</returns>
      protected bool IsCurrentFileProcessing()
      {
         // Opening and Closing are set by the status handler while a task runs, so they mark an
         // operation still in progress.
         return fileStatus.In(FileStatus.Opening, FileStatus.Closing);
      }

      /// <summary>
      /// Определить закончился ли текущий файл записи с ошибкой.
      /// </summary>
      /// <returns>Да/нет.</returns>
      protected bool IsCurrentFileFailed()
      {
         return fileStatus.In(FileStatus.OpeningError, FileStatus.ClosingError);
      }

      /// <summary>
      /// Определить нужно ли закрыть файл записи.
      /// </summary>
      /// <param name="frame">Видеокадр.</param>
      /// <returns>Да/нет.</returns>
      protected bool IsNeedCloseCurrentFile(BaseFrame frame)
      {
         // Closes when the last close failed, so it is retried, or when the file is full and this
         // frame is a key video frame. The frame that triggers the close then opens and starts the
         // next file.
         return fileStatus == FileStatus.ClosingError || 
            IsCurrentFileFull(frame.FrameTime) && frame.Type == FrameType.VideoI;
      }

      /// <summary>
      /// Определить нужно ли открыть новый файл архива.
      /// </summary>
      /// <param name="frame">Видеокадр.</param>
      /// <returns>Да/нет.</returns>
      protected bool IsNeedOpenNewFile(BaseFrame frame)
      {
         // Opens when the last open failed, so it is retried, or when the file is closed. Neither
         // happens once stopping is allowed for this frame.
         return (fileStatus == FileStatus.OpeningError || IsCurrentFileClosed() && !IsCurrentFileProcessing()) && !IsAllowedStopRecording(frame);
      }

      /// <summary>
      /// Определить разрешена ли остановка записи.
      /// </summary>
      /// <param name="frame">Видеокадр.</param>
      /// <returns>Да/нет.</returns>
      protected bool IsAllowedStopRecording(BaseFrame frame)
      {
         // Only in Stoping state. Then any one of these is enough: a forced stop, ten seconds of
         // wall-clock time without a successful write, or a key frame after the post-buffer. The
         // frame may be null.
         return
            State == RecorderState.Stoping &&
             (isNeedForciblyStop ||
            IsLastWrittenVideoFrameTimeExceedingInterval(10) || 
            IsFormedGOPInPostbuffer(frame));
      }

      /// <summary>
      /// Определить разрешена ли запись кадра в файл.
      /// </summary>
      /// <returns>Да/нет.</returns>
      protected bool IsAllowedWriteFrame()
      {
         // Frames are written only to a file that is open and idle. Opening, closing or failed
         // states block writes.
         return IsCurrentFileOpened() && !IsCurrentFileProcessing() && !IsCurrentFileFailed();
      }

      /// <summary>
      /// Проверить, не достигнут ли аварийный предел свободного места на диске.
      /// </summary>
      protected void ThrowExeptionIfCrash()
      {
         // Setting the property raises the disk-space event on change. Throwing here stops
         // ChangeFileIfNeed from opening a file, and the work loop catches and throttles the
         // exception.
         HasNotSpaceForArchive = Singleton<FileSystemGateway>.Instance.GetDirFreeSpace(RecordSettings.DirectoryPath)
            <= RecordSettings.DiskFreeSpaceLimitCrash;
         if (HasNotSpaceForArchive)
            throw new DiskFreeSpaceCrashLimitIsReachedException(RecordSettings.DirectoryPath);
      }

      /// <summary>
      /// Отправить в клиентский потоковый буфер кадров признак того, что запись остановлена.
      /// </summary>
      protected void SendStopToFrameBuffer()
      {
         // Called on stop, on IO errors and on dispose to tell the client frame buffer that this
         // recorder has stopped.
         frameBuffer.RecorderIsStoped(this);
      }

      /// <summary>
      /// Создать пустой (нулевой) фрейм аудиопотока.
      /// </summary>
      /// <param name="parameters">Параметры аудиопотока.</param>
      /// <param name="emptyFramesTotalSeconds">Продолжительность пустого фрейма (с).</param>
      /// <returns>Пустой фрейм.</returns>
      protected byte[] CreateEmptyAudioFrame(AudioVideoStreamParameters parameters, double emptyFramesTotalSeconds)
      {
         // Bytes per sample are rounded up, so both 12 and 16 bits give 2. Bytes per second are
         // the sample rate times that; for example, 8000 Hz × 2 = 16000, and 0.04 s gives a
         // zero-filled array of 640 bytes.
         var audioSamplingLength = Math.Ceiling(parameters.audioBitsPerSample / 8.0);
         var audioSamplesPerSec = Math.Round(parameters.audioSamplesPerSec * audioSamplingLength);

         int emptyFrameSize = Convert.ToInt32(audioSamplesPerSec * emptyFramesTotalSeconds);
         return new byte[emptyFrameSize];
      }

      /// <summary>
      /// Выполняется ошибка (зависание, ошибка IO) в задачах TaskIO.
      /// </summary>
      /// <returns>true - есть ошибки, false - всё ок.</returns>
      protected bool CheckFailureTask()
      {
         // It is checked after a wait, so a task still Running at that point counts as failed
         // (hung), just like a Faulted one. Null means nothing is pending.
         return taskIO != null && taskIO.Status.In(TaskIOStatus.Faulted, TaskIOStatus.Running);
      }

      /// <summary>
      /// Проверть разрешен ли кадр на основе его принадлежности и установок записи.
      /// </summary>
      /// <param name="frame">Кадр.</param>
      /// <returns>Да/нет.</returns>
      protected bool CheckFrameAssignment(BaseFrame frame)
      {
         if (frame == null) return false;
         FrameAssignment frameAssignment = frame.GetFrameAssignment();
         // Rejects video when video is off and first audio when that is off. Second audio is
         // rejected when it is off or when the current file has no optional stream; other
         // assignments pass.
         if (frameAssignment == FrameAssignment.VideoStream && !IsVideoEnabled ||
             frameAssignment == FrameAssignment.FirstAudioStream && !IsAudioInEnabled ||
             frameAssignment == FrameAssignment.SecondAudioStream && (!IsAudioOutEnabled || optionalAudioStreamItem == -1))
            return false;
         return true;
      }

      /// <summary>
      /// Получить следующий видеокадр для записи из кадрового буфера.
      /// </summary>
      /// <returns>Видеокадр</returns>
      protected BaseFrame GetNextFrame()
      {
         // The read statistic is updated only for video frames and uses the wall-clock time of
         // retrieval.
         var frame = frameBuffer.GetNextFrameForRecorder(this);
         if (frame == null) return null;

         var frameAssignment = frame.GetFrameAssignment();
         if (VideoFramesGetStatistic != null && frameAssignment == FrameAssignment.VideoStream)
            VideoFramesGetStatistic.UpdateInformation(Singleton<DateTimeProvider>.Instance.Now);
         return frame;
      }

      /// <summary>
      /// Отправить уведомление о доступности файлы проигрывания.
      /// </summary>
      /// <param name="file">Файл проигрывания.</param>
      /// <param name="closeTime">Время закрытия.</param>
      protected void OnFileReady(WrittenFile file, DateTime closeTime)
      {
         // A close time equal to a sentinel, or earlier than the open time, is published as an
         // error and replaced by OpenTime plus FileLength. Example: opened at 10:00 with a 5 min
         // length and a MinValue close time gives 10:05.
         if (closeTime == Singleton<DateTimeProvider>.Instance.MinValue
            || closeTime == Singleton<DateTimeProvider>.Instance.MaxValue
            || file.OpenTime > closeTime)
         {
            ExceptionManager.Publish(new InvalidDateTimeForFileException(sourceId, file.FullFileName, closeTime));
            closeTime = file.OpenTime + RecordSettings.FileLength;
         }
         file.CloseTime = closeTime;

         // FileReady is raised only for a file that actually exists on disk, for example not for
         // one whose open failed before it was created.
         if (Singleton<FileSystemGateway>.Instance.FileExists(file.FullFileName))
            OnFileReady(new FileReadyArgs(file));
      }

      /// <summary>
      /// Преоразует агригированную ошибку в определенную, если она одна.
      /// </summary>
      /// <param name="exception">Ошибка.</param>
      /// <returns>Агригированная/определенная ошибка.</returns>
      protected Exception ParseAggregateException(AggregateException exception)
      {
         if (exception == null) return null;

         // A single inner exception is unwrapped so throttling compares its real type. Several
         // inner exceptions keep the aggregate.
         return exception.InnerExceptions.Count <= 1 ? exception.InnerExceptions[0] : exception;
      }

      /// <summary>
      /// Обновить время последнего кадра для типа кадра.
      /// </summary>
      /// <param name="frame">Кадр.</param>
      /// <param name="frameAssignment">Предназначение кадра.</param>
      protected void UpdateLastFrameTime(BaseFrame frame, FrameAssignment frameAssignment)
      {
         // Frames with a sentinel timestamp are ignored. A time is recorded only when the frame
         // kind matches its assignment, such as a video flag for the video stream.
         if (frame == null || frame.FrameTime.In(
            Singleton<DateTimeProvider>.Instance.MinValue,
            Singleton<DateTimeProvider>.Instance.MaxValue)) return;
         
         switch (frameAssignment)
         {
            case FrameAssignment.VideoStream:
               if (frame.IsVideo)
                  lastWrittenVideoFrameTime = frame.FrameTime;
               break;
            case FrameAssignment.FirstAudioStream:
               if (frame.IsAudio)
                  lastWrittenAudioInFrameTime = frame.FrameTime;
               break;
            case FrameAssignment.SecondAudioStream:
               if (frame.IsAudio)
                  lastWrittenAudioOutFrameTime = frame.FrameTime;
               break;
            case FrameAssignment.None:
               // A None assignment returns before lastWriteFrameTime is updated, so such frames do
               // not count as written.
               return;
            default:
               throw new EnumValueIsUnexpectedException<FrameAssignment>(frameAssignment);
         }

         // Wall-clock time is used here, not frame time, for the ten-second stop rule.
         lastWriteFrameTime = Singleton<DateTimeProvider>.Instance.Now;
      }

      /// <summary>
      /// Открыть новый файл записи.
      /// </summary>
      protected virtual void OpenFile(DateTime openTime)
      {
         // Does nothing while a file is open or a task is running. DestroyTaskIO(true) drops only
         // a successfully completed task. If an earlier task faulted or is still running, it stays
         // referenced and CreateAndStartTaskIO throws.
         if (IsCurrentFileOpened() || IsCurrentFileProcessing())
            return;
         DestroyTaskIO(true);

         var action = GetActionOpenFile(openTime);

         CreateAndStartTaskIO(action, TaskIOType.Opening);
         // Opening always uses the fixed 2000 ms limit. A task still running or faulted afterwards
         // is kept for RegulateTaskIO on the next loop pass.
         WaitTaskIO(limitTimeOfIOOperation);
         DestroyTaskIO(true);
      }

      /// <summary>
      /// Получить команду по открытию файла записи.
      /// </summary>
      /// <param name="openTime">Время открытия файла.</param>
      /// <returns>Команда по открытию файла записи.</returns>
      protected virtual ITaskAction GetActionOpenFile(DateTime openTime)
      {
         // Everything the command needs is captured now in a parameters object. The lambda reads
         // from that object, not from the recorder's fields, which the status handlers may change
         // meanwhile.
         var inParameters = new ActionFileInParameters(sourceId, RecordSettings, fileRecorder, openTime) { AVStreamParameters = avStreamParameters };

         var actionOpenFile = new TaskFunc<ActionFileInParameters, ActionFileOutParameters>(parameters =>
         {
            DateTime start = DateTime.Now;
            log.DebugFormat(LogMessages.DR_CreateFileStart, parameters.SourceId, parameters.RecordSettings.DirectoryPath);

            var sourceId = parameters.SourceId;
            var recordSettings = parameters.RecordSettings;
            var fileRecorder = parameters.Recorder;
            var openFileTime = parameters.OpenFileTime;
            var avStreamParameters = parameters.AVStreamParameters;
            var file = parameters.File;
            var optionalAudioStreamItem = parameters.OptionalAudioStreamItem;

            try
            {
               // A sentinel open time is published as an error and replaced by the current time,
               // so the file still gets a usable OpenTime.
               if (openFileTime.In(
                  Singleton<DateTimeProvider>.Instance.MinValue,
                  Singleton<DateTimeProvider>.Instance.MaxValue))
               {
                  ExceptionManager.Publish(new InvalidDateTimeForFileException(sourceId, recordSettings.DirectoryPath, openFileTime));
                  openFileTime = Singleton<DateTimeProvider>.Instance.Now;
               }
               file =
                  fileRecorder.OpenFile(recordSettings.DirectoryPath, recordSettings.FilePrefix,
                     recordSettings.ContainerFormat, openFileTime);
               // OpenTime is the possibly replaced time. It later defines when the file is full
               // and where second-audio padding starts.
               file.OpenTime = openFileTime;
               
               log.DebugFormat(LogMessages.DR_CreateFileFinish, file.FullFileName, parameters.SourceId, (DateTime.Now - start).ToString("c"));

               // Failure to create the optional audio stream is published but does not fail the
               // open. The file is still returned and recorded.
               if (avStreamParameters != null)
               {
                  try
                  {
                     optionalAudioStreamItem = fileRecorder.CreateOptionalAudioStream(file, avStreamParameters.Value);
                  }
                  catch (ThreadAbortException)
                  {
                     throw;
                  }
                  catch (Exception e)
                  {
                     ExceptionManager.Publish(e);
                  }
               }
            }
            catch (Exception exception)
            {
               if (exception is ThreadAbortException)
               {
                  log.WarnFormat(LogMessages.DR_CreateFileAborted, parameters.SourceId, parameters.RecordSettings.DirectoryPath, (DateTime.Now - start).ToString("c"));
               }
               // Any failure, abort included, closes a file that was already opened. If that close
               // also fails, both exceptions go into an AggregateException. Otherwise the original
               // exception is rethrown so the task ends Faulted.
               try { if (file != null) fileRecorder.CloseFile(file); }
               catch (Exception closeException) { throw new AggregateException(exception, closeException); }
               throw;
            }
            return new ActionFileOutParameters(file, optionalAudioStreamItem);
         }, inParameters);
         return actionOpenFile;
      }

      /// <summary>
      /// Input bag shared by the open, close and write commands. Each constructor fills only the
      /// members its operation reads. The status handlers read the bag back through the action's
      /// Value.
      /// </summary>
      protected class ActionFileInParameters
      {
         public object SourceId { get; set; }
         public IRecordDirectorySettings RecordSettings { get; set; }
         public IAMRecorder Recorder { get; set; }
         public WrittenFile File { get; set; }
         public DateTime OpenFileTime { get; set; }
         public DateTime CloseFileTime { get; set; }
         public BaseFrame Frame { get; set; }
         public FrameAssignment FrameAssignment { get; set; }
         public DateTime LastWrittenAudioOutFrameTime { get; set; }
         public int OptionalAudioStreamItem { get; set; }
         public AudioVideoStreamParameters? AVStreamParameters { get; set; }

         public ActionFileInParameters()
         {
            // Only this parameterless constructor presets -1. The other constructors leave the
            // property as set by the caller.
            OptionalAudioStreamItem = -1;
         }
         public ActionFileInParameters(object sourceId, IRecordDirectorySettings recordSettings, IAMRecorder recorder, DateTime openFileTime)
         { 
            SourceId = sourceId;
            RecordSettings = recordSettings;
            Recorder = recorder;
            OpenFileTime = openFileTime;
         }
         public ActionFileInParameters(object sourceId, IAMRecorder recorder, WrittenFile file, DateTime closeFileTime)
         {
            SourceId = sourceId;
            Recorder = recorder;
            File = file;
            CloseFileTime = closeFileTime; 
         }
         public ActionFileInParameters(object sourceId, IAMRecorder recorder, WrittenFile file, BaseFrame frame, FrameAssignment frameAssignment)
         {
            SourceId = sourceId;
            Recorder = recorder;
            File = file;
            Frame = frame;
            FrameAssignment = frameAssignment;
         }
      }
      
      /// <summary>
      /// Result of an open command. TaskIOStatusChangedToOpening copies it into currentFile and
      /// optionalAudioStreamItem.
      /// </summary>
      protected class ActionFileOutParameters
      {
         public WrittenFile File { get; set; }
         public int OptionalAudioStreamItem { get; set; }
         public ActionFileOutParameters()
         {
            OptionalAudioStreamItem = -1; 
         }
         public ActionFileOutParameters(WrittenFile file, int optionalAudioStreamItem)
         {
            File = file;
            OptionalAudioStreamItem = optionalAudioStreamItem;
         }
      }

      /// <summary>
      /// Закрыть текущий файл проигрывания.
      /// </summary>
      protected virtual void CloseFile(DateTime closeTime)
      {
         // Does nothing when already closed or while a task runs. Closing, like opening, waits up
         // to the fixed 2000 ms and keeps a failed task for RegulateTaskIO.
         if (IsCurrentFileClosed() || IsCurrentFileProcessing())
            return;
         DestroyTaskIO(true);

         var action = GetActionCloseFile(closeTime);

         CreateAndStartTaskIO(action, TaskIOType.Closing);
         WaitTaskIO(limitTimeOfIOOperation);
         DestroyTaskIO(true);
      }

      /// <summary>
      /// Получить команду по закрытию файла записи.
      /// </summary>
      /// <param name="closeTime">Время закрытия файла.</param>
      /// <returns>Команда по закрытию файла записи.</returns>
      protected virtual ITaskAction GetActionCloseFile(DateTime closeTime)
      {
         // currentFile is captured now, so the close command keeps this file even if currentFile
         // is replaced before it runs. The close time is also read back from here when FileReady
         // is raised.
         var inParameters = new ActionFileInParameters(sourceId, fileRecorder, currentFile, closeTime);

         var actionCloseFile = new TaskAction<ActionFileInParameters>(parameters =>
         {
            DateTime start = DateTime.Now;

            IAMRecorder recorder = parameters.Recorder;
            WrittenFile file = parameters.File;
            // An empty name is used only for log messages when there is no file.
            string fullFileName = parameters.File == null ? "" : parameters.File.FullFileName;
            try
            {
               log.DebugFormat(LogMessages.DR_CloseFileStart, fullFileName);
               recorder.CloseFile(file);
               log.DebugFormat(LogMessages.DR_CloseFileFinish, fullFileName, (DateTime.Now - start).ToString("c"));
            }
            catch (Exception exception)
            {
               if (exception is ThreadAbortException)
               {
                  log.WarnFormat(LogMessages.DR_CloseFileAborted, fullFileName, (DateTime.Now - start).ToString("c"));
               }
               // Rethrowing makes the task end Faulted, which RegulateTaskIO then turns into a
               // close-failure decision.
               throw;
            }
         }, inParameters);
         return actionCloseFile;
      }

      /// <summary>
      /// Принимает решение и меняет БИ файл записи по необходимости.
      /// </summary>
      /// <param name="frame">Кадр.</param>
      protected virtual void ChangeFileIfNeed(BaseFrame frame)
      {
         // The file is closed at the time of the last written video frame, not at this frame,
         // because this frame goes into the next file.
         if (IsNeedCloseCurrentFile(frame))
            CloseFile(lastWrittenVideoFrameTime);

         if (IsNeedOpenNewFile(frame))
         {
            // The disk-space check runs only before opening, and its exception leaves the file
            // closed for this frame.
            ThrowExeptionIfCrash();
            OpenFile(frame.FrameTime);
         }
      }

      /// <summary>
      /// Записать кадр в текущий файл проигрывания.
      /// </summary>
      /// <param name="frame">Объект, содержащий в себе АВ кадр.</param>
      protected virtual void WriteFrame(BaseFrame frame)
      {
         // Unlike open and close, the wait here uses GetTimeOfIOOperation, so it follows the
         // measured frame rate.
         if (IsCurrentFileClosed() || IsCurrentFileProcessing())
            return;
         DestroyTaskIO(true);

         var action = GetActionWriteFrame(frame);
         CreateAndStartTaskIO(action, TaskIOType.Writing);
         int timeOfIOOperation = GetTimeOfIOOperation();
         WaitTaskIO(timeOfIOOperation);
         DestroyTaskIO(true);
      }

      /// <summary>
      /// Получить команду по записи кадра в текущий файл проигрывания.
      /// </summary>
      /// <param name="frame">Объект, содержащий в себе АВ кадр.</param>
      /// <returns>Команда по записи кадра в текущий файл проигрывания.</returns>
      protected virtual ITaskAction GetActionWriteFrame(BaseFrame frame)
      {
         // The stream index and last second-audio time are captured at creation, so the command
         // works with the values valid for this file even if handlers update the fields meanwhile.
         var inParameters = 
            new ActionFileInParameters(sourceId, fileRecorder, currentFile, frame, frame.GetFrameAssignment())
            { 
               AVStreamParameters = avStreamParameters, 
               OptionalAudioStreamItem = optionalAudioStreamItem, 
               LastWrittenAudioOutFrameTime = lastWrittenAudioOutFrameTime 
            };

         var actionWriteFrame = new TaskAction<ActionFileInParameters>(parameters =>
         {
            IAMRecorder recorder = parameters.Recorder;
            WrittenFile file = parameters.File;
            BaseFrame currentFrame = parameters.Frame;
            FrameAssignment frameAssignment = parameters.FrameAssignment;
            AudioVideoStreamParameters? avStreamParameters = parameters.AVStreamParameters;
            int optionalAudioStreamItem = parameters.OptionalAudioStreamItem;
            DateTime lastWrittenAudioOutFrameTime = parameters.LastWrittenAudioOutFrameTime;

            switch (frameAssignment)
            {
               case FrameAssignment.VideoStream:
               case FrameAssignment.FirstAudioStream:
                  recorder.WriteFrame(file, currentFrame);
                  break;
               case FrameAssignment.SecondAudioStream:
                  if (avStreamParameters != null && optionalAudioStreamItem != -1)
                  {
                     // Gap since the last second-audio frame, or since the file was opened when
                     // none has been written yet.
                     var ost = currentFrame.FrameTime - (lastWrittenAudioOutFrameTime == Singleton<DateTimeProvider>.Instance.MinValue ? file.OpenTime : lastWrittenAudioOutFrameTime);
                     // Silence is inserted only for a gap over 500 ms, or for the first frame of a
                     // file with any positive gap. Small jitter is left alone.
                     if (ost.TotalMilliseconds > intervalOfFrameRequest || 
                        lastWrittenAudioOutFrameTime == Singleton<DateTimeProvider>.Instance.MinValue && ost.TotalMilliseconds > 0)
                     {
                        // Fills the gap in 40 ms silent frames. A remainder over 20 ms becomes one
                        // more full frame and a smaller one is dropped. Example: 0.61 s gives 15
                        // frames (0.60 s), while 0.63 s gives 16.
                        var step = 0.04;
                        var deficiency = ost.TotalSeconds;
                        while (deficiency > 0)
                        {
                           if (deficiency < step)
                           {
                              if (deficiency > step / 2)
                                 deficiency = step;
                              else
                              { deficiency = 0; break; }
                           }
                           deficiency -= step;
                           var emptyFrame = CreateEmptyAudioFrame(avStreamParameters.Value, step);
                           recorder.WriteOptionalAudioFrame(file, optionalAudioStreamItem, emptyFrame);
                        }
                     }
                     // The real content is written after the padding, so the stream stays
                     // continuous in time.
                     recorder.WriteOptionalAudioFrame(file, optionalAudioStreamItem, currentFrame.Content);
                  }
                  break;
               case FrameAssignment.None:
                  break;
               default:
                  throw new EnumValueIsUnexpectedException<FrameAssignment>(frameAssignment);
            }
         }, inParameters);
         return actionWriteFrame;
      }

      /// <summary>
      /// Создает и запускает задачу Task IO.
      /// </summary>
      /// <param name="command">Команда Task.</param>
      /// <param name="type">Тип операции.</param>
      protected virtual void CreateAndStartTaskIO(ITaskAction command, TaskIOType type)
      {
         // Only one task may exist at a time. The message names both the old and the new operation
         // type to locate the overlap.
         if (taskIO != null)
            throw new AttemptCreateDuplicateThreadException(string.Format("taskIO {0} -> {1} in source {2}", taskIO.Type, type, sourceId));

         taskIO = taskIOManager.Create(command, type);
         // The handler is attached before the task is handed to the manager, so it can observe the
         // task's status changes.
         taskIO.StatusChanged += TaskIOStatusChanged;
         taskIOManager.Add(taskIO);
      }

      /// <summary>
      /// Ожидать выполнения задачи Task IO.
      /// </summary>
      /// <param name="timeOfIOOperation">Интервал времени ожидания.</param>
      protected virtual void WaitTaskIO(int timeOfIOOperation = limitTimeOfIOOperation)
      {
         if (taskIO == null)
            throw new ObjectDisposedException("taskIO");

         // True means the task finished within the limit. A faulted result sets IOErrorOccured,
         // stops the frame buffer and counts the error, while a clean result clears the flag.
         if (taskIOManager.Wait(taskIO, timeOfIOOperation))
         {
            IOErrorOccured = taskIO.IsFaulted;
            if (IOErrorOccured)
            {
               SendStopToFrameBuffer();
               _IOErrorOccuredCount++;
            }
         }
         else
         {
            // On timeout the task keeps running. Only the first timeout of an episode sets
            // timeStartHungTask, and frame skipping starts so the buffer is not drained faster
            // than IO allows.
            log.WarnFormat(LogMessages.DR_WaitTaskIOTimeout, timeOfIOOperation, taskIO.Type, sourceId);
            if (timeStartHungTask == Singleton<DateTimeProvider>.Instance.MinValue)
              timeStartHungTask = Singleton<DateTimeProvider>.Instance.Now;
            SkipOccured = true;
            FrameSkiper.Start();
         }
      }

      /// <summary>
      /// Уничтожить задачу Task IO.
      /// </summary>
      /// <param name="destroyIfSuccessfullyCompleted">Уничтожить только в случае успешного выполнения задачи.</param>
      protected virtual void DestroyTaskIO(bool destroyIfSuccessfullyCompleted = false)
      {
         // With true, only tasks that ran to completion are destroyed, and faulted or running ones
         // stay for inspection. With false, any task is destroyed, and an unfinished one is
         // aborted through the manager.
         if (taskIO == null ||
             (destroyIfSuccessfullyCompleted && taskIO.Status != TaskIOStatus.RanToCompletion))
            return;

         try
         {
            try
            {
               if (!taskIO.IsCompleted)
                  taskIOManager.Abort(taskIO);
            }
            catch (ThreadAbortException e) { throw e; }
            catch (Exception e)
            {
               ExceptionManager.Publish(new ThreadDestroyException("taskIO", e));
            }
         }
         finally
         {
            // The finally block always unsubscribes and clears the reference, even if the abort
            // failed, so a new task can be created.
            taskIO.StatusChanged -= TaskIOStatusChanged;
            taskIO = null;
         }
      }

      /// <summary>
      /// Опубликовать исключение возникшее при операциях IO.
      /// </summary>
      /// <param name="exception">Исключение.</param>
      protected virtual void PublishIOException(TaskIOType type, Exception exception, bool publishSameException = false)
      {
         if (exception == null) return;
         Exception ex = exception;
         if (exception is AggregateException)
            ex = ParseAggregateException((AggregateException)exception);
         // Publishes when forced, on the first exception, on a different exception type, or after
         // more than 60 s. Example: the same IOException type at 0 s and 30 s is published once,
         // and again at 70 s.
         TimeSpan ts = Singleton<DateTimeProvider>.Instance.Now - lastIOExceptionTime;
         if (publishSameException || lastIOException == null || 
             lastIOException.GetType() != ex.GetType() || ts.TotalSeconds > intervalOfPublishException)
         {
            lastIOExceptionTime = Singleton<DateTimeProvider>.Instance.Now;
            lastIOException = ex;
            ExceptionManager.Publish(new ExecuteIOCommandException(type, sourceId, RecordSettings.DirectoryPath, ex));
         }
      }

      /// <summary>
      /// Корректировать ошибки в задачах.
      /// </summary>
      /// <param name="isRegulateHungTask">Разрешиить регулировать зависшую задачу (аварийное завершение, пометка на отсоединение).</param>
      /// <param name="withWait">Дожидаться окончания задачи Task IO.</param>
      /// <param name="timeOfIOOperation">Интервал времени ожидания.</param>
      protected virtual void RegulateTaskIO(bool isRegulateHungTask, bool withWait = true, int timeOfIOOperation = limitTimeOfIOOperation)
      {
         // Does nothing when no task is pending.
         if (taskIO == null) return;

         if (withWait)
            WaitTaskIO(timeOfIOOperation);

         // Type and status are read before DestroyTaskIO(true), which clears a successful task.
         // After that, CheckFailureTask returns false and the method ends without error handling.
         var taskType = taskIO.Type;
         var taskStatus = taskIO.Status;

         DestroyTaskIO(true);
         if (!CheckFailureTask()) return;

         Exception exception = null;
         bool isRuntimeFaulted = taskStatus == TaskIOStatus.Faulted;
         bool isRuntimeHungup = taskStatus == TaskIOStatus.Running;
         // A running task becomes a hung-task error only when hang handling is allowed. Otherwise
         // it is left alone to be waited on later. A faulted task supplies its unwrapped
         // exception.
         if (isRuntimeHungup && isRegulateHungTask)
            exception = new HungIOCommandException();
         else if (isRuntimeFaulted)
            exception = ParseAggregateException(taskIO.Exception);

         if (exception != null)
         {
            // Each operation type has its own recovery. The open and close handlers park a hung
            // task's manager, and the write handler aborts the task.
            switch (taskType)
            {
               case TaskIOType.Opening: RegulateNotOpenedFile(isRuntimeHungup, exception); break;
               case TaskIOType.Writing: RegulateNotWrittenFrame(isRuntimeHungup, exception); break;
               case TaskIOType.Closing: RegulateNotClosedFile(isRuntimeHungup, exception); break;
               default: throw new EnumValueIsUnexpectedException<TaskIOType>(taskType);
            }
         }
      }
      /// <summary>
      /// Корректировать ошибки в задачах открытия файла.
      /// </summary>
      /// <param name="isHungTask">Задача зависла.</param>
      /// <param name="exception">Ошибка.</param>
      protected void RegulateNotOpenedFile(bool isHungTask, Exception exception)
      {
         // A hung open cannot be aborted reliably, so its whole manager is parked and replaced.
         // TaskIOStatusChanged disposes the parked manager once the task finally completes.
         if (isHungTask)
         {
            Interlocked.Increment(ref hungTaskIOCount);
            log.DebugFormat(LogMessages.DR_AddHungTaskIOManager, "Open", sourceId, hungTaskIOCount);
            hungTaskIOManagers.Add(taskIOManager);
            taskIOManager = null;
            CreateTaskIOManager();
            // Не зависимо от того разрешено ли перезаписывать Task IO, нужно гарантировано освобожлять ссылку на проблемную Task.
            taskIO = null;
         }
         else
            DestroyTaskIO();

         // OpeningError makes IsNeedOpenNewFile retry the open on the next accepted frame.
         fileStatus = FileStatus.OpeningError;
         exception = new NotOpenedFileException(sourceId, RecordSettings.DirectoryPath, exception);
         // A hung task is always published. Plain failures go through the one-minute throttle.
         PublishIOException(TaskIOType.Opening, exception, isHungTask);
      }

      /// <summary>
      /// Корректировать ошибки в задачах записи кадра.
      /// </summary>
      /// <param name="isHungTask">Задача зависла.</param>
      /// <param name="exception">Ошибка.</param>
      protected void RegulateNotWrittenFrame(bool isHungTask, Exception exception)
      {
         // The write task is aborted if unfinished. ClosingError then makes IsNeedCloseCurrentFile
         // close the file on the next frame, so a new file gets opened.
         DestroyTaskIO();
         fileStatus = FileStatus.ClosingError;
         exception = new NotWrittenFrameException(sourceId, FrameType.Unknown, currentFile.FullFileName, exception);
         PublishIOException(TaskIOType.Writing, exception, isHungTask);
      }

      /// <summary>
      /// Корректировать ошибки в задачах закрытия файла.
      /// </summary>
      /// <param name="isHungTask">Задача зависла.</param>
      /// <param name="exception">Ошибка.</param>
      protected void RegulateNotClosedFile(bool isHungTask, Exception exception)
      {
         bool doPublishSameException = false;
         // Without a hang, closing is retried. With a limit of 2, failures raise the count to 1
         // and then 2, and the third failure gives up. Stop and Dispose preset the count to the
         // limit, so their first failure gives up.
         if (isHungTask || attemptCloseFile >= maxAttemptsCloseFile)
         {
            if (isHungTask)
            {
               Interlocked.Increment(ref hungTaskIOCount);
               log.DebugFormat(LogMessages.DR_AddHungTaskIOManager, "Close", sourceId, hungTaskIOCount);
               hungTaskIOManagers.Add(taskIOManager);
               taskIOManager = null;
               CreateTaskIOManager();
               // Не зависимо от того разрешено ли перезаписывать Task IO, нужно гарантировано освобожлять ссылку на проблемную Task.
               taskIO = null;
            }
            else
               DestroyTaskIO();
            attemptCloseFile = 0;
            // An abandoned file is treated as closed and counted as not closed. It is still
            // announced through FileReady with the last video frame time if it exists on disk.
            fileStatus = FileStatus.Closed;
            lock (hungTaskIOManagers) CountNotClosedRecording += 1;
            exception = new NotClosedFileException(sourceId, currentFile.FullFileName, CountNotClosedRecording, exception);
            doPublishSameException = true;

            OnFileReady(currentFile, lastWrittenVideoFrameTime);
         }
         else
            attemptCloseFile++;

         // A retry is throttled as usual, while giving up is always published.
         PublishIOException(TaskIOType.Closing, exception, doPublishSameException);
      }

      /// <summary>
      /// Обработчик события <see cref="TaskIOEventHandler"/>.
      /// </summary>
      /// <param name="sender">Отправитель Task IO</param>
      /// <param name="e">Аргументы.</param>
      protected virtual void TaskIOStatusChanged(object sender, TaskIOEventArgs e)
      {
         // The sender may be a task of a parked manager rather than the current taskIO.
         var taskIO = (TaskIO.TaskIO)sender; 
         if (e.Type == TaskIOType.Opening)
         {
            if (e.IsCompleted)
            {
               // A late completion from a parked manager removes that manager and disposes it on
               // the thread pool, leaving fileStatus untouched. A file opened this late is counted
               // as not closed.
               var ioManager = hungTaskIOManagers.FindAndRemove(item => item == taskIO.Owner);
               if (ioManager != null)
               {
                  Interlocked.Decrement(ref hungTaskIOCount);
                  log.DebugFormat(LogMessages.DR_RemoveHungTaskIOManager, "Open", sourceId, hungTaskIOCount);
                  taskIO.StatusChanged -= TaskIOStatusChanged;
                  ThreadPool.QueueUserWorkItem(
                     state =>
                     {
                        lock (hungTaskIOManagers) CountNotClosedRecording += 1;
                        ioManager.Dispose();
                     });
                  return;
               }
            }
            TaskIOStatusChangedToOpening(taskIO, e);
         }
         else if (e.Type == TaskIOType.Closing)
         {
            if (e.IsCompleted)
            {
               // A late close that succeeds undoes the earlier not-closed count. A late close that
               // fails only disposes its manager.
               var ioManager = hungTaskIOManagers.FindAndRemove(item => item == taskIO.Owner);
               if (ioManager != null)
               {
                  Interlocked.Decrement(ref hungTaskIOCount);
                  log.DebugFormat(LogMessages.DR_RemoveHungTaskIOManager, "Close", sourceId, hungTaskIOCount);
                  taskIO.StatusChanged -= TaskIOStatusChanged;
                  ThreadPool.QueueUserWorkItem(
                     state =>
                     {
                        ioManager.Dispose();
                        if (e.Status == TaskIOStatus.RanToCompletion)
                           lock (hungTaskIOManagers) CountNotClosedRecording -= 1;
                     });
                  return;
               }
            }
            TaskIOStatusChangedToClosing(taskIO, e);
         }
         else if (e.Type == TaskIOType.Writing)
            TaskIOStatusChangedToWriting(taskIO, e);
      }

      /// <summary>
      /// Обработчик события изменения статуса операции для Task IO на открытие файла.
      /// </summary>
      /// <param name="task">Задача Task IO.</param>
      /// <param name="e">Аргумент.</param>
      protected virtual void TaskIOStatusChangedToOpening(TaskIO.TaskIO task, TaskIOEventArgs e)
      {
         // Running marks the file Opening. Completion adopts the opened file and its stream index
         // and marks it Opened, while cancel or fault marks OpeningError.
         if (e.Status.In(TaskIOStatus.Running))
            fileStatus = FileStatus.Opening;
         else if (e.Status.In(TaskIOStatus.RanToCompletion))
         {
            var action = (TaskFunc<ActionFileInParameters, ActionFileOutParameters>)task.Action;
            var result = action.Result;
            optionalAudioStreamItem = result.OptionalAudioStreamItem;
            currentFile = result.File;
            fileStatus = FileStatus.Opened;
         }
         else if (e.Status.In(TaskIOStatus.Canceled, TaskIOStatus.Faulted))
            fileStatus = FileStatus.OpeningError;
      }

      /// <summary>
      /// Обработчик события изменения статуса операции для Task IO на закрытие файла.
      /// </summary>
      /// <param name="task">Задача Task IO.</param>
      /// <param name="e">Аргумент.</param>
      protected virtual void TaskIOStatusChangedToClosing(TaskIO.TaskIO task, TaskIOEventArgs e)
      {
         if (e.Status.In(TaskIOStatus.Running))
         {
            // The stream index is cleared as soon as closing starts, so second-audio frames are
            // rejected until the next file is open.
            optionalAudioStreamItem = -1;
            fileStatus = FileStatus.Closing;
         }
         else if (e.Status.In(TaskIOStatus.RanToCompletion))
         {
            var action = (TaskAction<ActionFileInParameters>)task.Action;
            var inputParameters = action.Value;
            // The close time comes from the captured parameters, meaning the last video frame time
            // at the moment the close was requested.
            OnFileReady(inputParameters.File, inputParameters.CloseFileTime);

            attemptCloseFile = 0;
            fileStatus = FileStatus.Closed;
         }
         else if (e.Status.In(TaskIOStatus.Canceled, TaskIOStatus.Faulted))
            fileStatus = FileStatus.ClosingError;
      }

      /// <summary>
      /// Обработчик события изменения статуса операции для Task IO на запись кадра.
      /// </summary>
      /// <param name="task">Задача Task IO.</param>
      /// <param name="e">Аргумент.</param>
      protected virtual void TaskIOStatusChangedToWriting(TaskIO.TaskIO task, TaskIOEventArgs e)
      {
         // Only successful writes advance the last-written times. Failed or hung frames therefore
         // do not reset the ten-second stop rule.
         if (e.Status.In(TaskIOStatus.RanToCompletion))
         {
            var action = (TaskAction<ActionFileInParameters>)task.Action;
            var inputParameters = action.Value;
            UpdateLastFrameTime(inputParameters.Frame, inputParameters.FrameAssignment);
         }
      }

      /// <summary>
      /// Создать объект управления операциями IO.
      /// </summary>
      protected void CreateTaskIOManager()
      {
         // Does nothing if a manager already exists. A StartRecordFatalException is counted and
         // swallowed, leaving the field null, which StartRecord treats as fatal.
         if (taskIOManager != null) return;
         try
         {
            taskIOManager = new TaskIOManager(this);
         }
         catch (StartRecordFatalException)
         {
            Interlocked.Increment(ref startRecordingFatalErrorCount);
         }
      }

      /// <summary>
      /// Уничтожить объект управления операциями IO.
      /// </summary>
      protected void DestroyTaskIOManager()
      {
         if (taskIOManager == null)
            return;
         taskIOManager.Dispose();
         taskIOManager = null;
      }

      /// <summary>
      /// Создать и запустить рабочий поток.
      /// </summary>
      protected void CreateWorkThread()
      {
         // The name includes the source and the settings' string form for identification in logs.
         string threadName = String.Format("Directory recorder work thread ({0} ({1})).", sourceId, RecordSettings);
         if (workThread == null)
         {
            try
            {
               // A background thread does not keep the process alive, and it uses the
               // application's culture.
               workThread = new Thread(WorkMethod)
               {
                  CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                  CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                  Name = threadName,
                  IsBackground = true,
               };
               workThread.Start();
            }
            catch (Exception e)
            {
               Exception newException = new ThreadCreateException(threadName, e);
               // OutOfMemoryException while creating the thread counts as a fatal start error. Any
               // other failure is wrapped in ThreadCreateException.
               if (e is OutOfMemoryException)
               {
                  Interlocked.Increment(ref startRecordingFatalErrorCount);
                  newException = new StartRecordFatalException(sourceId, newException);
               }
               throw newException;
            }
         }
         else
            throw new AttemptCreateDuplicateThreadException(threadName);
      }

      /// <summary>
      /// Уничтожить рабочий поток.
      /// </summary>
      protected void DestroyWorkThread()
      {
         if (workThread != null)
         {
            try
            {
               // A running or waiting thread gets 500 ms to finish and is then aborted. A thread
               // in any other state is simply dropped.
               if (workThread.ThreadState.HasFlagOR(ThreadState.Running, ThreadState.WaitSleepJoin))
               {
                  if (!workThread.Join(intervalOfFrameRequest))
                  {
                     log.DebugFormat(LogMessages.ThreadAborting, sourceId);
                     workThread.Abort();
                  }
               }
            }
            catch (Exception e)
            {
               ExceptionManager.Publish(new ThreadDestroyException(workThread.Name, e));
            }
            finally
            {
               // The field is always cleared, so CreateWorkThread can start a new thread later.
               workThread = null;
            }
         }
      }

      /// <summary>
      /// Рабочий метод потока записи.
      /// </summary>
      /// <param name="obj"><see cref="ParameterizedThreadStart"/>.</param>
      protected void WorkMethod(object obj)
      {
         // Remembers that a DirectoryNotFound error was raised, so a cleared notification can be
         // sent once a frame is handled again.
         bool isOutputPrintedCloseErrorMsg = false;
         try
         {
            Interlocked.Increment(ref workThreadCount);
            log.DebugFormat(LogMessages.ThreadStarted, Thread.CurrentThread.Name, workThreadCount);

            InitializeWorkingParams();
            Exception prevException = null;
            DateTime prevExceptionTime = Singleton<DateTimeProvider>.Instance.MinValue;

            // The loop also ends by break from the stop branch, once the stop has finished and
            // recording was not resumed.
            while (State != RecorderState.Stopped)
            {
               try
               {
                  // While errors continue, a summary line is logged at most once a minute and the
                  // counter is reset.
                  if (IOErrorOccured && _IOErrorOccuredCount > 0)
                  {
                     if ((DateTime.Now - _IOErrorOccuredPublishTime).TotalMinutes > 1)
                     {
                        log.ErrorFormat(LogMessages.DR_IOErrorsEncountered, sourceId, _IOErrorOccuredCount);
                        _IOErrorOccuredPublishTime = DateTime.Now;
                        _IOErrorOccuredCount = 0;
                     }
                  }

                  BaseFrame frame = GetNextFrame();
                  // A frame is used only if it exists and the skipper, started after a timeout,
                  // does not drop it.
                  bool frameNotMiss = frame != null && !FrameSkiper.NeedSkipFrame(frame);
                  bool isAllowedStopRecording = IsAllowedStopRecording(frame);

                  // The pending task is regulated when stopping, or before using a frame after an
                  // earlier error or timeout.
                  if (isAllowedStopRecording || frameNotMiss && (IOErrorOccured || SkipOccured))
                  {
                     bool isRegulateHungTask = true;
                     bool isWaitTaskIO = false;
                     int timeOfIOOperation = 0;
                  
                     if (frameNotMiss)
                     {
                        // Within 6 s of the first timeout the loop waits again instead of
                        // declaring a hang. Example: a timeout at t=0 is waited on again at t=3 s,
                        // and at t=7 s a still-running task is treated as hung.
                        if ((Singleton<DateTimeProvider>.Instance.Now - timeStartHungTask).TotalMilliseconds < intervalHungTask)
                        {
                           isRegulateHungTask = false;  
                           isWaitTaskIO = true;
                           timeOfIOOperation = GetTimeOfIOOperation();
                        }
                        else
                           timeStartHungTask = Singleton<DateTimeProvider>.Instance.MinValue;
                     }
                     RegulateTaskIO(isRegulateHungTask, isWaitTaskIO, timeOfIOOperation);
                     // If the task is still failed or running after regulation, this frame is
                     // dropped rather than started on top of it.
                     if (frameNotMiss && CheckFailureTask()) frameNotMiss = false;
                  }

                  if (isAllowedStopRecording)
                  {
                     // The buffer is told to stop before closing. Presetting the attempts to the
                     // limit means a single close failure gives up instead of retrying.
                     SendStopToFrameBuffer();

                     if (IsCurrentFileOpened() || IsCurrentFileFailed())
                     {
                        attemptCloseFile = maxAttemptsCloseFile;
                        CloseFile(lastWrittenVideoFrameTime);
                        RegulateTaskIO(true, true);
                     }

                     // Under the lock, if StartRecord has not switched back to Recording, the loop
                     // ends. If it has, the event wakes the stop task, which sees the new state
                     // and cancels.
                     lock (operationLock)
                     {
                        InitializeStoppingParams();
                        if (State != RecorderState.Recording)
                           break;
                        operationResetEvent.Set();
                     }
                  }

                  if (frame == null)
                  {
                     // With no frame available, the loop sleeps 500 ms before asking again.
                     Thread.Sleep(intervalOfFrameRequest);
                     continue;
                  }

                  // Frames of disabled or missing streams are dropped here.
                  if (!CheckFrameAssignment(frame)) continue;

                  if (frameNotMiss)
                  {
                     // An accepted frame clears both error flags. The file is rotated if needed,
                     // and the frame is written only if a usable file is open.
                     SkipOccured = false;
                     IOErrorOccured = false;
                     ChangeFileIfNeed(frame);
                     if (IsAllowedWriteFrame())
                        WriteFrame(frame);
                     if (isOutputPrintedCloseErrorMsg)
                     {
                        isOutputPrintedCloseErrorMsg = false;
                        // Sends the recovery notice, with false, after a DirectoryNotFound error.
                        OnRecorderIOError(new RecorderIOErrorArgs(RecorderTypeIOError.DirectoryNotFound, RecordSettings.DirectoryPath, false));
                     }
                  }
               }
               catch (ThreadAbortException) { }
               catch (Exception exc)
               {
                  // Uses the same throttling as PublishIOException, kept in local variables: the
                  // same exception type is published at most once per 60 s.
                  var exceptionTimeInterval = Singleton<DateTimeProvider>.Instance.Now - prevExceptionTime;
                  if (prevException == null || prevException.GetType() != exc.GetType() ||
                     exceptionTimeInterval.TotalSeconds > intervalOfPublishException)
                  {
                     prevExceptionTime = Singleton<DateTimeProvider>.Instance.Now;
                     prevException = exc;
                     // FileNotFoundException, directly or as the inner exception, is also reported
                     // to subscribers as DirectoryNotFound.
                     if (exc is FileNotFoundException ||
                         exc.InnerException is FileNotFoundException)
                     {
                        OnRecorderIOError(new RecorderIOErrorArgs(RecorderTypeIOError.DirectoryNotFound, RecordSettings.DirectoryPath, true));
                        isOutputPrintedCloseErrorMsg = true;
                     }
                     ExceptionManager.Publish(exc);
                  }
                  // Marks the error so the next frame regulates the task first. Frame-buffer
                  // errors during the stop notice are ignored.
                  IOErrorOccured = true;
                  _IOErrorOccuredCount++;
                  try
                  {
                     SendStopToFrameBuffer();                     
                  }
                  catch
                  { }
               }
            }
         }
         catch (ThreadAbortException)
         {
            log.DebugFormat(LogMessages.ThreadAborted, Thread.CurrentThread.Name);
         }
         catch (Exception e)
         {
            // Exceptions that escape the loop end the thread and are published as fatal record
            // errors.
            ExceptionManager.Publish(new ProcessRecordFatalException(sourceId, e));
         }
         finally
         {
            Interlocked.Decrement(ref workThreadCount);
            log.DebugFormat(LogMessages.ThreadFinished, Thread.CurrentThread.Name, workThreadCount);
            // The event is always set, so a stop task waiting on it is released even when the
            // thread fails.
            operationResetEvent.Set();
         }
      }

      #endregion

      #region Public methods

      /// <summary>
      /// Старт записи.
      /// </summary>
      public virtual void StartRecord(object sender, EventArgs e)
      {
         StartRecord();
      }
      /// <summary>
      /// Старт записи.
      /// </summary>
      public virtual void StartRecord()
      {
         DateTime start = DateTime.Now;
         lock (operationLock)
         {
            log.DebugFormat(LogMessages.DR_StartRecord, sourceId, State, (DateTime.Now - start).ToString("c"));
            // Already recording means nothing to do. From Stopped, the manager and thread are
            // created. From Stoping, switching back to Recording is enough, because the work
            // thread sees it in its stop branch and continues.
            if (State == RecorderState.Recording) return;
            if (State == RecorderState.Stopped)
            {
               State = RecorderState.Recording;
               try
               {
                  CreateTaskIOManager();
                  // A null manager means CreateTaskIOManager swallowed a fatal creation error.
                  if (taskIOManager == null)
                     throw new StartRecordFatalException(sourceId, null);
                  CreateWorkThread();
               }
               catch
               {
                  // On any failure the manager is destroyed and the state returns to Stopped
                  // before rethrowing.
                  DestroyTaskIOManager();
                  State = RecorderState.Stopped;
                  throw;
               }
            }
            else if (State == RecorderState.Stoping)
               State = RecorderState.Recording;
            // Setting the event wakes a pending stop task, which then sees that the state is no
            // longer Stoping and returns.
            operationResetEvent.Set();
         }
      }

      /// <summary>
      /// Останов записи.
      /// </summary>
      public void StopRecord(object sender, StopRecordEventArgs e)
      {
         StopRecord(e.StopRecordType);
      }
      /// <summary>
      /// Останов записи.
      /// </summary>
      public void StopRecord(StopRecordType param)
      {
         DateTime start = DateTime.Now;
         lock (operationLock)
         {
            log.DebugFormat(LogMessages.DR_StopRecord, sourceId, State, lastWrittenVideoFrameTime, (DateTime.Now - start).ToString("c"));
            // The flag is set even when not recording. A second call with SuddenStop while
            // already stopping cuts the post-buffer short.
            if (param == StopRecordType.SuddenStop)
               isNeedForciblyStop = true;
            if (State != RecorderState.Recording)
               return;
            // The post-buffer is measured from the last written video frame, not from the current
            // time.
            startStoppingTime = lastWrittenVideoFrameTime;
            // Resetting the event makes the stop task wait for the work thread.
            operationResetEvent.Reset();
            State = RecorderState.Stoping;
         }

         // The rest of the stop runs on the thread pool, so StopRecord returns at once.
         Task.Factory.StartNew(() =>
         {
            lock (operationLock)
            {
               // A StartRecord that ran before this task cancels the stop.
               if (State != RecorderState.Stoping)
               {
                  log.DebugFormat(LogMessages.DR_CancelStopRecord, 1, sourceId, (DateTime.Now - start).ToString("c"));
                  return;
               }
            }

            // Дать рабочему потоку записи завершиться.
            // The work thread sets the event when it ends or when recording is resumed. After 60 s
            // without a signal, the thread is destroyed anyway.
            operationResetEvent.Wait(60 * 1000); //1 min
            
            lock (operationLock)
            {
               if (State != RecorderState.Stoping)
               {
                  log.DebugFormat(LogMessages.DR_CancelStopRecord, 2, sourceId, (DateTime.Now - start).ToString("c"));
                  return;
               }
               // DestroyWorkThread joins for 500 ms and then aborts. The work thread also takes
               // operationLock, so if it is waiting for that lock it is aborted.
               DestroyWorkThread();

               // Stopped is set only after the thread is gone, and then the manager is disposed
               // under the same lock.
               State = RecorderState.Stopped;
               // Destruct Task IO manager.
               DestroyTaskIOManager();
            }
         });
      }

      /// <summary>
      /// Случается после получения от источника видеокадров потока с характеристиками видео-аудиопотока.
      /// </summary>
      /// <param name="sender">Отправитель.</param>
      /// <param name="args">Характеристики видео-аудиопотока.</param>
      public void AudioVideoStreamParametersReceived(object sender, AudioVideoStreamParametersEventArgs args)
      {
         // The parameters are stored for later opens. If a file is already open without a second
         // audio stream, the stream is created at once on the caller's thread.
         avStreamParameters = args.Parameters;
         if (IsCurrentFileOpened() && !IsCurrentFileProcessing() && optionalAudioStreamItem == -1)
            optionalAudioStreamItem = fileRecorder.CreateOptionalAudioStream(currentFile, avStreamParameters.Value);
      }

      /// <summary>
      /// Освобождает ресурсы занятые объектом.
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      protected bool isDisposed;

      /// <summary>
      /// Освобождает ресурсы занятые объектом.
      /// </summary>
      /// <param name="disposing"><b>True</b> - для обычного расхода ресурсов, <b>False</b> - для финализации.</param>
      protected virtual void Dispose(bool disposing)
      {
         // The flag makes repeated Dispose calls and the finalizer do nothing after the first run.
         if (isDisposed) return;
         isDisposed = true;

         #region Убить доступ для записи к кадрам из кадрового буфера.
         try
         {
            // Frame-buffer errors are ignored so the rest of the cleanup still runs.
            SendStopToFrameBuffer();
         }
         catch
         { }
         #endregion

         #region Убить рабочий поток.
         try
         {
            // The lock keeps this from interleaving with StartRecord or the stop task while the
            // thread is joined or aborted.
            lock (operationLock)
            {
               DestroyWorkThread();
            }
         }
         catch
         { }
         #endregion

         // Only an explicit Dispose closes the file and disposes fileRecorder. The finalizer path
         // skips both.
         if (disposing)
         {
            #region Закрыть текущий файл записи и обнулить регистрационную запись.
            try
            {
               if (IsCurrentFileOpened() || IsCurrentFileFailed())
               {
                  // As on stop, a single close failure gives up, and RegulateTaskIO waits for and
                  // handles the close.
                  attemptCloseFile = maxAttemptsCloseFile;
                  CloseFile(lastWrittenVideoFrameTime);

                  RegulateTaskIO(true, true);
               }
            }
            catch
            { }
            #endregion

            // fileRecorder is disposed through the IDisposable cast, and any failure is swallowed.
            try
            {
               ((IDisposable)fileRecorder).Dispose();
            }
            catch
            { }
         }

         #region Уничтожить управляющий объект IO.
         try
         {
            // The IO manager is destroyed on both the Dispose and finalizer paths.
            DestroyTaskIOManager();
         }
         catch
         { }
         #endregion
      }

      /// <summary>
      /// Возвращает строковое представление объекта.
      /// </summary>
      public override string ToString()
      {
         // Identifies the recorder by source and directory.
         return String.Format("{0} ({1})", sourceId.ToString(), RecordSettings.DirectoryPath);
      }

      /// <summary>
      /// Освобождает ресурсы занятые объектом.
      /// </summary>
      ~DirectoryRecorder()
      {
         // Runs the cleanup without closing the file or disposing fileRecorder.
         Dispose(false);
      }

      #endregion
   }
}
