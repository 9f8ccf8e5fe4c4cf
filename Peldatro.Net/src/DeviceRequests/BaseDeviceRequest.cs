/*
 * Runs one device request on a background task and, while it runs, repeats the inner attempt as
 * RequestParams asks, until it is cancelled or a result asks for no restart. Run and Cancel count
 * nested callers under RunCancelSyncObject, so only the first Run starts a task and only the last
 * matching Cancel stops it. Every run gets a fresh ID from a counter shared by all instances. Each
 * attempt calls the derived DoRun and reports its status and received data through one dispatcher,
 * which also keeps the per-run DeviceRequestState current. When the run ends, by cancellation or
 * by the task finishing, CompleteRequest resets the fields and raises OuterRequestCompleted on
 * another task.
 */
using Peldatro.Log4net.Extensions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Net.DeviceRequests
{
public abstract class BaseDeviceRequest
{
    private IDebugLog _log;
    /// <summary>
    /// Guards runCounter, requestID, requestTask and cts. Run, Cancel, CancelForcibly,
    /// TaskCompleted and GetRequestState take it, and CancelRequest and CompleteRequest rely on
    /// their caller holding it.
    /// </summary>
    private readonly object runCancelSyncObject = new object();
    private readonly object lastStartTimeSyncObject = new object();
    /// <summary>
    /// Task of the current run, null when idle; TaskCompleted compares against it to tell whether a
    /// finishing task still belongs to the current run.
    /// </summary>
    private Task requestTask;
    /// <summary>
    /// Cancellation source of the current run. It is replaced on each Run, so TaskCompleted
    /// disposes the source captured at start, not this field.
    /// </summary>
    private CancellationTokenSource cts;
    /// <summary>
    /// Number of Run calls not yet matched by Cancel; zero means no run is active.
    /// </summary>
    private int runCounter;
    private int requestID;
    /// <summary>
    /// Static so IDs differ across request objects; it is only changed through
    /// Interlocked.Increment.
    /// </summary>
    private static int requestIDCounter;
    private DateTime _lastStartTime;

    /// <summary>
    /// Caches logger object.
    /// The logger name might be set in inherited class constructor before calling base constructor.
    /// </summary>

    protected IDebugLog log => _log ?? (_log = DebugLogManager.GetLogger(GetType()));

    public DeviceRequestParams RequestParams { get; private set; }

    protected object RunCancelSyncObject => runCancelSyncObject;

    #region OuterRequestCompleted event

    public event EventHandler<RequestEventArgs> OuterRequestCompleted;

    /// <summary>
    /// Calls each subscriber on its own, so one that throws is published through ExceptionManager
    /// and the rest still run.
    /// </summary>
    protected virtual void OnOuterRequestCompleted(RequestEventArgs args)
    {
        var handler = OuterRequestCompleted;
        if (handler != null)
        {
            foreach (EventHandler<RequestEventArgs> invocation in handler.GetInvocationList())
            {
                try
                {
                    invocation(this, args);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new GeneralEventProcessingException(nameof(OuterRequestCompleted), this, ex));
                }
            }
        }
    }

    #endregion

    #region InnerRequestStatusChangedOrDataReceived event

    public event EventHandler<RequestEventArgs> InnerRequestStatusChangedOrDataReceived;

    /// <summary>
    /// Single path for all inner notifications. Status args update state.Status and the last status
    /// args before any subscriber sees them, data args pass on unchanged, and any other args type
    /// is rejected.
    /// </summary>
    protected virtual void OnInnerRequestStatusChangedOrDataReceived(DeviceRequestState state, RequestEventArgs args)
    {
        if (!(args is InnerRequestStatusChangedEventArgs || args is DataReceivedEventArgs))
            throw new ArgumentInvalidException(nameof(args));

        var args1 = args as InnerRequestStatusChangedEventArgs;
        if (args1 != null)
        {
            state.Status = args1.Status;
            state.LastInnerRequestStatusChangedEventArgs = args1;
            if (log.IsDebugEnabled)
                log.DebugFormat(LogMessages.DReq_InnerRequestStatusChanged, GetLogPrefix(args.RequestID), args);
        }

        var handler = InnerRequestStatusChangedOrDataReceived;
        if (handler != null)
        {
            foreach (EventHandler<RequestEventArgs> invocation in handler.GetInvocationList())
            {
                try
                {
                    // A subscriber may set Cancel on data args to stop delivery to the subscribers
                    // after it; the flag is checked before each call, so args whose Cancel is
                    // already set reach no subscriber.
                    if (args is DataReceivedEventArgs && ((DataReceivedEventArgs) args).Cancel)
                        break;

                    invocation(this, args);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new GeneralEventProcessingException(nameof(InnerRequestStatusChangedOrDataReceived), this, ex));
                }
            }
        }
    }

    protected void OnInnerRequestWaiting(DeviceRequestState state)
    {
        OnInnerRequestStatusChangedOrDataReceived(state, new InnerRequestStatusChangedEventArgs(state.RequestID, InnerRequestStatus.Waiting));
    }

    protected void OnInnerRequestInitializing(DeviceRequestState state)
    {
        OnInnerRequestStatusChangedOrDataReceived(state, new InnerRequestStatusChangedEventArgs(state.RequestID, InnerRequestStatus.Initializing));
    }

    protected void OnInnerRequestRunning(DeviceRequestState state)
    {
        // Reaching Running counts as a working connection, so ErrorCount, which feeds the restart
        // interval, counts only the failures since an attempt last got this far.
        state.ErrorCount = 0;
        OnInnerRequestStatusChangedOrDataReceived(state, new InnerRequestStatusChangedEventArgs(state.RequestID, InnerRequestStatus.Running));
    }

    protected void OnInnerRequestCompleting(DeviceRequestState state)
    {
        OnInnerRequestStatusChangedOrDataReceived(state, new InnerRequestStatusChangedEventArgs(state.RequestID, InnerRequestStatus.Completing));
    }

    protected void OnInnerRequestCompleted(DeviceRequestState state, RequestCompletionStatus completionStatus, Exception error = null)
    {
        OnInnerRequestStatusChangedOrDataReceived(state, new InnerRequestStatusChangedEventArgs(state.RequestID, completionStatus, error));
    }

    protected void OnDataReceived(DeviceRequestState state, object data)
    {
        OnInnerRequestStatusChangedOrDataReceived(state, new DataReceivedEventArgs(state.RequestID, data));
    }

    #endregion

    /// <summary>
    /// Written by the task at each attempt and read when computing the next wait. After a cancel,
    /// the old task may still run beside a new run's task on the same object, hence the lock.
    /// </summary>
    private DateTime lastStartTime
    {
        get { lock (lastStartTimeSyncObject) return _lastStartTime; }
        set { lock (lastStartTimeSyncObject) _lastStartTime = value; }
    }

    protected abstract bool DoRun(DeviceRequestState state, CancellationToken token);

    protected abstract string GetFormattedRequestQuery();

    /// <summary>
    /// Returns the ID of the active run. A call while a run is active only raises the nesting
    /// count, so callers share one task, and each matching Cancel with that ID lowers the count
    /// again.
    /// </summary>
    public int Run()
    {
        DeviceRequestState state;
        CancellationToken token;
        CancellationTokenSource ctsLocal;

        lock (RunCancelSyncObject)
        {
            if (runCounter > 0)
            {
                runCounter++;

                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.DReq_CommandToRunOuterRequest, GetLogPrefix(requestID), runCounter);

                return requestID;
            }
            else
            {
                // Identifier of a request that has already been executed can be assigned to a new request during app working or request object lifetime.
                // When this occurs, it will be confusing in logs. Therefore, it is recommended to avoid zero value of ID that no wheel could have been.
                requestID = Interlocked.Increment(ref requestIDCounter);
                // When the counter wraps and the increment yields 0, that value is skipped and 1
                // is used.
                if (requestID == 0)
                    requestID = Interlocked.Increment(ref requestIDCounter);

                runCounter++;
            }

            if (log.IsDebugEnabled)
                log.DebugFormat(LogMessages.DReq_StartingOuterRequest, GetLogPrefix(requestID), GetFormattedRequestQuery());

            // A new source per run, so cancelling an earlier run that is still winding down cannot
            // touch this one.
            cts = new CancellationTokenSource();
            var taskCreationOptions = RequestParams.LongRunning ? TaskCreationOptions.LongRunning : TaskCreationOptions.None;

            // The state goes to the task as AsyncState, which GetRequestState reads, and is also
            // captured by both closures.
            state = CreateRequestState(requestID);
            ctsLocal = cts; token = cts.Token;
            requestTask = Task.Factory.StartNew(st => TaskStarted(state, token), state, taskCreationOptions);

            // The continuation runs however the task ends. It gets ctsLocal because by then the
            // cts field may be null or belong to a later run.
            requestTask.ContinueWith(task => TaskCompleted(state, task, ctsLocal));

            return requestID;
        }
    }

    /// <summary>
    /// Attempt loop run on the task. The first attempt waits RunDelay, and later ones wait what
    /// remains of GetRestartMinInterval, given the last error and ErrorCount, since the previous
    /// attempt started. Success, cancel or error ends the loop unless RestartOnSuccess or
    /// RestartOnError asks for another attempt.
    /// </summary>
    private void TaskStarted(DeviceRequestState state, CancellationToken token)
    {
        // Only a dedicated thread, as with LongRunning, is named after Description; pool threads
        // are reused and left as they are.
        if (!Thread.CurrentThread.IsThreadPoolThread && Thread.CurrentThread.Name == null && !string.IsNullOrEmpty(RequestParams.Description))
            Thread.CurrentThread.Name = RequestParams.Description;

        bool firstTime = true;
        state.ErrorCount = 0;
        Exception error = null;
        SameTypeExceptionHandler exceptionHandler = null;
        if (RequestParams.PublishExceptions)
            exceptionHandler = new SameTypeExceptionHandler(SameTypeExceptionHandlerFlags.NONE);

        while (!token.IsCancellationRequested)
        {
            // Example: with a 2 s interval and an attempt started 0.5 s ago, timeOut is 1.5 s. If
            // the attempt started 3 s ago, timeOut is negative and there is no wait.
            var timeOut = RequestParams.GetRestartMinInterval(error, state.ErrorCount) - (DateTime.UtcNow - lastStartTime);
            if (firstTime)
            {
                timeOut = RequestParams.RunDelay;
                firstTime = false;
            }

            if (timeOut > TimeSpan.Zero)
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.DReq_DelayBeforeStartingInnerRequest, GetLogPrefix(state.RequestID), timeOut);

                OnInnerRequestWaiting(state);
                // The wait on the token's handle returns as soon as the token is cancelled, so a
                // long restart delay does not hold up cancellation; the check below then leaves
                // the loop.
                token.WaitHandle.WaitOne(timeOut);
            }

            if (token.IsCancellationRequested)
                break;

            error = null;
            // Recorded before DoRun, so the interval is measured from the start of an attempt: an
            // attempt that lasted longer than the interval restarts at once.
            lastStartTime = DateTime.UtcNow;

            OnInnerRequestInitializing(state);

            RequestCompletionStatus innerRequestCompletionStatus;
            try
            {
                // True means the attempt finished and false means it stopped for cancellation; any
                // exception counts as an error.
                bool completed = DoRun(state, token);
                innerRequestCompletionStatus = completed ? RequestCompletionStatus.Success : RequestCompletionStatus.Cancel;
                if (RequestParams.PublishExceptions)
                    exceptionHandler.Reset();
            }
            catch (Exception ex)
            {
                // The handler gets the error wrapped in RequestNetworkErrorException only when
                // PublishExceptions is set; subscribers always see it in the Completed status
                // args.
                if (RequestParams.PublishExceptions)
                    exceptionHandler.HandleException(new RequestNetworkErrorException(this, ex));

                innerRequestCompletionStatus = RequestCompletionStatus.Error;
                error = ex;
                // Cleared again by OnInnerRequestRunning, so the next wait sees only consecutive
                // failures that never reached Running.
                state.ErrorCount++;
            }

            if (innerRequestCompletionStatus == RequestCompletionStatus.Cancel)
            {
                OnInnerRequestCompleted(state, RequestCompletionStatus.Cancel);
                break;
            }

            if (innerRequestCompletionStatus == RequestCompletionStatus.Error)
            {
                OnInnerRequestCompleted(state, RequestCompletionStatus.Error, error);
                if (!RequestParams.RestartOnError)
                    break;
            }

            if (innerRequestCompletionStatus == RequestCompletionStatus.Success)
            {
                OnInnerRequestCompleted(state, RequestCompletionStatus.Success);
                if (!RequestParams.RestartOnSuccess)
                    break;
            }
        }

        if (RequestParams.PublishExceptions)
            exceptionHandler.Reset();
    }

    /// <summary>
    /// Frees the run's state, task and source. It finishes the outer request only if no Cancel has
    /// done so yet and no later Run has replaced requestTask; otherwise OuterRequestCompleted would
    /// fire twice or end the newer run.
    /// </summary>
    private void TaskCompleted(DeviceRequestState state, Task task, CancellationTokenSource cts)
    {
        lock (RunCancelSyncObject)
        {
            if (task.Exception != null)
                ExceptionManager.Publish(task.Exception);

            if (log.IsDebugEnabled)
                log.DebugFormat(LogMessages.DReq_TaskCompleted, GetLogPrefix(state.RequestID));

            state.Dispose();
            task.Dispose();
            cts.Dispose();

            if (requestTask == task)
                CompleteRequest();
        }
    }

    /// <summary>
    /// Ignored when idle or when requestID belongs to an earlier run, so a late Cancel cannot stop
    /// a newer run. With nested Runs, only the last matching Cancel stops the task.
    /// </summary>
    public void Cancel(int requestID)
    {
        lock (RunCancelSyncObject)
        {
            if (runCounter == 0 || requestID != this.requestID)
                return;

            if (runCounter > 1)
            {
                runCounter--;

                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.DReq_CommandToCancelOuterRequest, GetLogPrefix(requestID), runCounter);
            }
            else
            {
                CancelRequest();
            }
        }
    }

    /// <summary>
    /// Stops the run whatever the nesting count is.
    /// </summary>
    public void CancelForcibly()
    {
        lock (RunCancelSyncObject)
        {
            if (runCounter == 0)
                return;

            if (log.IsDebugEnabled)
                log.DebugFormat(LogMessages.DReq_CommandToForciblyCancelOuterRequest, GetLogPrefix(requestID), runCounter);

            CancelRequest();
        }
    }

    /// <summary>
    /// OuterRequestCompleted is raised right after the token is signalled, without waiting for the
    /// task, which may still raise inner notifications, such as the Cancel completion, while it
    /// winds down.
    /// </summary>
    private void CancelRequest()
    {
        cts.Cancel();

        if (log.IsDebugEnabled)
            log.DebugFormat(LogMessages.DReq_CancellingOuterRequest, GetLogPrefix(requestID));

        CompleteRequest();
    }

    private void CompleteRequest()
    {
        // Clearing requestTask is what makes TaskCompleted skip a second completion after a
        // cancel.
        requestTask = null;
        cts = null;
        runCounter = 0;

        if (log.IsDebugEnabled)
            log.DebugFormat(LogMessages.DReq_OuterRequestCompleted, GetLogPrefix(requestID));

        // args takes requestID now, because the next Run may replace the field before the event
        // task runs.
        var args = new RequestEventArgs(requestID);
        // Run outside synchronization lock to avoid deadlock when requesting RunCancelSyncObject lock during event handling
        Task.Factory.StartNew(() => OnOuterRequestCompleted(args));
    }

    protected BaseDeviceRequest(DeviceRequestParams requestParams)
    {
        if (requestParams == null)
            throw new ArgumentNullException(nameof(requestParams));

        RequestParams = requestParams;
    }

    /// <summary>
    /// Derived requests override this to carry extra per-run data; the result becomes the task's
    /// AsyncState.
    /// </summary>
    protected virtual DeviceRequestState CreateRequestState(int requestID)
    {
        return new DeviceRequestState(requestID);
    }

    /// <summary>
    /// Null when idle; the returned state is disposed by TaskCompleted once its task ends.
    /// </summary>
    public DeviceRequestState GetRequestState()
    {
        lock (RunCancelSyncObject)
            return requestTask == null ? null : (DeviceRequestState) requestTask.AsyncState;
    }

    public virtual string GetLogPrefix(int requestID)
    {
        // Eight hex digits, so 26 gives [0000001a] and -1 gives [ffffffff].
        return string.Format("[{0:x8}]", requestID);
    }

    /// <summary>
    /// Orders IDs by their difference rather than their value, so the order survives the counter
    /// wrapping. Example, unchecked: requestID1 int.MaxValue and requestID2 int.MinValue + 1 differ
    /// by 2, so the wrapped ID counts as later and -1 is returned.
    /// </summary>
    public static int CompareRequestID(int requestID1, int requestID2)
    {
        if (requestID1 != requestID2)
        {
            if (requestID2 - requestID1 <= 0)
                return 1;

            return -1;
        }

        return 0;
    }
}

