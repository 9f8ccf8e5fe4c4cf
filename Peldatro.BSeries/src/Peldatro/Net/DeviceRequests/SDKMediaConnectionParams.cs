/*
 * Connection parameters for a media stream. They add a channel and a stream number, always ask for
 * encrypted credentials first, and pack both numbers into Misc.
 */
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;
using System;
using System.Text;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKMediaConnectionParams : SDKDeviceConnectionParams
	{
		#region Properties

		public uint Channel { get; private set; }

		public uint Stream { get; private set; }

		/// <summary>
		/// The stream goes above bit 8 and the channel goes in the low bits. For example, channel 3
		/// with stream 1 gives 0x103, which is 259.
		/// </summary>
		internal override uint Misc => (Stream << 8) | Channel;

		#endregion

		#region Methods

		public override string ToString()
		{
			StringBuilder mods = new StringBuilder();
			mods.AppendFormat(", {0}={1}", nameof(Channel), Channel);
			mods.AppendFormat(", {0}={1}", nameof(Stream), Stream);

			string ToStringBase = base.ToString();
			return ToStringBase.Insert(ToStringBase.LastIndexOf(')'), mods.ToString());
		}

		#endregion

		#region Constructors

		public SDKMediaConnectionParams(String login, String password, uint channel, uint stream,
										TimeSpan? restartMinInterval = null)
				: base(login: login, password: password, restartMinInterval: restartMinInterval ?? TimeSpan.FromSeconds(2), encryptCredentials: true)
		{
			this.Channel = channel;
			this.Stream = stream;
		}

		#endregion
	}
}
