/*
 * Defines event argument types: one carries a client's info together with the VPN host IP, the
 * other only a VPN server instance ID.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Security.Permissions;

namespace Peldatro.OpenVpnManagement
{
	#region eventArgs

	public class ClientConnectionArgs : EventArgs
	{
		public ClientInfo ClientInfo { get; }
        public string VpnHostIP { get;}

		public ClientConnectionArgs(ClientInfo clientInfo, string vpnHostIP)
		{
			ClientInfo = clientInfo;
            VpnHostIP = vpnHostIP;
		}
	}

	public class OpenVpnManagerInstanceDisconnectArgs : EventArgs
	{
		/// <summary>
		/// Unlike the client arguments, this ID is settable after construction.
		/// </summary>
		public int VpnServerId { get; set; }

		public OpenVpnManagerInstanceDisconnectArgs(int vpnServerId)
		{
			VpnServerId = vpnServerId;
		}
	}

	#endregion eventArgs
}
