namespace Peldatro.RecordFileStream
{
  using Peldatro.AudioVideoFormats;
  using Peldatro.CameraStream;
  using Peldatro.RecordFileStreamBase;
  using log4net;
  using Microsoft.ApplicationBlocks.ExceptionManagement;
  using System;
  using System.IO;
  using System.Linq;
  using System.Threading;

  public abstract class FrameStreamNetwork : Peldatro.RecordFileStreamBase.FrameStream
  {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
      typeof(Peldatro.RecordFileStream.FrameStreamNetwork));

    /// <summary>
    /// сообщает об окончании загрузки всего файла.
    /// </summary>
    public event Peldatro.RecordFileStreamBase.LoadCompleteDelegate LoadComplete;

    /// <summary>
    /// аргументы события изменения прогресса загрузки файла
    /// </summary>
    public class LoadProgressChangedArgs : System.EventArgs
    {
      /// <summary>
      /// загруженные данные
      /// </summary>
      public long DownloadedBytes { get; private set; }

      /// <summary>
      /// конструктор по-умолчанию
      /// </summary>
      /// <param name="downloadedBytes">загруженные данные</param>
      public LoadProgressChangedArgs(long downloadedBytes)
      {
        this.DownloadedBytes = downloadedBytes;
      }
    }

    /// <summary>
    /// событие изменения прогресса загрузки файла
    /// </summary>
    public event System.EventHandler<LoadProgressChangedArgs> LoadProgressChanged;

    /// <summary>
    /// метод, вызываемый при необходимости вызова события LoadProgressChanged - изменения прогресса загрузки файла
    /// </summary>
    protected void OnLoadProgressChanged(LoadProgressChangedArgs args)
    {
      // создаем локальную копию события во избежании ошибок многопоточного доступа
      System.EventHandler<LoadProgressChangedArgs> handler = this.LoadProgressChanged;
      if (null != handler)
      {
        // обрабатываем действия подписчиков обработки данного события
        // чтобы не допустить исключения при выполнении действий подписчиков 
        // - каждый обработчик вызываем отдельно
        foreach (System.EventHandler<LoadProgressChangedArgs> invocationHandler in handler.GetInvocationList())
        {
          try
          {
            // вызываем обработчик события LoadProgressChanged
            invocationHandler(this, args);
          }
          catch (Exception ex)
          {
            // ошибка в действиях обработчика события
            ExceptionManager.Publish(new OnLoadProgressChangedSubscriberException(
              this.FileFullName, ex));
          }
        }
      }
    }

    #region Variables
    /// <summary>
    /// полное имя файла
    /// </summary>
    protected string fileFullName = "";
    
    /// <summary>
    /// внутренняя файловая система
    /// </summary>
    protected Peldatro.RecordFileStreamBase.IFrameStream internalFrameStream;

    /// <summary>
    /// имя временной копии файла на хранилище - как на локальном диске фреймворка или на удаленном источнике видеоданных
    /// для воспроизведения файла в процессе загрузки
    /// </summary>
    protected string tmpFileName = "";

    /// <summary>
    /// обработка окончания загрузки копии удаленного файла
    /// </summary>
    protected System.Threading.WaitHandle tmpFileLoadingEvent;

    /// <summary>
    /// токен для сигнализации об удалении объекта
    /// </summary>
    protected System.Threading.CancellationTokenSource loadFileTokenSource;

    /// <summary>
    /// таймаут загрузки файла с сервера - по-умолчанию 60 секунд
    /// </summary>
    protected int downloadFileTimeout = 60000;

    /// <summary>
    /// таймаут ожидания внутреннего потока воспроизведения - по-умолчанию 3 секунды
    /// </summary>
    protected int nativeStreamSwapTimeout = 3000;

    /// <summary>
    /// таймаут ожидания первичного открытия потока
    /// </summary>
    protected int initialOpenTimeout = 60;
    #endregion

    #region Properties

    /// <summary>
    /// полное имя файла
    /// </summary>
    public override string FileFullName
    {
      get
      {
        // Falls back to the base name when the constructor was given an empty name.
        return string.IsNullOrEmpty(this.fileFullName) ? base.FileFullName : this.fileFullName;
      }
    }

