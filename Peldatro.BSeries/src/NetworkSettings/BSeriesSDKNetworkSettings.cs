/*
 * Maps a camera's LAN, Wi-Fi and DDNS configuration between the device's SDK structs and the
 * generic settings objects, through DirectSDK get and set calls keyed by ConnectionString. Each
 * setter reads the current struct, overwrites only the fields the caller supplied, writes the
 * whole struct back and then raises a settings-changed event that asks for a reboot. Ethernet and
 * DDNS share one NET_CONFIG struct, and a subclass decides how it is read. LTE, PPPoE and VPN are
 * reported as not supported at this level.
 */
using System;
using System.Linq;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.Log4net.Extensions;
using VideoSource;

namespace Peldatro.BSeries.NetworkSettings
{
    /// <summary>
    /// Subclasses must supply GetLanConfigByStruct. The other struct reads and writes are virtual,
    /// so a model can swap the SDK command it uses.
    /// </summary>
    public abstract class BSeriesSDKNetworkSettings : BSeriesNetworkSettings
    {
        public BSeriesSDKNetworkSettings( ITransmittedParameters transmittedParameters )
            : base( transmittedParameters )
        {
        }

        /// <summary>
        /// Supplies the NET_CONFIG for both the Ethernet and DDNS paths, both for reads and as the
        /// starting point of every LAN write.
        /// </summary>
        protected abstract NET_CONFIG GetLanConfigByStruct();
        /// <summary>
        /// Wraps the settings object in SettingsChangedArgs and raises it through
        /// OnSettingsChanged. Every setter here passes needReboot true and needReconnect false.
        /// </summary>
        protected virtual void SendSettingsChanged( bool needReboot, bool needReconnect, object settings )
        {
            var arg = new SettingsChangedArgs( settings, needReboot, needReconnect );
            OnSettingsChanged( arg );
        }

        protected override EthernetSettings GetEthernetSettingsInternal()
        {
            var value = new EthernetSettings();
            // ThreadAbortException passes through unchanged. Any other failure, including one from
            // the SDK read, surfaces as CameraParamsReceptionException carrying ConnectionString
            // and the public method name.
            try
            {
                var config = GetLanConfigByStruct();

                value.SubnetMask = SDKUtils.IntToIP( config.SubNetMask );
                value.Gateway = SDKUtils.IntToIP( config.GateWay );
                value.DNS1 = SDKUtils.IntToIP( config.DNSHostIP );
                value.DNS2 = SDKUtils.IntToIP( config.DNSHostIP2 );
                value.WebPort = config.WebPortNo;
                value.DataPort = config.ComPortNo;
                // Convert.ToBoolean yields true for any nonzero value, so a flag of 1 or 2 both
                // read as DHCP on.
                value.DHCPOn = Convert.ToBoolean( config.DHCP );
                value.MacAddress = config.RT8139MAC;
                value.IPAddress = SDKUtils.IntToIP( config.IPAddr );
            }
            catch ( System.Threading.ThreadAbortException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                throw new CameraParamsReceptionException( ConnectionString, nameof( GetEthernetSettings ), ex );
            }

            return value;
        }

        protected override void SetEthernetSettingsInternal( EthernetSettings value )
        {
            // The null and permission checks sit outside the try, so their exceptions reach the
            // caller as they are, not as CameraParamsSetException.
            if ( value == null ) throw new ArgumentNullException( nameof( value ) );

            // Only an Administrator security level satisfies this predicate.
            CheckSecurityLevel( sl => sl == UserSecurityLevelType.Administrator );

            try
            {
                // Starting from the device's current struct means a null address or an empty
                // nullable port keeps the value the device already has. For example, setting only
                // WebPort to 8080 changes WebPortNo and leaves every other field as it was read.
                var config = GetLanConfigByStruct();

                if ( value.IPAddress != null ) config.IPAddr = SDKUtils.IPtoInt( value.IPAddress );

                if ( value.SubnetMask != null ) config.SubNetMask = SDKUtils.IPtoInt( value.SubnetMask );

                if ( value.Gateway != null ) config.GateWay = SDKUtils.IPtoInt( value.Gateway );

                if ( value.DNS1 != null ) config.DNSHostIP = SDKUtils.IPtoInt( value.DNS1 );

                if ( value.DNS2 != null ) config.DNSHostIP2 = SDKUtils.IPtoInt( value.DNS2 );

                if ( value.WebPort.HasValue ) config.WebPortNo = value.WebPort.Value;

                if ( value.DataPort.HasValue ) config.ComPortNo = value.DataPort.Value;

                // Convert.ToByte maps true to 1 and false to 0.
                if ( value.DHCPOn.HasValue ) config.DHCP = Convert.ToByte( value.DHCPOn.Value );

                if ( value.MacAddress != null ) config.RT8139MAC = value.MacAddress;

                // The whole struct is written, so the DDNS fields in the same NET_CONFIG are sent
                // back with the values just read.
                SetLanConfigByStruct( config );
                // Raised only after the write returns without throwing.
                SendSettingsChanged( true, false, value.Clone() );
            }
            catch ( System.Threading.ThreadAbortException )
            { }
            catch ( Exception exc )
            {
                // The reported operation name comes from reflection on the running method, which
                // here is SetEthernetSettingsInternal.
                throw new CameraParamsSetException( ConnectionString, System.Reflection.MethodBase.GetCurrentMethod().Name, exc );
            }
        }

