using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

using log4net;

namespace Peldatro
{
	/// <summary>
	/// Provides a timer with <see cref="MultimediaTimer.Resolution"/> as accuracy.
	/// </summary>
	public class MultimediaTimer : CheckDisposable
	{
		/// <summary>
		/// The resolution in milliseconds.
		/// </summary>
		public const uint Resolution = 1;

		private delegate void SystemTimerCallback(uint uTimerID, uint uMsg, IntPtr dwUser, uint dw1, uint dw2);

		private uint timerID;
		/// <summary>
		/// Keeps the delegate in a field so it is not garbage collected while native code still
		/// holds the function pointer.
		/// </summary>
		private readonly SystemTimerCallback systemCallback;
		private TimerCallback userCallback;
		private object userState;

		private const uint TIME_ONESHOT = 0x0000;
		private const uint TIME_PERIODIC = 0x0001;
		private const uint TIME_CALLBACK_FUNCTION = 0x0000;
		private const uint TIME_CALLBACK_EVENT_SET = 0x0010;
		private const uint TIME_CALLBACK_EVENT_PULSE = 0x0020;
		private const uint TIME_KILL_SYNCHRONOUS = 0x0100;

		[DllImport("winmm.dll", SetLastError = true)]
		private static extern uint timeSetEvent(uint uDelay, uint uResolution, SystemTimerCallback lpTimeProc,
			IntPtr dwUser, uint fuEvent);

		[DllImport("winmm.dll", SetLastError = true)]
		private static extern uint timeKillEvent(uint uTimerID);

		/// <summary>
		/// Initializes a new instance of the <see cref="MultimediaTimer"/> class.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="state">The state.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="callback"/> is <c>null</c>.</exception>
		public MultimediaTimer(TimerCallback callback, object state = null)
		{
			if (callback == null)
				throw new ArgumentNullException(nameof(callback));

			systemCallback = SystemCallback;
			userCallback = callback;
			userState = state;
		}

		private void SystemCallback(uint uTimerID, uint uMsg, IntPtr dwUser, uint dw1, uint dw2)
		{
			// Runs on a system timer thread, not on the thread that called Start, so the user
			// callback must be thread-safe and return quickly.
			userCallback(userState);
		}

		/// <summary>
		/// Starts the <see cref="MultimediaTimer"/> with the specified interval.
		/// </summary>
		/// <param name="interval">The interval in milliseconds.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="interval"/> is zero.</exception>
		/// <exception cref="System.ObjectDisposedException">This <see cref="MultimediaTimer"/> instance has been disposed.</exception>
		/// <exception cref="ObjectAlreadyRunningException">The timer is already runninng.</exception>
		public void Start(uint interval)
		{
			if (interval == 0)
				throw new ArgumentOutOfRangeException(nameof(interval));

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
					throw new ObjectDisposedException(GetType().FullName);

				// A non-zero timerID means the timer is running, and zero means it is stopped or
				// has not been started.
				if (timerID != 0)
					throw new ObjectAlreadyRunningException(this);

				// Periodic timer with 1 ms resolution. TIME_KILL_SYNCHRONOUS makes timeKillEvent
				// wait until a running callback has finished, so the user callback is not called
				// after Stop or Dispose returns.
				timerID = timeSetEvent(interval, Resolution, systemCallback, IntPtr.Zero, (TIME_PERIODIC | TIME_KILL_SYNCHRONOUS));

				// timeSetEvent returns zero on failure, so timerID stays zero and Start can be
				// retried.
				if (timerID == 0)
					throw new Win32Exception(Marshal.GetLastWin32Error());
			}
		}

		/// <summary>
		/// Stops the <see cref="MultimediaTimer"/>.
		/// </summary>
		public void Stop()
		{
			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
					return;

				DoStop();
			}
		}

		private void DoStop()
		{
			if (timerID != 0)
			{
				timeKillEvent(timerID);
				// Reset to zero so that later Stop or Dispose calls skip timeKillEvent.
				timerID = 0;
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="MultimediaTimer"/>
		/// and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// The native timer is killed even when disposing is false, because it is an unmanaged
			// resource that must not outlive this object.
			DoStop();

			if (disposing)
			{
				userCallback = null;
				userState = null;
			}
		}
	}
}
