/*
 * Groups the buffer, socket and external callback that one asynchronous receive loop reuses each
 * time it re-arms.
 */
using System.Net.Sockets;

namespace Peldatro.RTP
{
	internal class ReceiveState
	{
		public byte[] buffer;
		public Socket socket;
		public RawDataReceiveDelegate callback;
	}
}
