/*
 * Extension methods that wait for a task while letting a cancellation token or a timeout end the
 * wait early, without cancelling the task itself. Caller cancellation counts as normal completion
 * and yields default or plain return; a task that completes cancelled is treated the same way. An
 * elapsed timeout throws TimeoutException, and a faulted task has its exception rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro
{
    /////////////////////////////////////////////////////////////////////////////////////
    // Функции, расширяющие стандартные функции по работе с тасками
    /////////////////////////////////////////////////////////////////////////////////////
    public static class TaskExtensions
    {
        #region With timeout

        /////////////////////////////////////////////////////////////////////////////////////
        // With timeout
        /////////////////////////////////////////////////////////////////////////////////////

        public static async Task<TResult> CompleteOnCancel<TResult>(this Task<TResult> task, CancellationToken ct, TimeSpan timeout)
        {
            // A linked source lets this method stop its own delay without cancelling the caller's
            // token; disposing it releases the link.
            using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // WhenAny itself never throws, so comparing its result with task is how the winner
                // is found.
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)).ConfigureAwait(false) == task)
                {
                    // Stops the pending delay timer so it doesn't keep running until the timeout
                    // elapses.
                    cts.Cancel();
                    // A cancelled task yields default instead of throwing; awaiting a faulted task
                    // rethrows its first inner exception.
                    return task.IsCanceled ? default(TResult) : (await task);
                }

                // Here the delay ended first; if the caller's token is cancelled, default is
                // returned while task may still run.
                if (ct.IsCancellationRequested) // Если операция была отменена - данный случай не является ошибкой
                    return default(TResult);

                // With a 5-second timeout and a task needing 8 seconds, this throws after about 5
                // seconds while the task keeps running unobserved.
                throw new TimeoutException();
            }
        }

        public static async Task CompleteOnCancel(this Task task, CancellationToken ct, TimeSpan timeout)
        {
            using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)).ConfigureAwait(false) == task)
                {
                    cts.Cancel();
                    // Only a fault is rethrown; a task that ended cancelled returns normally.
                    if (task.IsFaulted)
                        await task;
                    return;
                }

                if (ct.IsCancellationRequested) // Если операция была отменена - данный случай не является ошибкой
                    return; // Do not return task, because it can be not ended

                throw new TimeoutException();
            }
        }

        #endregion With timeout

        #region Without timeout
        
        /////////////////////////////////////////////////////////////////////////////////////
        // Without timeout
        /////////////////////////////////////////////////////////////////////////////////////

        public static async Task<TResult> CompleteOnCancel<TResult>(this Task<TResult> task, CancellationToken ct)
        {
            using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // Timeout.Infinite makes the delay end only through the token, so reaching the
                // code below means the caller cancelled.
                if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) == task)
                {
                    cts.Cancel();
                    return task.IsCanceled ? default(TResult) : (await task);
                }

                // Если операция была отменена - данный случай не является ошибкой
                return default(TResult);
            }
        }

        public static async Task CompleteOnCancel(this Task task, CancellationToken ct)
        {
            using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) == task)
                {
                    cts.Cancel();
                    if (task.IsFaulted)
                        await task;
                    return;
                }

                // Если операция была отменена - данный случай не является ошибкой
                // Do not return task, because it can be not ended
            }
        }

        public static async Task<TResult> CompleteOnCancel<TResult>(this Task<TResult> task)
        {
            // Waits for the task without throwing, whatever state it ends in.
            await Task.WhenAny(task).ConfigureAwait(false);
            // The second await only reads the result or rethrows a fault, since the task has
            // already finished.
            return task.IsCanceled ? default(TResult) : (await task);
        }

        public static async Task CompleteOnCancel(this Task task)
        {
            await Task.WhenAny(task).ConfigureAwait(false);
            // A cancelled task ends here silently; only a fault is rethrown.
            if (task.IsFaulted)
                await task;
        }

        #endregion Without timeout
    }
}
