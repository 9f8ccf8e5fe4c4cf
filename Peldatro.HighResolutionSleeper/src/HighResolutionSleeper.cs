using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using Peldatro.Core;

using log4net;

namespace Peldatro
{
	/// <summary>
	/// Presents functions for timing with millisecond accuracy.
	/// </summary>
	public class HighResolutionSleeper : CheckDisposable
	{
		#region nested types

		private class SleepNode
		{
			public EventWaitHandle WaitHandle;
			public SleepNode Next;

			public SleepNode(EventWaitHandle waitHandle)
			{
				WaitHandle = waitHandle;
			}
		}

		#endregion

		#region static fields

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static readonly object staticLockObject = new object();
		private static int objectCount;

		private static MultimediaTimer timer;
		private static SleepNode sleepQueue;

		#endregion

		#region fields

		private readonly SleepNode sleepNode;
		private readonly object sleepLockObject = new object();

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="HighResolutionSleeper"/> class.
		/// </summary>
		public HighResolutionSleeper()
		{
			sleepNode = new SleepNode(new AutoResetEvent(false));

			lock (staticLockObject)
			{
				objectCount++;
				// The first instance starts the shared 1 ms timer, and the last one to be disposed
				// stops it, with objectCount counting the live instances.
				if (objectCount == 1)
				{
					timer = new MultimediaTimer(TimerCallback);
					timer.Start(1);
					if (log.IsDebugEnabled)
						log.DebugFormat(CommonLogMessages.ObjectCreated, "MultimediaTimer");
				}
				if (log.IsDebugEnabled)
					log.DebugFormat(CommonLogMessages.TotalCreatedObjectsOfType, "HighResolutionSleeper", objectCount);
			}
		}

		/// <summary>
		/// Suspends the current thread for at least the specified time.
		/// </summary>
		/// <param name="millisecondsTimeout">The number of milliseconds for which the thread is suspended.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is negative.</exception>
		/// <exception cref="System.InvalidOperationException">Another thread is already sleeping.</exception>
		/// <exception cref="System.ObjectDisposedException">This <see cref="HighResolutionSleeper"/> instance has been disposed.</exception>
		public void Sleep(int millisecondsTimeout)
		{
			if (millisecondsTimeout < 0)
				throw new ArgumentOutOfRangeException(nameof(millisecondsTimeout));

			// Deadline in Stopwatch ticks. With a 10 MHz frequency and 5 ms, 10,000,000 * 5 / 1000
			// adds 50,000 ticks. The multiply comes first so that whole milliseconds are not lost
			// to integer division.
			var end = Stopwatch.GetTimestamp() + ((Stopwatch.Frequency * millisecondsTimeout) / 1000L);
			// Only one thread may sleep on an instance at a time, because the instance owns a
			// single node and a node can sit in the queue only once.
			if (!Monitor.TryEnter(sleepLockObject))
			{
				// Dispose holds this lock while it waits for a running sleep to finish, so a
				// failed TryEnter during disposal returns quietly instead of throwing.
				if (IsDisposed)
					return;

				throw new InvalidOperationException(CommonErrorMessages.OperationAlreadyRunning);
			}

			try
			{
				if (IsDisposed)
					return;

				do
				{
					// Each pass waits for one timer tick, so the loop runs until the Stopwatch
					// deadline passes; a zero timeout still waits for one tick.
					SleepInternal();
				} while (Stopwatch.GetTimestamp() < end && !IsDisposed);
			}
			finally
			{
				Monitor.Exit(sleepLockObject);
			}
		}

		/// <summary>
		/// Suspends the current thread for at least the specified time.
		/// </summary>
		/// <param name="timeout">The amount of time to sleep.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="timeout"/> is negative
		/// or greater than <see cref="int.MaxValue"/></exception>
		/// <exception cref="System.InvalidOperationException">Another thread is already sleeping.</exception>
		/// <exception cref="System.ObjectDisposedException">This <see cref="HighResolutionSleeper"/> instance has been disposed.</exception>
		public void Sleep(TimeSpan timeout)
		{
			var millisecondsTimeout = (long)timeout.TotalMilliseconds;
			if (millisecondsTimeout < 0 || millisecondsTimeout > int.MaxValue)
				throw new ArgumentOutOfRangeException(nameof(timeout));

			Sleep((int)millisecondsTimeout);
		}

		private void SleepInternal()
		{
			do
			{
				// Pushes this node onto the shared lock-free stack: link to the current head, then
				// publish only if the head is still that value, retrying when the timer callback
				// or another sleeper changed it in between.
				sleepNode.Next = Interlocked.CompareExchange(ref sleepQueue, null, null);
			} while (Interlocked.CompareExchange(ref sleepQueue, sleepNode, sleepNode.Next) != sleepNode.Next);

			sleepNode.WaitHandle.WaitOne();

			sleepNode.Next = null;
		}

		private static void TimerCallback(object state)
		{
			// Detaches the whole queue in one step; sleepers that push after this are woken on the
			// next tick.
			var node = Interlocked.Exchange(ref sleepQueue, null);
			while (node != null)
			{
				// Next is read before Set, because a woken sleeper clears its own Next and may
				// re-queue at once.
				var wokenNode = node;
				node = node.Next;
				wokenNode.WaitHandle.Set();
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="HighResolutionSleeper"/>
		/// and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// An empty lock body blocks until any Sleep in progress has left, so the wait
				// handle is not disposed under a waiting thread.
				lock (sleepLockObject)
				{
				}

				sleepNode.WaitHandle.Dispose();
				sleepNode.WaitHandle = null;
				sleepNode.Next = null;
			}

			lock (staticLockObject)
			{
				objectCount--;
				if (log.IsDebugEnabled)
					log.DebugFormat(CommonLogMessages.TotalRemainingObjectsOfType, "HighResolutionSleeper", objectCount);

				if (objectCount == 0)
				{
					timer.Dispose();
					timer = null;

					// Drops nodes that are still queued, so a timer created later does not signal
					// handles that have been disposed.
					Interlocked.Exchange(ref sleepQueue, null);

					if (log.IsDebugEnabled)
						log.DebugFormat(CommonLogMessages.ObjectDisposed, "MultimediaTimer");
				}
			}
		}
	}
}
