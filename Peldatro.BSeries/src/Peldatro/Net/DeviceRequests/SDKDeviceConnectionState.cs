/*
 * Keeps the state of one run of a device connection: a queue of outgoing packets, each with an
 * optional completion signal, and the logon server info packet guarded by its own lock. Both
 * enqueue methods check disposal and the Running status under the base dispose lock before
 * posting, so no packet is added once the state is disposed. Clearing the queue cancels any send
 * task still waiting on a queued packet. Dispose drains the queue the same way and then drops it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKDeviceConnectionState : DeviceRequestState
	{
		#region Fields

		/// <summary>
		/// Holds packets waiting to be sent; consumers read it through OutgoingPacketQueue.
		/// </summary>
		private BufferBlock<SDKQueuedPacket> outgoingPacketQueue = new BufferBlock<SDKQueuedPacket>();

		private readonly Object logonServerInfoLockObject = new Object();
		private SDKPacket logonServerInfo = null;

		#endregion

		#region Properties

		public ISourceBlock<SDKQueuedPacket> OutgoingPacketQueue => outgoingPacketQueue;

		public Boolean EncryptCredentials { get; set; }

		public SDKPacket LogonServerInfo
		{
			get { lock (logonServerInfoLockObject) { return logonServerInfo; } }
			set { lock (logonServerInfoLockObject) { logonServerInfo = value; } }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns false instead of throwing when the state is disposed or not Running, so the
		/// caller learns the packet was not queued.
		/// </summary>
		public Boolean EnqueueOutgoingPacket(SDKPacket packet)
		{
			if (packet == null)
				throw new ArgumentNullException(nameof(packet));

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed || Status != InnerRequestStatus.Running)
					return false;

				outgoingPacketQueue.Post(new SDKQueuedPacket(packet, null));
				return true;
			}
		}

		/// <summary>
		/// Returns null, not a finished task, when the state is disposed or not Running, so callers
		/// must check for null before awaiting. Otherwise the task belongs to the completion source
		/// stored with the queued packet, and the clear methods cancel it if the packet is drained
		/// unsent.
		/// </summary>
		public Task EnqueueAndSendOutgoingPacketAsync(SDKPacket packet, CancellationToken ct = default(CancellationToken))
		{
			if (packet == null)
				throw new ArgumentNullException(nameof(packet));

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed || Status != InnerRequestStatus.Running)
					return null;

				TaskCompletionSource<Boolean> tcs = new TaskCompletionSource<Boolean>();
				outgoingPacketQueue.Post(new SDKQueuedPacket(packet, tcs, ct));
				return tcs.Task;
			}
		}

		public void ClearOutgoingPacketQueue()
		{
			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
					throw new ObjectDisposedException(GetType().FullName);

				ClearOutgoingPacketQueueInternal();
			}
		}

		/// <summary>
		/// Packets queued by EnqueueOutgoingPacket have no completion source and are dropped
		/// silently.
		/// </summary>
		private void ClearOutgoingPacketQueueInternal()
		{
			while (outgoingPacketQueue.TryReceive(out SDKQueuedPacket queuedPacket))
				queuedPacket.TaskCompletionSource?.SetCanceled();
		}

		#endregion

		#region IDisposable

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				ClearOutgoingPacketQueueInternal();

				// The enqueue methods check IsDisposed under the lock before they touch this
				// field.
				outgoingPacketQueue = null;
			}
		}

		#endregion

		#region Constructor

		public SDKDeviceConnectionState(Int32 requestID)
			: base(requestID)
		{
		}

		#endregion
	}
}
