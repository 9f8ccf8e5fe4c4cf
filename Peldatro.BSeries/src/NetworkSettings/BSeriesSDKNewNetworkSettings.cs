/*
 * Handles devices that return their network configuration inside the full parameter block and also
 * expose a VPN configuration. LAN reads come from HHCMD_GET_ALL_PARAMETER_NEW, while LAN writes
 * still go through the base HHCMD_SET_NET_CONFIG path. VPN get and set override the public methods
 * directly, not the base Internal ones that throw NotSupportedException, and they follow the same
 * read-modify-write pattern.
 */
using System;
using System.Text;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.BSeries.SDK.Definitions;
using VideoSource;

namespace Peldatro.BSeries.NetworkSettings
{
    public class BSeriesSDKNewNetworkSettings : BSeriesSDKNetworkSettings
    {
        public BSeriesSDKNewNetworkSettings( ITransmittedParameters transmittedParameters )
            : base( transmittedParameters )
        { }

        /// <summary>
        /// Fetches the whole DVS_Parameter_New and keeps only its sysNet part.
        /// </summary>
        protected override NET_CONFIG GetLanConfigByStruct()
        {
            DVS_Parameter_New result;
            DirectSDK.GetServerConfig( ConnectionString, HHCMD_NET.HHCMD_GET_ALL_PARAMETER_NEW, out result );

            return result.sysNet;
        }

        public override VPNSettings GetVPNSettings()
        {
            try
            {
                var config = GetVPNConfigByStruct();

                VPNSettings value = new VPNSettings();
                value.Enabled = ( config.nVpnOpen != 0 );
                // Each fixed buffer is decoded as ASCII and cut at its first NUL. For example, the
                // bytes "abc" followed by zeros give "abc".
                value.ServerURL = ToolsClass.ByteToStr( config.szVpnSvr, Encoding.ASCII ).Split( '\0' )[0];
                value.UserName = ToolsClass.ByteToStr( config.szUsr, Encoding.ASCII ).Split( '\0' )[0];
                value.Password = ToolsClass.ByteToStr( config.szPsw, Encoding.ASCII ).Split( '\0' )[0];
                value.IPAddress = SDKUtils.IntToIP( config.nVpnIp );

                return value;
            }
            catch ( System.Threading.ThreadAbortException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                throw new CameraParamsReceptionException( ConnectionString, nameof( GetVPNSettings ), ex );
            }
        }

        /// <summary>
        /// Read with HHCMD_GET_VPN_CONFIG, both for the getter and as the struct the setter
        /// modifies.
        /// </summary>
        protected virtual VPN_CONFIG GetVPNConfigByStruct()
        {
            VPN_CONFIG result;
            DirectSDK.GetServerConfig( ConnectionString, HHCMD_NET.HHCMD_GET_VPN_CONFIG, out result );

            return result;
        }

        /// <summary>
        /// IPAddress is read by the getter but never written here, so nVpnIp keeps the device's
        /// value.
        /// </summary>
        public override void SetVPNSettings( VPNSettings value )
        {
            if ( value == null ) throw new ArgumentNullException( nameof( value ) );

            CheckSecurityLevel( sl => sl == UserSecurityLevelType.Administrator );

            try
            {
                var config = GetVPNConfigByStruct();

                config.nVpnOpen = Convert.ToByte( value.Enabled );
                // Each string goes into a new zero-filled 32-byte buffer, cut to its first 32
                // characters. A null ServerURL, UserName or Password throws inside the try and
                // surfaces as CameraParamsSetException.
                config.szVpnSvr = new byte[32];
                var arr = ToolsClass.StrToByte( value.ServerURL.Substring( 0, Math.Min( value.ServerURL.Length, 32 ) ) );
                Array.Copy( arr, config.szVpnSvr, arr.Length );
                config.szUsr = new byte[32];
                arr = ToolsClass.StrToByte( value.UserName.Substring( 0, Math.Min( value.UserName.Length, 32 ) ) );
                Array.Copy( arr, config.szUsr, arr.Length );
                config.szPsw = new byte[32];
                arr = ToolsClass.StrToByte( value.Password.Substring( 0, Math.Min( value.Password.Length, 32 ) ) );
                Array.Copy( arr, config.szPsw, arr.Length );

                SetVPNConfigByStruct( config );
                // Flags a reboot but no reconnect, the same as the base setters.
                SendSettingsChanged( true, false, value.Clone() );
            }
            catch ( System.Threading.ThreadAbortException )
            { }
            catch ( Exception exc )
            {
                throw new CameraParamsSetException( ConnectionString, System.Reflection.MethodBase.GetCurrentMethod().Name, exc );
            }
        }

        protected virtual void SetVPNConfigByStruct( VPN_CONFIG value )
        {
            // Unlike the LAN and Wi-Fi writes, this call also passes the connection's channel.
            DirectSDK.SetServerConfig( ConnectionString, HHCMD_NET.HHCMD_SET_VPN_CONFIG, value, ConnectionString.channel );
        }
    }
}
