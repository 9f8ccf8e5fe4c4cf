/*
 * Reads the camera's LAN configuration from the full parameter block returned by
 * DirectSDK.GetServerConfig with HHCMD_GET_ALL_PARAMETER and returns only its sysNet part. The
 * rest of the behaviour comes from the base class.
 */
using System;		// For ArgumentNullException...

using VideoSource;
using Peldatro.BSeries;
using Peldatro.BSeries.SDK;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;

using Peldatro.Log4net.Extensions;

namespace Peldatro.BSeries.NetworkSettings
{
	public class BSeriesSDKOldNetworkSettings : BSeriesSDKNetworkSettings
	{
		#region LanCfg

		protected override NET_CONFIG GetLanConfigByStruct()
		{
			DirectSDK.GetServerConfig(ConnectionString, HHCMD_NET.HHCMD_GET_ALL_PARAMETER, out DVS_Parameter dvsParameter);

			return dvsParameter.sysNet;
		}

		#endregion

		public BSeriesSDKOldNetworkSettings(ITransmittedParameters transmittedParameters) : base(transmittedParameters)
		{
		}
	}
}
