using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;
using log4net;
using System.Text;
using System;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKDeviceConnectionParams : DeviceRequestParams
	{
		#region Properties

		public string Login { get; private set; }

		public string Password { get; private set; }

		internal virtual uint Misc => 0;

		#endregion

		#region Methods

		public override string ToString()
		{
			StringBuilder mods = new StringBuilder();
			mods.AppendFormat(", {0}={1}", nameof(Login), Login);
			mods.AppendFormat(", {0}={1}", nameof(Password), Password);

			string ToStringBase = base.ToString();
			return ToStringBase.Insert(ToStringBase.LastIndexOf(')'), mods.ToString());
		}

		#endregion
	}
}