    /// <summary>
    /// размер файла для сохранения
    /// </summary>
    protected long fileLength;

    /// <summary>
    /// имя временного файла
    /// </summary>
    public string TmpFileName
    {
      get
      {
        return this.tmpFileName;
      }
    }

    /// <summary>
    /// признак, что полная загрузка на диск фреймворка отключается в пользу сессии воспроизведения видеоданных,
    /// загруженных с источника видеоданных. В этом случае уменьшается время между нажатием на воспроизведение 
    /// и запуском воспроизведения, что позволяет повысить интерактивность интерфейса.
    /// Частичную загрузку (callback out) полезно отключать, когда совершенно точно ожидаемое значение воспроизводимых данных 
    /// ограничено небольшим периодом (к примеру, 30 секунд).
    /// Если частичная загрузка отключена, то происходит ожидание загрузки всего файла, которую можно контролировать
    /// по событию LoadProgressChanged
    /// Если частичная загрузка включена, то надо попытаться воспроизвести часть файла, потом 
    /// полную копию файла удалить
    /// </summary>
    public bool IsHalfLoadingDisabled { get; set; }

    /// <summary>
    /// данные успешно загружены с сервера
    /// </summary>
    public virtual bool IsLoaded
    {
      get;
      protected set;
    }

    /// <summary>
    /// файл в процессе загрузки
    /// </summary>
    public bool IsLoading
    {
      get
      {
        // A zero-timeout WaitOne only tests the signal: a loading event that is not signalled
        // means the download is still running. With no event there is no loading.
        return null != this.tmpFileLoadingEvent ? !this.tmpFileLoadingEvent.WaitOne(0) : false;
      }
    }
    #endregion