        /// <summary>
        /// Sends the full NET_CONFIG with HHCMD_SET_NET_CONFIG. Both the Ethernet and DDNS setters
        /// use it.
        /// </summary>
        protected virtual void SetLanConfigByStruct( NET_CONFIG value )
        {
            DirectSDK.SetServerConfig( ConnectionString, HHCMD_NET.HHCMD_SET_NET_CONFIG, value );
        }

        protected override WiFiSettings GetWiFiSettingsInternal()
        {
            try
            {
                var config = GetWiFiConfigByStruct();

                var settings = new WiFiSettings();
                // Only the exact value 1 counts as enabled, so a flag of 2 reads as disabled. DHCP
                // is tested the same way.
                settings.Enabled = config.wfOpen == 1;
                // Exists is true whenever the Wi-Fi struct can be read at all. A failed read
                // throws and never returns Exists false.
                settings.Exists = true;
                settings.DHCPOn = config.dhcpOpen == 1;
                settings.IPAddress = SDKUtils.IntToIP( config.ipAddress );
                settings.SubnetMask = SDKUtils.IntToIP( config.subMask );
                settings.Gateway = SDKUtils.IntToIP( config.gateWay );
                settings.MacAddress = config.macAddress;
                // SSID and password are decoded from their fixed byte buffers by
                // ToolsClass.ByteToStr.
                settings.SSID = ToolsClass.ByteToStr( config.ssidName );
                settings.Password = ToolsClass.ByteToStr( config.pswText );
                settings.DNS1 = SDKUtils.IntToIP( config.dnsIP1 );
                settings.DNS2 = SDKUtils.IntToIP( config.dnsIP2 );
                settings.Channel = config.channel;

                return settings;
            }
            catch ( System.Threading.ThreadAbortException )
            {
                throw;
            }
            catch ( Exception exc )
            {
                throw new CameraParamsReceptionException( ConnectionString, "GetWiFiConfig", exc );
            }
        }

        /// <summary>
        /// Reads the Wi-Fi struct with HHCMD_GET_WFNET. The setter calls it first, so fields the
        /// caller leaves out keep their device values.
        /// </summary>
        protected virtual WF_NET_CONFIG GetWiFiConfigByStruct()
        {
            WF_NET_CONFIG result;
            DirectSDK.GetServerConfig( ConnectionString, HHCMD_NET.HHCMD_GET_WFNET, out result );

            return result;
        }

        protected override void SetWiFiSettingsInternal( WiFiSettings value )
        {
            if ( value == null ) throw new ArgumentNullException( nameof( value ) );

            CheckSecurityLevel( sl => sl == UserSecurityLevelType.Administrator );

            try
            {
                var config = GetWiFiConfigByStruct();

                // Enabled is written on every call, unlike the guarded fields that follow.
                config.wfOpen = Convert.ToByte( value.Enabled );

                if ( value.DHCPOn.HasValue ) config.dhcpOpen = Convert.ToByte( value.DHCPOn.Value );

                if ( value.IPAddress != null ) config.ipAddress = SDKUtils.IPtoInt( value.IPAddress );

                if ( value.SubnetMask != null ) config.subMask = SDKUtils.IPtoInt( value.SubnetMask );

                if ( value.Gateway != null ) config.gateWay = SDKUtils.IPtoInt( value.Gateway );

                if ( value.MacAddress != null ) config.macAddress = value.MacAddress;

                // SSID and Password are both required here: a null for either throws inside the
                // try and surfaces as CameraParamsSetException.
                config.ssidLen = Convert.ToByte( value.SSID.Length );
                // A fresh zero-filled 34-byte buffer replaces the old one, so the bytes after the
                // new name are zero and nothing remains from a longer previous SSID.
                config.ssidName = new byte[34];
                var arr = ToolsClass.StrToByte( value.SSID.Substring( 0, Math.Min( value.SSID.Length, 34 ) ) );
                Array.Copy( arr, config.ssidName, arr.Length );

                // The password is cut to at most 34 characters and pswLen records that count. For
                // example, a 40-character password is sent as its first 34 characters with pswLen
                // 34.
                config.pswLen = Convert.ToByte( Math.Min( value.Password.Length, 34 ) );
                config.pswText = new byte[34];
                arr = ToolsClass.StrToByte( value.Password.Substring( 0, Math.Min( value.Password.Length, 34 ) ) );
                Array.Copy( arr, config.pswText, arr.Length );

                if ( value.DNS1 != null ) config.dnsIP1 = SDKUtils.IPtoInt( value.DNS1 );

                if ( value.DNS2 != null ) config.dnsIP2 = SDKUtils.IPtoInt( value.DNS2 );

                if ( value.Channel.HasValue ) config.channel = value.Channel.Value;

                // Sent with HHCMD_SET_WFNET. The change event then fires and requests a reboot.
                SetWiFiConfigByStruct( config );
                SendSettingsChanged( true, false, value.Clone() );
            }
            catch ( System.Threading.ThreadAbortException )
            { }
            catch ( Exception exc )
            {
                throw new CameraParamsSetException( ConnectionString, System.Reflection.MethodBase.GetCurrentMethod().Name, exc );
            }
        }

