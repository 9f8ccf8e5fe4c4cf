/*
 * Holds an outgoing SDKPacket together with an optional TaskCompletionSource and a
 * CancellationToken. All three are set once in the constructor and cannot change afterwards. tcs
 * defaults to null and ct to an empty token, so code reading TaskCompletionSource must allow for
 * null.
 */
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net.DeviceRequests;
using log4net;

namespace Peldatro.Net.DeviceRequests;

public class SDKQueuedPacket
{
	public SDKPacket Packet { get; private set; }

	public TaskCompletionSource<bool> TaskCompletionSource { get; private set; }

	public CancellationToken CancellationToken { get; private set; }

	public SDKQueuedPacket(SDKPacket packet, TaskCompletionSource<bool> tcs = null, CancellationToken ct = default(CancellationToken))
	{
		Packet = packet;
		TaskCompletionSource = tcs;
		CancellationToken = ct;
	}
}