    #region [.Stream proxy.]
    /// <summary>
    /// видеоформат потока
    /// </summary>
    public override StreamFormat VideoFormat
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.VideoFormat : 0; }
    }

    /// <summary>
    /// аудиоформат потока
    /// </summary>
    public override StreamFormat AudioFormat
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.AudioFormat : 0; }
    }

    /// <summary>
    /// разрешение видеокадра
    /// </summary>
    public override VideoResolution Resolution
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.Resolution : new VideoResolution(); }
    }

    /// <summary>
    /// ширина видеокадра
    /// </summary>
    public override int VideoFrameWidth
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.VideoFrameWidth : 0; }
    }

    /// <summary>
    /// высота видеокадра
    /// </summary>
    public override int VideoFrameHeight
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.VideoFrameHeight : 0; }
    }

    /// <summary>
    /// частота кадров записи
    /// </summary>
    public override int VideoFrameRate
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.VideoFrameRate : 0; }
    }

    /// <summary>
    /// количество видеокадров вдоль всего файла
    /// </summary>
    public override int VideoFramesTotalCount
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.VideoFramesTotalCount : 0; }
    }

    /// <summary>
    /// информация об аудиоформате (если есть)
    /// </summary>
    public override WaveFormatEx WaveFormat
    {
      get
      {
        return null != this.internalFrameStream ? this.internalFrameStream.WaveFormat : null;
      }
    }

    /// <summary>
    /// размер файла
    /// </summary>
    public override long TotalBytes
    {
      get { return this.fileLength; }
    }
    #endregion

    /// <summary>
    /// сколько данных успешно загружено
    /// </summary>
    public long DownloadedBytes
    {
      get { return this.downloadedBytes; }
      protected set { this.downloadedBytes = value; }
    }
    protected long downloadedBytes;

    /// <summary>
    /// текущая позиция проигрывания файла
    /// </summary>
    public override long StreamPosition
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.StreamPosition : -1; }
      set { if (null != this.internalFrameStream) this.internalFrameStream.StreamPosition = value; }
    }

    /// <summary>
    /// текущее время воспроизведения файла
    /// </summary>
    public override System.DateTime StreamTime
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.StreamTime : DateTime.MinValue; }
    }

    /// <summary>
    /// время первого кадра
    /// </summary>
    public override DateTime FirstFrameTime
    {
      // Before an inner stream exists, the registration time from the constructor is returned and
      // stored locally; afterwards both the getter and the setter forward to the inner stream.
      get { return null != this.internalFrameStream ? this.internalFrameStream.FirstFrameTime : this.firstFrameTime; }
      set { if (null != this.internalFrameStream) this.internalFrameStream.FirstFrameTime = value; else this.firstFrameTime = value; }
    }

    /// <summary>
    /// время последнего кадра
    /// </summary>
    public override DateTime LastFrameTime
    {
      get { return null != this.internalFrameStream ? this.internalFrameStream.LastFrameTime : this.lastFrameTime; }
    }

    /// <summary>
    /// конструктор по-умолчанию
    /// </summary>
    /// <param name="fileName">имя файла для потокового чтения кадров</param>
    public FrameStreamNetwork(string fileName)
      : this(fileName, System.DateTime.MinValue)
    {
    }

    /// <summary>
    /// конструктор
    /// </summary>
    /// <param name="fileName">имя файла для потокового чтения кадров</param>
    /// <param name="fileRegistrationTime">время регистрации файла</param>
    public FrameStreamNetwork(string fileName, DateTime fileRegistrationTime)
    {
      this.firstFrameTime = fileRegistrationTime;
      this.fileFullName = fileName;
      this.FileName = fileName;

      deviceName = System.IO.Path.GetFileNameWithoutExtension(this.fileFullName);
    }

    /// <summary>
    /// открывается файл для чтения
    /// </summary>
    /// <remarks>
    /// если указано сохранение в локальный каталог, то файл загружается в него, полный путь сохранения в FullFileName
    /// </remarks>
    public override void Open()
    {
      if (this.IsOpen)
        return;

      try
      {
        if (string.IsNullOrEmpty(this.fileFullName))
          throw new VideoSource.SourceNameParseException("");

        System.DateTime dtBeginTime = System.DateTime.Now;

        // читаем 0.5метровое содержимое начала файла и заполняем инфо
        this.BeginLoad();

        // With partial loading disabled, opening blocks with no time limit until the whole copy is
        // loaded, and returns without opening if the download did not complete.
        if (this.IsHalfLoadingDisabled && null != this.tmpFileLoadingEvent)
        {
          this.tmpFileLoadingEvent.WaitOne(-1);

          if (!this.IsLoaded)
            return;
        }
        else
        {
          // With partial loading allowed, playback is tried on the part already downloaded once a
          // short preload wait has passed.
          if (!this.IsLoaded)
          {
            this.WaitForPreload();
          }
        }

        Exception exThrow = null;

        // более точное определение формата видеопотока
        while (!IsDisposed && (this.IsLoading || this.IsLoaded)
          && (System.DateTime.Now - dtBeginTime).TotalSeconds < this.initialOpenTimeout)
        {
          try
          {
            System.DateTime dtOpenBeginTime = System.DateTime.Now;
            this.CreateInternalFrameStream();

            if (null != this.internalFrameStream)
            {
              lock (this.InternalDisposeLockObject)
              {
                if (!this.IsDisposed)
                {
                  this.internalFrameStream.Open();
                  if (0 == this.duration)
                    this.duration = this.internalFrameStream.Duration;
                }
              }

              // When a registration time was given, the stream counts as open only once a first
              // intra frame can be read; otherwise the partial copy is thrown away and rebuilt on
              // the next pass, because more data may have arrived by then.
              if (this.firstFrameTime != System.DateTime.MinValue)
              {
                lock (this.InternalDisposeLockObject)
                {
                  if (!this.IsDisposed)
                  {
                    using (RawFrame frame = this.internalFrameStream.GetFrameBlank())
                    {
                      if (this.internalFrameStream.GetFirstIntraFrame(frame))
                      {
                        this.isOpen = true;
                        exThrow = null;
                        break;
                      }
                    }

                    this.internalFrameStream.Dispose();
                    this.internalFrameStream = null;
                  }
                }

                // Paces retries to roughly one every 100 ms, with at least 5 ms of sleep; for
                // example, an attempt that took 30 ms sleeps 70 ms, and one that took 200 ms
                // sleeps 5 ms.
                System.Threading.Thread.Sleep(Math.Max(5, 100 - (int)System.DateTime.Now.Subtract(dtOpenBeginTime).TotalMilliseconds));
              } // if (this.firstFrameTime != System.DateTime.MinValue)
              else if (!this.IsDisposed)
              {
                this.isOpen = true;
                exThrow = null;
                break;
              }
            } // if (null != this.internalFrameStream)
          }
          catch (ThreadAbortException)
          {
            break;
          }
          catch (Exception exOpen)
          {
            exThrow = exOpen;
            if (null != this.internalFrameStream)
            {
              try
              {
                this.internalFrameStream.Dispose();
              }
              catch (ThreadAbortException)
              {
                return;
              }
              catch
              { }
              finally
              {
                this.internalFrameStream = null;
              }
            }
          }
          finally
          {
            this.OperationStatistic.OpenStreamDuration = System.DateTime.Now - dtBeginTime;
          }
        }

        // OpenStreamDuration is updated in the finally block of every pass, so reaching the time
        // limit here means the loop ran out of time rather than succeeding; the last open error,
        // if any, is kept as the inner exception.
        if (this.OperationStatistic.OpenStreamDuration.TotalSeconds >= this.initialOpenTimeout)
        {
          if (null == exThrow)
            throw new OpenFileTimeoutException(this.FileFullName);
          else
            throw new OpenFileTimeoutException(this.FileFullName, exThrow);
        }

        if (null != exThrow)
          throw exThrow;

        // The loop can also end because loading stopped or the object was disposed, without any
        // inner stream being created; that case is reported separately from a timeout.
        if (null == this.internalFrameStream)
          throw new TmpFileStreamOpenException(this.FileFullName, this.GetType().Name);

        if (log.IsDebugEnabled)
          log.Debug(string.Format(Messages.Log_OpenFile, this.FileFullName, this.OperationStatistic.OpenStreamDuration.ToString("c")));
      }
      catch (ThreadAbortException)
      {
      }
      catch (Exception ex)
      {
        VideoSource.FileOpeningException exOpening = new VideoSource.FileOpeningException(this.FileFullName, ex);

        this.OnError(new FrameStreamErrorArgs(exOpening));

        throw exOpening;
      }
    }

    /// <summary>
    /// перезагрузка файла на диск фреймворка
    /// </summary>
    public abstract void BeginLoad();

    /// <summary>
    /// ожидать выполнения предварительной загрузки файла
    /// </summary>
    protected virtual void WaitForPreload()
    {
      System.Threading.Thread.Sleep(100);
    }

    /// <summary>
    /// создание внутреннего потока воспроизведения. основной метод, вокруг через который анимируется вокруг поток,
    /// загружаемый по сети
    /// </summary>
    protected virtual void CreateInternalFrameStream()
    {
      // The FileInfo is created lazily from the temporary copy and reused on later retries; if
      // there is no temporary name yet, no inner stream is created.
      if (null == this.fileInfo && !string.IsNullOrEmpty(this.tmpFileName))
        this.fileInfo = new System.IO.FileInfo(this.tmpFileName);

      lock (this.InternalDisposeLockObject)
      {
        if (!this.IsDisposed)
        {
          if (null != this.fileInfo)
          {
            this.internalFrameStream = SourceStream.CreateFrameStream(
              this.fileInfo, this.firstFrameTime, false);

            this.internalFrameStream.GotFirstIntraFrame +=
              new System.EventHandler(this.internalFrameStream_GotFirstIntraFrame);

            // Tells the inner stream that its file may still grow, so it does not treat the
            // current end of the data as the end of the recording.
            this.internalFrameStream.IsFileComplete = false;
          }
        }
      }
    }

    private void internalFrameStream_GotFirstIntraFrame(object sender, System.EventArgs e)
    {
      this.OnGotFirstIntraFrame();
    }

    /// <summary>
    /// событие окончания загрузки файла
    /// </summary>
    /// <param name="downloadedBytes">успешно загруженное количество данных</param>
    protected virtual void OnLoadComplete(long downloadedBytes)
    {
      bool isDebug = false;
      this.downloadedBytes = downloadedBytes;

      // The load counts as complete only when exactly TotalBytes were received; a short or empty
      // download leaves IsLoaded false, and an empty one is not logged.
      if (downloadedBytes == this.TotalBytes)
      {
        this.IsLoaded = true;

        if (log.IsDebugEnabled)
        {
          log.Debug(string.Format(Messages.Log_FileLoadSuccessful, FileFullName, downloadedBytes));
          isDebug = true;
        }
      }
      else if (downloadedBytes > 0)
      {
        // загружено больше нуля, но заголовок файла неверный или внутренняя ошибка

        if (log.IsErrorEnabled)
          log.Error(string.Format(Messages.Log_FileLoadTermination,
            fileFullName, downloadedBytes, TotalBytes, ip));

        // isDebug is set whenever something was logged for this load, whether success or error,
        // and is passed on to LoadComplete subscribers.
        isDebug = true;
      }

      // Unlike OnLoadProgressChanged, all subscribers run as one call, so an exception in one
      // handler skips the handlers after it.
      if (null != this.LoadComplete)
      {
        // для обработки окончания загрузки файла
        try
        {
          this.LoadComplete(this, new LoadCompleteEventArgs(this.FileFullName, this.TotalBytes, downloadedBytes, isDebug));
        }
        catch (ThreadAbortException)
        {
          // нормальное завершение потока 
        }
        catch (Exception ex)
        {
          // ошибка в действиях обработчика события
          ExceptionManager.Publish(new OnLoadCompleteSubscriberException(
            this.FileFullName, ex));
        }
      }
    }

    #region [. Кадры .]
    /// <summary>
    /// получение первого кадра файла указанного типа
    /// </summary>
    /// <param name="frame">буфер для заполнения результата - кадр</param>
    /// <param name="type">тип кадра</param>
    public override bool GetFirstFrame(RawFrame frame, FrameType type)
    {
      return (null != this.internalFrameStream && this.internalFrameStream.GetFirstFrame(frame, type));
    }

    /// <summary>
    /// получить позицию ближайшего ключевого к запрошенному времени
    /// </summary>
    /// <param name="wantedDateTime">запрошенное время</param>
    /// <param name="type">тип сравнения</param>
    /// <returns>позиция файла</returns>
    public override long GetNearIntraPosition(DateTime wantedDateTime, VideoSource.PositionSeekType type)
    {
      if (null != this.internalFrameStream)
      {
        long pos = -1;
        int nTryCount = 0;

        while (!IsDisposed && -1 == pos)
        {
          if (++nTryCount > 3)
            break;

          long posSaved = this.internalFrameStream.StreamPosition;
          pos = this.internalFrameStream.GetNearIntraPosition(wantedDateTime, type);

          // A failed seek is retried only while the copy is still being downloaded; once loading
          // is complete or has stopped, a miss is final. At most three tries are made, each
          // waiting up to nativeStreamSwapTimeout for loading to finish.
          if (-1 != pos || this.IsLoaded || !this.IsLoading)
            break; // exit while

          // Restores the position lost by the failed search so the next try starts from the same
          // place.
          this.internalFrameStream.StreamPosition = posSaved;

          if (log.IsInfoEnabled)
            log.InfoFormat(Messages.Log_SwapNativeStreamWaiting, this.FileFullName,
              (this.nativeStreamSwapTimeout / 1000));

          // tmpFileLoadingEvent is used here without a null check; IsLoading is true only when it
          // is set, so the break above keeps this line from being reached with a null event.
          this.tmpFileLoadingEvent.WaitOne(this.nativeStreamSwapTimeout);
        } // while (pos == -1)

        // The search runs once more after the loop, so the result reflects any data that arrived
        // during the last wait.
        return this.internalFrameStream.GetNearIntraPosition(wantedDateTime, type);
      }

      return -1;
    }

    /// <summary>
    /// получить кадр по заданной позиции - тип такого же, как в предыдущий раз
    /// </summary>
    /// <param name="position">позиция кадра</param>
    /// <param name="frame">буфер для заполнения результата - кадра</param>
    public override bool GetFrame(long position, RawFrame frame)
    {
      if (null != this.internalFrameStream)
      {
        bool bSuccessed = this.internalFrameStream.GetFrame(position, frame);

        if (bSuccessed)
        {
          frame.DeviceName = this.DeviceName;
          frame.FileFullName = this.FileFullName;
        }

        return bSuccessed;
      }

      return false;
    }

    /// <summary>
    /// получение следующего кадра - текущая позиция сместится на друой кадр следующего типа
    /// </summary>
    /// <param name="frame">буфер для заполнения результата - кадр</param>
    /// <param name="type">тип кадра</param>
    public override bool GetNextFrame(RawFrame frame, FrameType type)
    {
      if (null != this.internalFrameStream)
      {
        bool ret = false;
        int nTryCount = 0;

        while (!IsDisposed && !ret)
        {
          if (++nTryCount > 3)
            break;

          long posSaved = this.internalFrameStream.StreamPosition;
          ret = this.internalFrameStream.GetNextFrame(frame, type);

          // Same retry rule as the seek: only a read that failed while the download is still
          // running is retried, up to three times.
          if (ret || this.IsLoaded || !this.IsLoading)
            break; // exit while

          // Rewinds to the saved position so the frame that failed to read is requested again
          // instead of being skipped.
          this.internalFrameStream.StreamPosition = posSaved;

          if (log.IsInfoEnabled)
            log.InfoFormat(Messages.Log_SwapNativeStreamWaiting, this.FileFullName,
              (this.nativeStreamSwapTimeout / 1000));

          if (null != this.tmpFileLoadingEvent)
            this.tmpFileLoadingEvent.WaitOne(this.nativeStreamSwapTimeout);
        }

        // Device and file names are stamped on the frame only on success, so a failed read leaves
        // the caller's buffer as it was.
        if (ret)
        {
          frame.DeviceName = this.DeviceName;
          frame.FileFullName = this.FileFullName;
        }

        return ret;
      }

      return false;
    }

    /// <summary>
    /// создает пустой буфер, достаточный для чтения кадра из потока
    /// </summary>
    /// <returns>буфер кадра для чтения с установленными параметрами потока источника видеоданных</returns>
    public override RawFrame GetFrameBlank()
    {
      return this.internalFrameStream != null ? this.internalFrameStream.GetFrameBlank() : null;
    }

    /// <summary>
    /// получить данные о битрейтах кадров
    /// </summary>
    public override FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
    {
      if (null != this.internalFrameStream)
        return this.internalFrameStream.GetFrameStatistic();

      return null;
    }
    #endregion

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (disposing)
      {
        lock (this.InternalDisposeLockObject)
        {
          // Cancelling first signals the download to stop, so that the wait on the loading event
          // below can finish instead of running for the whole timeout.
          this.loadFileTokenSource?.Cancel();

          if (null != this.internalFrameStream)
          {
            try
            {
              this.internalFrameStream?.Dispose();
            }
            catch (ThreadAbortException)
            {
            }
            catch (FrameStreamDisposeException fsdEx)
            {
              Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(fsdEx);
            }
            catch (Exception ex)
            {
              Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new FrameStreamDisposeException(this.GetType().Name, this.FileFullName, ex));
            }
            finally
            {
              this.internalFrameStream = null;
            }
          }

          // удаление временно скачанного файла на диске фреймворка
          try
          {
            // The temporary copy is deleted only after the download has signalled completion,
            // waiting at most downloadFileTimeout plus one second (61 s by default). With no
            // loading event it is deleted straight away, and on a timeout it is kept and the
            // failure is published.
            if (this.tmpFileLoadingEvent?.WaitOne(this.downloadFileTimeout + 1000) ?? true)
            {
              if (!string.IsNullOrEmpty(this.tmpFileName))
              {
                System.IO.File.Delete(this.tmpFileName);

                if (log.IsDebugEnabled)
                  log.DebugFormat(Messages.Log_DeleteTmpFileCopy, this.FileFullName, this.tmpFileName);
              }
            }
            else
            {
              // очень долгое ожидание освобождения ресурсов - скорее всего что-то зависло - запись о таком в журнал
              throw new TmpFileCopyDeleteTimeoutException(
                this.FileFullName, this.GetType().Name);
            }
          }
          catch (ThreadAbortException)
          {
            // нормальное закрытие потока с разностью на время ожидания операций в нём
          }
          catch (Exception ex)
          {
            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new TmpFileCopyDeleteException(
              this.FileFullName, this.GetType().Name, ex));
          }
          finally
          {
            // The name is cleared even when deletion fails, so a second dispose does not try to
            // delete the file again.
            this.tmpFileName = "";
          }
        }
      }
    }
  }
}
