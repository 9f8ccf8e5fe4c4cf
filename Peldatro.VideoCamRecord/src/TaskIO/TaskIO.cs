/*
 * Represents one unit of work queued on a TaskIOManager: its action, a type tag, the owning
 * manager, a status and any exception. Setting Status, which the manager does internally, raises
 * StatusChanged with a snapshot of the status, type and exception. The manager assigns Exception
 * before Status so that the snapshot carries it. WaitHandle is an auto-reset event that the
 * manager sets only after a successful run.
 */
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Threading;

namespace Peldatro.VideoCamRecord.TaskIO
{
    public class TaskIO
    {
        public TaskIOManager Owner { get; protected set; }
        public AutoResetEvent WaitHandle { get; protected set; }
        public ITaskAction Action { get; protected set; }
        public TaskIOType Type { get; protected set; }
        protected TaskIOStatus status;
        public TaskIOStatus Status
        { 
            get
            {
                return status;
            }
            internal set
            {
                status = value;
                // The event is raised on every assignment, including one that repeats the current
                // status.
                OnStatusChanged(new TaskIOEventArgs(status, Type, Exception));
            }
        }
        public AggregateException Exception { get; internal set; }
        public Boolean IsCanceled { get { return Status == TaskIOStatus.Canceled; } }
        public Boolean IsCompleted { get { return Status.In(TaskIOStatus.Canceled, TaskIOStatus.Faulted, TaskIOStatus.RanToCompletion); } }
        public Boolean IsFaulted { get { return Status == TaskIOStatus.Faulted; } }

        protected event TaskIOEventHandler statusChanged;
        public event TaskIOEventHandler StatusChanged
        {
            add
            {
                // Removing before adding keeps a handler attached at most once, even if it is
                // added twice.
                statusChanged -= value;
                statusChanged += value;
            }
            remove
            {
                statusChanged -= value;
            }
        }
        protected void OnStatusChanged(TaskIOEventArgs args)
        {
            var subscribersCopy = statusChanged;
            if (subscribersCopy != null) 
            {
                if (args == null) return;
                // Each subscriber is called on its own; an exception from one is published and the
                // rest still run, while ThreadAbortException is rethrown so an abort of the worker
                // thread goes on.
                foreach (TaskIOEventHandler del in subscribersCopy.GetInvocationList())
                {
                    try
                    {
                        del(this, args);
                    }
                    catch (ThreadAbortException) { throw; }
                    catch (Exception x) { ExceptionManager.Publish(new EventProcessingException("OnStatusChanged", this, x)); }
                }
            }
        }

        public TaskIO(ITaskAction action, TaskIOType type, TaskIOManager owner)
        {
            if (action == null) throw new ArgumentNullException("action");
            if (owner == null) throw new ArgumentNullException("owner");

            // This first assignment raises StatusChanged before any handler could subscribe and
            // while Type still holds its default, so the Created notice reaches no one.
            Status = TaskIOStatus.Created;
            // Auto-reset: one successful wait consumes the signal, and a second wait on the same
            // finished task blocks until its timeout.
            WaitHandle = new AutoResetEvent(false);
            Action = action;
            Type = type;
            Owner = owner;
        }

        public override String ToString()
        {
            // Formats the type and the current status separated by a vertical bar.
            return String.Format("{0} | {1}", Type.ToString(), status.ToString());
        }
    }
}