        protected virtual void SetWiFiConfigByStruct( WF_NET_CONFIG value )
        {
            DirectSDK.SetServerConfig( ConnectionString, HHCMD_NET.HHCMD_SET_WFNET, value );
        }

        /// <summary>
        /// LTE, PPPoE and VPN have no SDK mapping at this level, and both get and set throw
        /// NotSupportedException.
        /// </summary>
        protected override MobileSettings GetLTESettingsInternal()
        {
            throw new NotSupportedException();
        }

        protected override void SetLTESettingsInternal( MobileSettings value )
        {
            throw new NotSupportedException();
        }

        protected override PPPoESettings GetPPPoESettingsInternal()
        {
            throw new NotSupportedException();
        }

        protected override void SetPPPoESettingsInternal( PPPoESettings value )
        {
            throw new NotSupportedException();
        }

        protected override VPNSettings GetVPNSettingsInternal()
        {
            throw new NotSupportedException();
        }

        protected override void SetVPNSettingsInternal( VPNSettings value )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads DDNS from the same NET_CONFIG as Ethernet. Unlike the Wi-Fi flags, any nonzero
        /// DdnsOpen means enabled.
        /// </summary>
        protected override DDNSSettings GetDDNSSettingsInternal()
        {
            try
            {
                var config = GetLanConfigByStruct();

                var value = new DDNSSettings();
                value.Enabled = config.DdnsOpen != 0;
                value.Provider = config.DdnsIP;
                value.UserName = config.DdnsName;
                value.Password = config.DdnsPass;
                // The domain name is stored in the sysByname field.
                value.DomainName = config.sysByname;
                value.ServerPort = config.DdnsPortNo;
                value.MapDataPort = config.DdnsMapDataPort;
                value.MapWebPort = config.DdnsMapWebPort;

                return value;
            }
            catch ( System.Threading.ThreadAbortException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                throw new CameraParamsReceptionException( ConnectionString, nameof( GetDDNSSettings ), ex );
            }
        }

        protected override void SetDDNSSettingsInternal( DDNSSettings value )
        {
            if ( value == null ) throw new ArgumentNullException( nameof( value ) );

            CheckSecurityLevel( sl => sl == UserSecurityLevelType.Administrator );

            try
            {
                var config = GetLanConfigByStruct();
                // Enabled is always written. The other fields keep their device values when
                // absent, as in the Ethernet setter.
                config.DdnsOpen = Convert.ToByte( value.Enabled );
                if ( value.Provider != null ) config.DdnsIP = value.Provider;
                if ( value.UserName != null ) config.DdnsName = value.UserName;
                if ( value.Password != null ) config.DdnsPass = value.Password;
                if ( value.DomainName != null ) config.sysByname = value.DomainName;
                if ( value.ServerPort.HasValue ) config.DdnsPortNo = value.ServerPort.Value;
                if ( value.MapDataPort.HasValue ) config.DdnsMapDataPort = value.MapDataPort.Value;
                if ( value.MapWebPort.HasValue ) config.DdnsMapWebPort = value.MapWebPort.Value;

                // Writing the whole NET_CONFIG also sends the Ethernet fields back as they were
                // just read.
                SetLanConfigByStruct( config );
                SendSettingsChanged( true, false, value.Clone() );
            }
            catch ( System.Threading.ThreadAbortException )
            { }
            catch ( Exception exc )
            {
                throw new CameraParamsSetException( ConnectionString, System.Reflection.MethodBase.GetCurrentMethod().Name, exc );
            }
        }
    }
}
