/*
 * An immutable snapshot of a TaskIO status change that is handed to StatusChanged handlers. It
 * carries the same derived flags as TaskIO, where completed means canceled, faulted or ran to
 * completion.
 */
using System;

namespace Peldatro.VideoCamRecord.TaskIO
{
    public class TaskIOEventArgs : EventArgs
    {
        public Boolean IsCanceled { get { return Status == TaskIOStatus.Canceled; } }
        public Boolean IsCompleted { get { return Status.In(TaskIOStatus.Canceled, TaskIOStatus.Faulted, TaskIOStatus.RanToCompletion); } }
        public Boolean IsFaulted { get { return Status == TaskIOStatus.Faulted; } }
        public TaskIOStatus Status { get; protected set; }
        public TaskIOType Type { get; protected set; }
        public AggregateException Exception { get; protected set; }

        /// <summary>
        /// The exception defaults to null; the manager passes one only with the Canceled and
        /// Faulted statuses.
        /// </summary>
        public TaskIOEventArgs(TaskIOStatus status, TaskIOType type, AggregateException exception = null)
        {
            Status = status;
            Type = type;
            Exception = exception;
        }
    }
}