public class RequestEventArgs : EventArgs
{
    public int RequestID { get; private set; }

    public RequestEventArgs(int requestID)
    {
        RequestID = requestID;
    }
}

/// <summary>
/// CompletionStatus and Error are set only by the second constructor, which means only when Status
/// is Completed.
/// </summary>
public class InnerRequestStatusChangedEventArgs : RequestEventArgs
{
    public InnerRequestStatus Status { get; private set; }
    public RequestCompletionStatus CompletionStatus { get; private set; }
    public Exception Error { get; private set; }

    /// <summary>
    /// Example: Status=Running, or Status=Completed, CompletionStatus=Error,
    /// Error=System.IO.IOException.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("{0}={1}", nameof(Status), Status);
        if (Status == InnerRequestStatus.Completed)
        {
            sb.AppendFormat(", {0}={1}", nameof(CompletionStatus), CompletionStatus);
            if (CompletionStatus == RequestCompletionStatus.Error)
                sb.AppendFormat(", {0}={1}", nameof(Error), Error.GetType());
        }

        return sb.ToString();
    }

    /// <summary>
    /// Takes every status except Completed, which needs the other constructor so that a completion
    /// status is always given.
    /// </summary>
    public InnerRequestStatusChangedEventArgs(int requestID, InnerRequestStatus status) : base(requestID)
    {
        if (status == InnerRequestStatus.Completed)
            throw new ArgumentInvalidException(nameof(status));

        Status = status;
    }

    /// <summary>
    /// Always Completed; an error is accepted only together with the Error completion status.
    /// </summary>
    public InnerRequestStatusChangedEventArgs(int requestID, RequestCompletionStatus completionStatus, Exception error = null) : base(requestID)
    {
        if (error != null && completionStatus != RequestCompletionStatus.Error)
            throw new ArgumentInvalidException(nameof(error));

        Status = InnerRequestStatus.Completed;
        CompletionStatus = completionStatus;
        Error = error;
    }
}

