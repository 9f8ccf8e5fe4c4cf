/*
 * An abstract base for a background listener bound to one device connection. Start runs the
 * subclass's WorkerThread on a new thread, Stop joins the thread or aborts it, and Dispose stops
 * it and marks the object finished. Before acting, each of these commands raises CausedCommand,
 * and any subscriber can cancel it. Every log line carries the device description and the current
 * thread id. IsAllowedToPublishException limits how often repeated exceptions are reported.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

using log4net;

using VideoSource;

namespace Peldatro.MotionDetection
{
  public abstract class AlarmListener : IAlarmListener, IDisposable
  {
    #region Support types

    /// <summary>
    /// Length in seconds of the window in which repeats of the same exception type are suppressed
    /// by IsAllowedToPublishException.
    /// </summary>
    protected const int intervalOfPublishException = 60;

    #endregion


    #region Variables

    protected static readonly ILog log = LogManager.GetLogger(typeof(AlarmListener));

    protected Exception lastWorkException;
    /// <summary>
    /// Starts at MinValue, so the first span measured against it is far beyond the interval.
    /// </summary>
    protected DateTime lastWorkExceptionTime = DateTime.MinValue;

    protected ConString conString;
    protected IRequestTimeout requestTimeout;
    protected string deviceDescriptionString;

    protected bool isDisposed;
    protected bool isRunning;

    protected Thread thread;

    /// <summary>
    /// Backing delegate for CausedCommand, read once per call in callEventCausedCommand.
    /// </summary>
    protected CommandListenerCausedHandler causedCommand;

    #endregion


    #region Events

    public virtual event CommandListenerCausedHandler CausedCommand
    {
      // Synchronized on an instance accessor locks on this, the same lock Start, Stop and Dispose
      // take.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        // Removing before adding keeps the handler registered once, so adding the same handler
        // twice has no extra effect.
        causedCommand -= value;
        causedCommand += value;

        if (log.IsDebugEnabled)
          PublishLogFormat(0, Messages.Log_SubscribeToEvent, "CausedCommand", value.Method.Name);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        causedCommand -= value;

        if (log.IsDebugEnabled)
          PublishLogFormat(0, Messages.Log_UnSubscribeToEvent, "CausedCommand", value.Method.Name);
      }
    }

    #endregion


    #region Properties

    public virtual bool IsRunning
    {
      get { return isRunning; }
    }

    public virtual bool IsDisposed
    {
      get { return isDisposed; }
    }

    #endregion

    
    public AlarmListener(ConString conString, IRequestTimeout requestTimeout)
    {
      if (conString == null)
        throw new ArgumentNullException("conString");

      if (requestTimeout == null)
        throw new ArgumentNullException("requestTimeout");

      // Copies are kept so later changes to the caller's objects do not affect this listener.
      this.conString = (ConString)conString.Clone();
      this.requestTimeout = (IRequestTimeout)requestTimeout.Clone();

      // Produces text such as "ip:port(channel)", which is used in the thread name and in every
      // log line.
      deviceDescriptionString = GetDeviceDescriptionString(conString);
    }


    #region Support methods

    private void createThread()
    {
      thread = new Thread(WorkerThread);
      thread.Name = string.Format(@"{0} - {1}", GetType().Name, deviceDescriptionString);
      // The worker thread takes the application culture instead of the default culture.
      thread.CurrentCulture = thread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
      thread.Start();

      if (log.IsInfoEnabled)
        PublishLogFormat(1, Messages.Log_StartThreadAlarmListener, thread.ManagedThreadId);
    }

    private void killThread()
    {
      // A thread that was never started is not joined. Otherwise the code waits up to 2000 ms and
      // aborts the thread if it has not ended.
      if ((thread.ThreadState != ThreadState.Unstarted) && !thread.Join(2000))
      {
        thread.Abort();

        if (log.IsWarnEnabled)
          PublishLogFormat(2, Messages.Log_AbortThreadAlarmListener, thread.ManagedThreadId);
      }
      else
      {
        if (log.IsInfoEnabled)
          PublishLogFormat(1, Messages.Log_StopThreadAlarmListener, thread.ManagedThreadId);
      }

      // Clearing the field lets Start create a new thread, because Start refuses while a thread
      // exists.
      thread = null;
    }

    private bool callEventCausedCommand(CommandStatus status)
    {
      CommandListenerCausedHandler handler = causedCommand;

      if (handler != null)
      {
        CancelEventArgs args = new CancelEventArgs();
        // Every subscriber receives the same args object, so the Cancel value left by the last
        // handler decides the result.
        handler(this, status, args);
        return args.Cancel;
      }

      // With no subscribers the command is never cancelled.
      return default(bool);
    }

    protected string GetDeviceDescriptionString(ConString value)
    {
      string name = "empty";

      if (value != null)
        name = string.Format(@"{0}:{1}({2})", value.ip, value.port, value.channel);

      return name;
    }

    protected void PublishLog(byte level, string message, Exception exception)
    {
      string messageForLog = generateMessageForLog(message);

      // Levels 0 to 4 map to Debug, Info, Warn, Error and Fatal. Any other value logs nothing.
      if (level == 0)
        log.Debug(messageForLog, exception);
      if (level == 1)
        log.Info(messageForLog, exception);
      if (level == 2)
        log.Warn(messageForLog, exception);
      if (level == 3)
        log.Error(messageForLog, exception);
      if (level == 4)
        log.Fatal(messageForLog, exception);
    }

    protected void PublishLogFormat(byte level, string format, params object[] args)
    {
      string messageForLog = generateMessageForLog(string.Format(format, args));

      if (level == 0)
        log.DebugFormat(messageForLog);
      if (level == 1)
        log.InfoFormat(messageForLog);
      if (level == 2)
        log.WarnFormat(messageForLog);
      if (level == 3)
        log.ErrorFormat(messageForLog);
      if (level == 4)
        log.FatalFormat(messageForLog);
    }


    private string generateMessageForLog(string message)
    {
      // Example: message "x" on thread 7 becomes "[description][7]: x".
      return string.Format(@"[{0}][{1}]: {2}", deviceDescriptionString, Thread.CurrentThread.ManagedThreadId, message);
    }

    protected virtual bool IsAllowedToPublishException(Exception exception)
    {
      DateTime now = DateTime.Now;
      // Example: an exception of the same type at 0 s is published, at 30 s it is suppressed, and
      // at 61 s it is published again. A suppressed call leaves the timestamp unchanged.
      TimeSpan span = now.Subtract(lastWorkExceptionTime);

      if ((lastWorkException == null) || (lastWorkException.GetType() != exception.GetType()) || (span.TotalSeconds > intervalOfPublishException))
      {
        lastWorkExceptionTime = now;
        lastWorkException = exception;

        return true;
      }

      return false;
    }

    #endregion


    #region Public methods

    public virtual void Start()
    {
      if (log.IsDebugEnabled)
        PublishLogFormat(0, Messages.Log_BeginMethod, "Start");

      lock (this)
      {
        // The event fires before the state checks, so subscribers are notified even when the start
        // would be refused anyway.
        bool cancelled = callEventCausedCommand(CommandStatus.Start);

        if (isDisposed || (thread != null) || cancelled)
        {
          if (log.IsInfoEnabled)
            PublishLogFormat(1, Messages.Log_CancelOperation, Messages.Log_CancelStartOperation);

          if (log.IsDebugEnabled)
            PublishLogFormat(0, Messages.Log_EndMethod, "Start");

          return;
        }

        // The flag is set before the thread is created, so it already reads true when the worker
        // begins.
        isRunning = true;

        createThread();
      }

      if (log.IsDebugEnabled)
        PublishLogFormat(0, Messages.Log_EndMethod, "Start");
    }

    public virtual void Stop()
    {
      if (log.IsDebugEnabled)
        PublishLogFormat(0, Messages.Log_BeginMethod, "Stop");

      lock (this)
      {
        bool cancelled = callEventCausedCommand(CommandStatus.Stop);
        
        if (isDisposed || (thread == null) || cancelled)
        {
          if (log.IsInfoEnabled)
            PublishLogFormat(1, Messages.Log_CancelOperation, Messages.Log_CancelStopOperation);

          if (log.IsDebugEnabled)
            PublishLogFormat(0, Messages.Log_EndMethod, "Stop");

          return;
        }

        // The flag is cleared before killThread, so it reads false while the join waits.
        isRunning = false;

        killThread();
      }

      if (log.IsDebugEnabled)
        PublishLogFormat(0, Messages.Log_EndMethod, "Stop");
    }

    public void Dispose()
    {
      if (Dispose(true))
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns true only when this call actually disposed the object. Dispose() suppresses
    /// finalization only in that case, so after a cancelled Dispose the finalizer still runs.
    /// </summary>
    protected virtual bool Dispose(bool disposing)
    {
      if (log.IsDebugEnabled)
        PublishLogFormat(0, Messages.Log_BeginMethod, "Dispose");

      lock (this)
      {
        // The finalizer path does not raise the event, so it cannot be cancelled.
        bool cancelled = (disposing) ? callEventCausedCommand(CommandStatus.Dispose) : false;

        if (isDisposed || cancelled)
        {
          if (log.IsInfoEnabled)
            PublishLogFormat(1, Messages.Log_CancelOperation, Messages.Log_CancelDisposeOperation);

          if (log.IsDebugEnabled)
            PublishLogFormat(0, Messages.Log_EndMethod, "Dispose");

          return false;
        }

        isRunning = false;

        if (thread != null)
          killThread();

        // Once this is set, Start, Stop and later Dispose calls all refuse.
        isDisposed = true;

        if (log.IsDebugEnabled)
          PublishLogFormat(0, Messages.Log_EndMethod, "Dispose");

        return true;
      }
    }

    #endregion


    #region Destructor

    ~AlarmListener()
    {
      Dispose(false);
    }
    
    #endregion


    #region Abstract methods

    /// <summary>
    /// Runs on the thread that Start creates. Its state is isRunning and the fields above.
    /// </summary>
    protected abstract void WorkerThread();

    #endregion
  }
}
