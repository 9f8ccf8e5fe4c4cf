/*
 * Keeps the per-run state of one request: the connection run it used, whether its command went
 * out, the packets gathered as the response and a completion source for the caller. Dispose drops
 * the response and the completion source.
 */
using System;
using System.Threading.Tasks;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKDeviceRequestState : DeviceRequestState
	{
		#region Properties

		public Int32 RunConnectionID { get; set; }

		public Boolean IsCommandSent { get; set; }

		public SDKPacketSequence Response { get; set; } = new SDKPacketSequence();

		public TaskCompletionSource<Boolean> RequestCompleted { get; set; } = new TaskCompletionSource<Boolean>();

		#endregion

		#region AdditionalProperties

		/// <summary>
		/// A faulted or canceled task also counts as completed, not only a successful one.
		/// </summary>
		public Boolean IsRequestCompleted => RequestCompleted.Task.Status.In(TaskStatus.RanToCompletion, TaskStatus.Faulted, TaskStatus.Canceled);

		#endregion

		#region IDisposable

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				Response = null;
				RequestCompleted = null;
			}
		}

		#endregion

		#region Constructor

		public SDKDeviceRequestState(Int32 requestID)
			: base(requestID)
		{
		}

		#endregion
	}
}
