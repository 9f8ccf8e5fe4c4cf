/*
 * Runs TaskIO items one at a time, in the order they were added, on one background thread that
 * each manager creates in its constructor. Callers build a task with Create, queue it with Add,
 * which releases one semaphore count per task, and then block with Wait or withdraw the task with
 * Abort. WorkMethod takes one count per loop, removes the head of the list and moves the task
 * through Running to RanToCompletion, Canceled or Faulted. Abort removes a queued task, or aborts
 * the worker thread if that task is running; the worker recovers with ResetAbort and keeps
 * looping. Dispose cancels the token and aborts the thread if it has not exited within 200 ms.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Peldatro.VideoCamRecord.TaskIO
{
    public class TaskIOManager : IDisposable
    {
        private static ILog log = LogManager.GetLogger(typeof(TaskIOManager));
        private static Int32 workThreadCount = 0;
        /// <summary>
        /// Read without Interlocked, unlike the increments and decrements in WorkMethod.
        /// </summary>
        public static Int32 WorkThreadCount { get { return workThreadCount; } }

        protected Object sourceId;
        protected Thread thread;
        protected SemaphoreSlim taskSemaphore;
        protected List<TaskIO> tasks;
        protected TaskIO currentTask;
        /// <summary>
        /// The task now running, set and compared under the tasks lock so that Abort can tell
        /// whether its task is the current one.
        /// </summary>
        protected Object currentTaskLink;
        protected CancellationTokenSource tokenSource;
        /// <summary>
        /// Reset by Abort before it aborts the thread, and set by the worker once it has handled
        /// the abort.
        /// </summary>
        protected ManualResetEventSlim threadAbortResetEvent;
        protected String typeFullName;
        public Boolean IsDisposed { get; protected set; }


        public TaskIOManager(Object sourceId)
        {
            this.sourceId = sourceId;
            typeFullName = GetType().FullName;
            tasks = new List<TaskIO>();
            // The count starts at 0 and goes up by one for each Add, so the worker sleeps until
            // there is work.
            taskSemaphore = new SemaphoreSlim(0);
            tokenSource = new CancellationTokenSource();
            threadAbortResetEvent = new ManualResetEventSlim(false);

            String threadName = String.Format("Task IO manager work thread ({0}).", sourceId);
            try
            {
                thread = new Thread(WorkMethod) { Name = threadName, IsBackground = true };
                thread.Start();
            }
            catch (Exception e)
            {
                // As for the recorder's own thread, running out of memory here is a fatal start error.
                Exception newException = new ThreadCreateException(threadName, e);
                if (e is OutOfMemoryException)
                    newException = new StartRecordFatalException(sourceId, newException);
                throw newException;
            }
        }


        /// <summary>
        /// The disposed check comes first, so a disposed manager throws ObjectDisposedException
        /// even for a null argument.
        /// </summary>
        protected void CheckInputArgs(params Tuple<Object, String>[] args)
        {
            if (IsDisposed) throw new ObjectDisposedException(typeFullName);
            foreach (var arg in args) if (arg.Item1 == null) throw new ArgumentNullException(arg.Item2);
        }


        protected void SetTaskParams(TaskIO task, TaskIOStatus status, AggregateException exception = null)
        {
            // A null task is ignored; this happens when cancellation interrupts the semaphore wait
            // and no task is current.
            if (task == null) return;
            // Exception is assigned before Status because setting Status raises StatusChanged,
            // whose args read Exception.
            task.Exception = exception;
            task.Status = status;
        }

        protected TaskIO GetTask()
        {
            TaskIO task;

            lock (tasks)
            {
                if (tasks.Count == 0)
                {
                    task = null;
                }
                else
                {
                    // Takes the oldest entry; since Add appends, tasks run first in, first out.
                    task = tasks.GetAndRemove(0);
                }
            }

            return task;
        }


        public void Abort(TaskIO task)
        {
            CheckInputArgs(new Tuple<Object, String>(task, "task"));
            if (task.Owner != this) throw new InvalidOperationException("task.Owner != this");

            bool containsInTaskList;

            lock (tasks)
            {
                // Remove returns true only if the task was still waiting in the list.
                containsInTaskList = tasks.Remove(task);
            }

            if (containsInTaskList)
            {
                // Takes back the count that Add released for this task. If the worker has already
                // taken it, Wait(0) fails and the worker later finds either another task or an
                // empty list. A withdrawn task keeps WaitingToRun and its WaitHandle is never set.
                taskSemaphore.Wait(0);
            }

            lock (tasks)
            {
                if (task == currentTaskLink)
                {
                    // The abort is skipped when the thread is not running or waiting, for example
                    // after it has ended.
                    if (thread.ThreadState.HasFlagOR(ThreadState.Running, ThreadState.WaitSleepJoin))
                    {
                        log.DebugFormat(LogMessages.ThreadAborting, sourceId);
                        threadAbortResetEvent.Reset();
                        // The abort unwinds the running action; WorkMethod's outer catch marks the
                        // task Canceled and sets threadAbortResetEvent.
                        thread.Abort();

                        var timeout = 200;
                        // If the worker does not confirm within 200 ms, a TimeoutException is
                        // thrown and currentTaskLink is not cleared.
                        if (!threadAbortResetEvent.Wait(timeout)) throw new TimeoutException(String.Format(ErrorMessages.TaskIOManagerAbortTimeoutException, timeout, sourceId));
                    }
                    currentTaskLink = null;
                }
            }
        }


        public TaskIO Create(ITaskAction action, TaskIOType type = TaskIOType.Undefined)
        {
            CheckInputArgs(new Tuple<object, string>(action, "action"));

            // The new task is in Created state and is not queued until it is passed to Add.
            return new TaskIO(action, type, this);
        }


        public void Add(TaskIO task)
        {
            CheckInputArgs(new Tuple<Object, String>(task, "task"));
            if (task.Owner != this) throw new InvalidOperationException("task.Owner != this");
            // Only Created tasks are accepted, so a task cannot be queued twice or queued again
            // after it has run.
            if (task.Status != TaskIOStatus.Created) throw new InvalidOperationException("task.Status != TaskIOStatus.Created");
            // The status is set before the task enters the list, so the worker never sees a task
            // that is still marked Created.
            task.Status = TaskIOStatus.WaitingToRun;

            lock (tasks)
            {
                tasks.Add(task);
            }
            taskSemaphore.Release();
        }


        public Boolean Wait(TaskIO task, Int32 millisecondsTimeout)
        {
            if (task.Owner != this) throw new InvalidOperationException("task.Owner != this");

            // Returns true only when the task ran to completion within the timeout; canceled and
            // faulted tasks never set the handle, so the wait runs out and returns false.
            return task.WaitHandle.WaitOne(millisecondsTimeout);
        }


        protected virtual void WorkMethod()
        {
            try
            {
                Interlocked.Increment(ref workThreadCount);
                log.DebugFormat(LogMessages.ThreadStarted, Thread.CurrentThread.Name, workThreadCount);

                while (!tokenSource.IsCancellationRequested)
                {
                    try
                    {
                        try
                        {
                            // Blocks until a task is added or Dispose cancels the token;
                            // cancellation throws OperationCanceledException while currentTask is
                            // still null.
                            taskSemaphore.Wait(tokenSource.Token);
                            lock (tasks)
                            {
                                currentTaskLink = currentTask = GetTask();
                            }
                            // Null when Abort removed the task after this loop took its count;
                            // example: list [A] with count 1, the worker's wait drops the count to
                            // 0, Abort removes A and its Wait(0) fails, so GetTask returns null.
                            if (currentTask == null) continue;
                            currentTask.Status = TaskIOStatus.Running;
                            currentTask.Action.Run();
                            currentTask.Status = TaskIOStatus.RanToCompletion;
                            // This is the only place the task's WaitHandle is set, so Wait
                            // succeeds only after a clean run.
                            currentTask.WaitHandle.Set();
                        }
                        catch (ThreadAbortException) { throw; }
                        catch (OperationCanceledException x)
                        {
                            log.DebugFormat(LogMessages.ThreadCancelled, Thread.CurrentThread.Name);
                            SetTaskParams(currentTask, TaskIOStatus.Canceled, new AggregateException(x));
                        }
                        catch (Exception x)
                        {
                            // A failing action marks its task Faulted and the loop goes on to the
                            // next task.
                            SetTaskParams(currentTask, TaskIOStatus.Faulted, new AggregateException(x));
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // ResetAbort cancels the pending rethrow, which would otherwise end the
                        // thread at the end of this catch, so later tasks can still run.
                        Thread.ResetAbort();
                        log.DebugFormat(LogMessages.ThreadAborted, Thread.CurrentThread.Name);
                        SetTaskParams(currentTask, TaskIOStatus.Canceled, new AggregateException(new OperationCanceledException()));
                        threadAbortResetEvent.Set();
                    }
                    finally
                    {
                        // Cleared on every path, so a later abort or cancellation cannot act on a
                        // task that has finished.
                        currentTaskLink = currentTask = null;
                    }
                }
            }
            catch { }
            finally
            {
                // Runs however the loop ends, keeping the static count in step with live worker
                // threads.
                Interlocked.Decrement(ref workThreadCount);
                log.DebugFormat(LogMessages.ThreadFinished, Thread.CurrentThread.Name, workThreadCount);
            }
        }


        public void Dispose()
        {
            // A second Dispose call does nothing.
            if (IsDisposed) return;

            log.DebugFormat(LogMessages.ObjectDisposing, this, GetType().Name, sourceId);
            if (!tokenSource.IsCancellationRequested)
            {
                tokenSource.Cancel();
                // If the thread is still alive after 200 ms, it is aborted; its catch resets the
                // abort, and the loop then sees the cancelled token and exits.
                if (!thread.Join(200))
                {
                    if (thread.ThreadState.HasFlagOR(ThreadState.Running, ThreadState.WaitSleepJoin))
                    {
                        log.DebugFormat(LogMessages.ThreadAborting, sourceId);
                        thread.Abort();
                    }
                }
            }

            // From here on, Create, Add and Abort throw ObjectDisposedException through
            // CheckInputArgs.
            IsDisposed = true;
        }
    }
}
