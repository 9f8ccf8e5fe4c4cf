/*
 * Extension methods that wait for a task under a cancellation token, and optionally a timeout, by
 * racing it against a Task.Delay tied to a linked token source. When the task wins, the linked
 * source is cancelled so the delay stops; when the delay wins, the original task keeps running.
 * CompleteOnCancel turns cancellation into a default result or a normal return. WaitAsync reports
 * cancellation as OperationCanceledException and a lapsed timeout as TimeoutException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Returns the task's result, or default if the task was cancelled or ct fired first.
        /// Faults from the task are rethrown, and a lapsed timeout throws TimeoutException.
        /// </summary>
        public static async Task<TResult> CompleteOnCancel<TResult>(this Task<TResult> task, CancellationToken ct, TimeSpan timeout)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)).ConfigureAwait(false) == task)
                {
                    // Cancels the pending delay so its timer does not outlive this call.
                    cts.Cancel();
                    if (task.IsCanceled)
                    {
                        return default;
                    }
                    else
                    {
                        return await task;
                    }
                }
                else
                {
                    // The delay ends early only when ct is cancelled, which separates cancellation
                    // from a real timeout.
                    if (ct.IsCancellationRequested)
                    {
                        return default;
                    }
                    else
                    {
                        throw new TimeoutException();
                    }
                }
            }
        }

        /// <summary>
        /// Same race without a result: a faulted task rethrows, while a cancelled task or a fired
        /// token returns normally.
        /// </summary>
        public static async Task CompleteOnCancel(this Task task, CancellationToken ct, TimeSpan timeout)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)).ConfigureAwait(false) == task)
                {
                    cts.Cancel();
                    if (task.IsFaulted)
                    {
                        await task;
                    }
                }
                else
                {
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    else
                    {
                        throw new TimeoutException();
                    }
                }
            }
        }

        public static async Task<TResult> CompleteOnCancel<TResult>(this Task<TResult> task, CancellationToken ct)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // With an infinite delay only ct can end it, so losing the race always means
                // cancellation.
                if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) == task)
                {
                    cts.Cancel();
                    if (task.IsCanceled)
                    {
                        return default;
                    }
                    else
                    {
                        return await task;
                    }
                }
                else
                {
                    return default;
                }
            }
        }

        /// <summary>
        /// If ct fires first, neither branch runs and the method simply returns.
        /// </summary>
        public static async Task CompleteOnCancel(this Task task, CancellationToken ct)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) == task)
                {
                    cts.Cancel();
                    if (task.IsFaulted)
                    {
                        await task;
                    }
                }
            }
        }

        public static async Task<TResult> CompleteOnCancel<TResult>(this Task<TResult> task)
        {
            // WhenAny completes when the task does, whatever its outcome, without throwing its
            // exception; cancellation then becomes default, and a fault is rethrown by the await
            // below.
            await Task.WhenAny(task).ConfigureAwait(false);
            if (task.IsCanceled)
            {
                return default;
            }
            else
            {
                return await task;
            }
        }

        public static async Task CompleteOnCancel(this Task task)
        {
            await Task.WhenAny(task).ConfigureAwait(false);
            if (task.IsFaulted)
            {
                await task;
            }
        }


        /// <summary>
        /// Unlike CompleteOnCancel, the task's outcome passes through as it is, including its own
        /// cancellation.
        /// </summary>
        public static async Task<TResult> WaitAsync<TResult>(this Task<TResult> task, CancellationToken ct, TimeSpan timeout) {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct)) {
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)).ConfigureAwait(false) == task) {
                    cts.Cancel();
                    return await task;
                }
                else {
                    if (ct.IsCancellationRequested) {
                        // Awaiting an already cancelled task throws TaskCanceledException carrying
                        // ct, so TimeoutException is reached only when ct was not cancelled.
                        await Task.FromCanceled(ct);
                    }

                    throw new TimeoutException();
                }
            }
        }

        public static async Task WaitAsync(this Task task, CancellationToken ct, TimeSpan timeout) {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct)) {
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)).ConfigureAwait(false) == task) {
                    cts.Cancel();
                    await task;
                }
                else {
                    if (ct.IsCancellationRequested) {
                        await Task.FromCanceled(ct);
                    }

                    throw new TimeoutException();
                }
            }
        }

        /// <summary>
        /// Without a timeout the delay ends only through ct, so the else branch reports
        /// cancellation.
        /// </summary>
        public static async Task<TResult> WaitAsync<TResult>(this Task<TResult> task, CancellationToken ct) {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct)) {
                if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) == task) {
                    cts.Cancel();
                    return await task;
                }
                else {
                    return await Task.FromCanceled<TResult>(ct);
                }
            }
        }

        public static async Task WaitAsync(this Task task, CancellationToken ct) {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct)) {
                if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) == task) {
                    cts.Cancel();
                    await task;
                }
                else {
                    await Task.FromCanceled(ct);
                }
            }
        }
    }
}
