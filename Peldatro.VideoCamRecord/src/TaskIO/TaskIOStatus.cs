namespace Peldatro.VideoCamRecord.TaskIO
{
    /// <summary>
    /// Names match System.Threading.Tasks.TaskStatus. Canceled, Faulted and RanToCompletion are the
    /// final states used by IsCompleted.
    /// </summary>
    public enum TaskIOStatus
    {
        /// <summary>
        /// The task has been initialized but has not yet been scheduled.
        /// </summary>
        Created,

        /// <summary>
        /// The task is in the work queue waiting to run.
        /// </summary>
        WaitingToRun,

        /// <summary>
        /// The task is running but has not yet completed.
        /// </summary>
        Running,

        /// <summary>
        /// The task has completed execution.
        /// </summary>
        RanToCompletion,

        /// <summary>
        /// The task was canceled or aborted.
        /// </summary>
        Canceled,

        /// <summary>
        /// The task completed due to an unhandled exception.
        /// </summary>
        Faulted
    }
}
