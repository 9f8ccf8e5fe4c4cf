/*
 * Connection parameters for pictures from one channel. They send credentials in plain form first
 * and use the channel alone as Misc.
 */
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;
using System;
using System.Text;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKPictureConnectionParams : SDKDeviceConnectionParams
	{
		#region Properties

		public uint Channel { get; private set; }

		internal override uint Misc => Channel;

		#endregion

		#region Methods

		public override string ToString()
		{
			StringBuilder mods = new StringBuilder();
			mods.AppendFormat(", {0}={1}", nameof(Channel), Channel);

			string ToStringBase = base.ToString();
			return ToStringBase.Insert(ToStringBase.LastIndexOf(')'), mods.ToString());
		}

		#endregion

		#region Constructors

		public SDKPictureConnectionParams(String login, String password, uint channel)
				: base(login: login, password: password, restartMinInterval: null, encryptCredentials: false)
		{
			this.Channel = channel;
		}

		#endregion
	}
}