public class DataReceivedEventArgs : RequestEventArgs
{
    public object Data { get; private set; }
    public bool Cancel { get; set; }
    public object UserData { get; set; }

    public DataReceivedEventArgs(int requestID, object data) : base(requestID)
    {
        Data = data;
    }
}

/// <summary>
/// Per-run state, written by the task and readable from other threads through GetRequestState. Each
/// property takes InternalDisposeLockObject, and the setters are internal.
/// </summary>
public class DeviceRequestState : CheckDisposable
{
    private InnerRequestStatus status;
    private InnerRequestStatusChangedEventArgs lastInnerRequestStatusChangedEventArgs;
    private int errorCount;

    public int RequestID { get; private set; }

    public InnerRequestStatus Status
    {
        get { lock (InternalDisposeLockObject) return status; }
        internal set { lock (InternalDisposeLockObject) status = value; }
    }

    public InnerRequestStatusChangedEventArgs LastInnerRequestStatusChangedEventArgs
    {
        get { lock (InternalDisposeLockObject) return lastInnerRequestStatusChangedEventArgs; }
        internal set { lock (InternalDisposeLockObject) lastInnerRequestStatusChangedEventArgs = value; }
    }

    public int ErrorCount
    {
        get { lock (InternalDisposeLockObject) return errorCount; }
        internal set { lock (InternalDisposeLockObject) errorCount = value; }
    }

    public DeviceRequestState(int requestID)
    {
        RequestID = requestID;
    }
}

}
