/*
 * Holds one VPN client's session data and gives it value equality: two instances are equal when
 * their ID strings match, and ID joins common name, tunnel address, real address and real port
 * with the connection start time formatted to the second.
 */
using System;
using System.Net;

namespace Peldatro.OpenVpnManagement
{
	public class ClientInfo : IEquatable<ClientInfo>
	{
		/// <summary>
		/// Идентификатор экземпляра службы OpenVPN
		/// </summary>
		public int VpnServerID { get; set; }
		public byte[] DeviceMac { get; set; }
		public string ID => $"{IDWithoutTime}_{connectedSince:yyyyMMddHHmmss}";
        public string IDWithoutTime => $"{commonName}_{address}_{realAddress}_{realPort}";
        public IPAddress address;
		public IPAddress realAddress;
		public int realPort;
        public long bytesReceived;
        public long bytesSent;
        public string commonName = "";
		public DateTime connectedSince = DateTime.MinValue;
		public DateTime lastRef = DateTime.MinValue;

		public static bool operator ==(ClientInfo left, ClientInfo right)
		{
			// Uses static object.Equals rather than == so the null check does not recurse into
			// this operator; two nulls compare equal and one null compares unequal.
			if (Equals(left, null) || Equals(right, null))
			{
				return Equals(left, right);
			}

			return left.ID == right.ID;
		}

		public static bool operator !=(ClientInfo left, ClientInfo right)
		{
			return !(left == right);
		}

		public override int GetHashCode()
		{
			return ID?.GetHashCode() ?? 0;
		}

		public override bool Equals(object obj)
		{
			if (obj is ClientInfo clientInfo)
			{
				return this == clientInfo;
			}

			return base.Equals(obj);
		}

		public bool Equals(ClientInfo other)
		{
			return this == other;
		}
	}
}
