/*
 * Drives a network camera through HTTP CGI requests and a network-settings object, reading and
 * writing network, DDNS, TV-standard and serial PTZ-protocol settings, starting alarm listeners,
 * applying batched video options and building player and recorder objects. GetNetworkParameters
 * picks the interface (LAN, Wi-Fi, mobile or other) whose address matches the connection string
 * and stores that choice in _connectionMethod. SetNetworkParameters reads that field to decide
 * which interface to write, so the get must run before the set. Each CGI method builds a URL from
 * the connection host and sends it through HttpSource. A non-OK status or "Request failed" in the
 * body is treated as an error, and on failure the method aborts the request and wraps the
 * exception in a camera-specific one.
 */
namespace Peldatro.BSeries.ZenroRel
{
  using Peldatro.AlarmListeners;
  using Peldatro.AudioVideoFormats;
  using Peldatro.BSeries.API;
  using Peldatro.BSeries.NetworkSettings;
  using Peldatro.BSeries.SDK.Definitions;
  using Peldatro.Camera;
  using Peldatro.Camera.Helpers;
  using Peldatro.Camera.NetworkSettings;
  using Peldatro.Camera.Settings;
  using Peldatro.CameraStream;
  using Peldatro.Log4net.Extensions;
  using Peldatro.MotionDetection;
  using Peldatro.Net;
  using Peldatro.NetworkDeviceInfo;
  using Peldatro.Player;
  using Peldatro.RecordFileStream;
  using Peldatro.WebSourceView;
  using Microsoft.ApplicationBlocks.ExceptionManagement;
  using Newtonsoft.Json;
  using System;
  using System.Linq;
  using System.Net;
  using System.Runtime.Serialization;
  using System.Threading;
  using VideoSource;

  /// <summary>
  ///   <para>Класс отображает функциональность камер
  /// гамм Peldatro B95xx, B85xx и B75xx</para>
  /// </summary>
  [Serializable]
  public class CameraZenroRel: CameraZenroRelSlim, IAPITransmittedParameters
  {
    #region Properties

    /// <summary>
    /// Builds the PTZ controller lazily on first read through getPtzCtrl and caches it in _ptzCtrl.
    /// If getPtzCtrl yields null, the next read tries again.
    /// </summary>
    public override IAMPTZ ptzCtrl
    {
      get
      {
        if (this._ptzCtrl == null)
        {
          this._ptzCtrl = this.getPtzCtrl();
        }

        return this._ptzCtrl;
      }
    }


    #endregion

    #region Public Methods (BSeriesCamera)

    protected override bool IsDeviceTypeChange(BSeriesSystemOptions config)
    {
      // Because && binds tighter than ||, the last three tests form one group. It is a type change
      // when the base class says so, or when the model is not ZenroRel itself, is
      // ZenroRel-compatible (checked with the true flag) and has ZenroRel switched off. Example: a
      // compatible model with ZenroRelEnabled false returns true even if the base check is false.
      return base.IsDeviceTypeChange(config) ||
        !BCamModels.IsDeviceZenroRel(config.SysModel)
          && BCamModels.IsDeviceZenroRelCompatible(config.SysModel, true)
          && !config.ZenroRelEnabled;
    }

    protected override BSeriesNetworkSettings CreateNetworkSettings(string deviceModel, FirmwareVersion firmwareVersion)
    {
      // The model and firmware arguments are not used; every call returns an API-based settings
      // object bound to this camera.
      return new BSeriesAPINetworkSettings( this );
    }

    /// <summary>
    /// Fills value with the Ethernet data first, then overwrites the address fields with those of
    /// the interface the camera is reached through. It records that interface in _connectionMethod
    /// for later writes.
    /// </summary>
    protected override void GetNetworkParameters(ref NetworkOptions value)
    {
      IEthernetSettings ethernetSettings = this.networkSettingsNew.GetEthernetSettings();
      value.IP = ethernetSettings.IPAddress;
      if (ethernetSettings.WebPort.HasValue)
        value.WebPort = (int) ethernetSettings.WebPort.Value;
      if (ethernetSettings.DataPort.HasValue)
        value.DataPort = new int?((int) ethernetSettings.DataPort.Value);
      value.MAC = ethernetSettings.MacAddress;
      value.Subnet = ethernetSettings.SubnetMask;
      value.Gateway = ethernetSettings.Gateway;
      value.DNS = ethernetSettings.DNS1;
      value.DNS2 = ethernetSettings.DNS2;
      // LAN is chosen when the Ethernet address equals the IP in the connection string. In that
      // case the Ethernet values already copied above are final.
      if (ethernetSettings.IPAddress == this._conString.ip)
      {
        this._connectionMethod = ConnectionMethods.LAN;
        // With DHCP state unknown, value.DHCPOn keeps whatever the caller passed in.
        if (!ethernetSettings.DHCPOn.HasValue)
          return;
        value.DHCPOn = ethernetSettings.DHCPOn.Value;
      }
      else
      {
        // Without Wi-Fi support the settings stay null, so the check below fails and control moves
        // on to the mobile check.
        IWiFiSettings wiFiSettings = this.networkSettingsNew.IsWiFiSupported ? this.networkSettingsNew.GetWiFiSettings() : (IWiFiSettings) null;
        if (wiFiSettings != null && wiFiSettings.Enabled && (wiFiSettings.Exists && wiFiSettings.IPAddress == this._conString.ip))
        {
          this._connectionMethod = ConnectionMethods.WiFi;
          // Fills a missing Wi-Fi MAC with a copy of the Ethernet MAC, so the two settings objects
          // do not share one array. This also changes the fetched Wi-Fi object itself.
          if (wiFiSettings.MacAddress == null)
            wiFiSettings.MacAddress = (byte[]) ethernetSettings.MacAddress.Clone();
          // Web and data ports are not overwritten here, so they keep the Ethernet values read
          // above.
          value.IP = wiFiSettings.IPAddress;
          value.MAC = wiFiSettings.MacAddress;
          value.Subnet = wiFiSettings.SubnetMask;
          value.Gateway = wiFiSettings.Gateway;
          value.DNS = wiFiSettings.DNS1;
          value.DNS2 = wiFiSettings.DNS2;
          if (!wiFiSettings.DHCPOn.HasValue)
            return;
          value.DHCPOn = wiFiSettings.DHCPOn.Value;
        }
        else
        {
          // The mobile branch sets no DHCP state and no ports, so those stay as taken from
          // Ethernet or from the caller.
          IMobileSettings mobileSettings = this.networkSettingsNew.IsLTESupported ? this.networkSettingsNew.GetLTESettings() : (IMobileSettings) null;
          if (mobileSettings != null && mobileSettings.Enabled && (mobileSettings.Exists && mobileSettings.IPAddress == this._conString.ip))
          {
            this._connectionMethod = ConnectionMethods.Mobile;
            value.IP = mobileSettings.IPAddress;
            value.MAC = mobileSettings.MacAddress;
            value.Subnet = mobileSettings.SubnetMask;
            value.Gateway = mobileSettings.Gateway;
            value.DNS = mobileSettings.DNS1;
            value.DNS2 = mobileSettings.DNS2;
          }
          else
          {
            // No interface matches the connection IP, so the address and both ports come from the
            // connection string. MAC, mask, gateway and DNS keep the Ethernet values.
            this._connectionMethod = ConnectionMethods.Other;
            value.IP = this._conString.ip;
            value.WebPort = (int) this._conString.HttpPort;
            value.DataPort = new int?((int) this._conString.port);
          }
        }
      }
    }

    /// <summary>
    /// Leaves value untouched when DDNS is not supported. Each optional port is copied only when
    /// the camera reports it, so absent ports keep the caller's values.
    /// </summary>
    protected override void GetDDNSParameters(ref NetworkOptions value)
    {
      if (!this.networkSettingsNew.IsDDNSSupported)
        return;

      IDDNSSettings ddnsSettings = this.networkSettingsNew.GetDDNSSettings();
      value.DDNSProvider = ddnsSettings.Provider;
      value.DDNSOn = ddnsSettings.Enabled;
      value.DDNSRegname = ddnsSettings.UserName;
      value.DDNSPass = ddnsSettings.Password;
      value.DDNSDomainName = ddnsSettings.DomainName;
      if (ddnsSettings.ServerPort.HasValue)
        value.DDNSServerPort = (int) ddnsSettings.ServerPort.Value;
      if (ddnsSettings.MapDataPort.HasValue)
        value.DDNSDataPort = (int) ddnsSettings.MapDataPort.Value;
      if (!ddnsSettings.MapWebPort.HasValue)
        return;
      value.DDNSWebPort = (int) ddnsSettings.MapWebPort.Value;
    }

    /// <summary>
    /// Writes address settings only to the interface recorded by the last GetNetworkParameters
    /// call; for Other, nothing is written in this first step. Ports are handled separately below.
    /// </summary>
    protected override void SetNetworkParameters(NetworkOptions value)
    {
      if (this._connectionMethod == ConnectionMethods.LAN)
      {
        if (this.networkSettingsNew.IsEthernetSupported)
        {
          IEthernetSettings ethernetSettings = this.networkSettingsNew.GetEthernetSettings();
          ethernetSettings.IPAddress = value.IP;
          ethernetSettings.SubnetMask = value.Subnet;
          ethernetSettings.Gateway = value.Gateway;
          ethernetSettings.DNS1 = value.DNS;
          ethernetSettings.DNS2 = value.DNS2;
          ethernetSettings.DHCPOn = new bool?(value.DHCPOn);
          // Convert.ToUInt16 throws OverflowException for ports outside 0..65535, before any
          // setting is sent.
          ethernetSettings.WebPort = new ushort?(Convert.ToUInt16(value.WebPort));
          if (value.DataPort.HasValue)
            ethernetSettings.DataPort = new ushort?(Convert.ToUInt16(value.DataPort.Value));
          this.networkSettingsNew.SetEthernetSettings(ethernetSettings);
        }
      }
      else if (this._connectionMethod == ConnectionMethods.WiFi)
      {
        if (this.networkSettingsNew.IsWiFiSupported)
        {
          // Wi-Fi gets address, DNS and DHCP state but no ports. Ports go to the Ethernet settings
          // in the block below.
          IWiFiSettings wiFiSettings = this.networkSettingsNew.GetWiFiSettings();
          wiFiSettings.IPAddress = value.IP;
          wiFiSettings.SubnetMask = value.Subnet;
          wiFiSettings.Gateway = value.Gateway;
          wiFiSettings.DNS1 = value.DNS;
          wiFiSettings.DNS2 = value.DNS2;
          wiFiSettings.DHCPOn = new bool?(value.DHCPOn);
          this.networkSettingsNew.SetWiFiSettings(wiFiSettings);
        }
      }
      else if (this._connectionMethod == ConnectionMethods.Mobile && this.networkSettingsNew.IsLTESupported)
      {
        // Mobile settings take address and DNS only; DHCP state is not written for this interface.
        IMobileSettings lteSettings = this.networkSettingsNew.GetLTESettings();
        lteSettings.IPAddress = value.IP;
        lteSettings.SubnetMask = value.Subnet;
        lteSettings.Gateway = value.Gateway;
        lteSettings.DNS1 = value.DNS;
        lteSettings.DNS2 = value.DNS2;
        this.networkSettingsNew.SetLTESettings(lteSettings);
      }

      // For every connection other than LAN (Other included), ports are written to the Ethernet
      // settings. For Wi-Fi and mobile this is a second settings write after the interface write
      // above.
      if (this._connectionMethod != ConnectionMethods.LAN && this.networkSettingsNew.IsEthernetSupported)
      {
        IEthernetSettings ethernetSettings = this.networkSettingsNew.GetEthernetSettings();
        ethernetSettings.WebPort = new ushort?(Convert.ToUInt16(value.WebPort));
        if (value.DataPort.HasValue)
          ethernetSettings.DataPort = new ushort?(Convert.ToUInt16(value.DataPort.Value));
        this.networkSettingsNew.SetEthernetSettings(ethernetSettings);
      }
    }


    /// <summary>
    /// Does nothing without DDNS support.
    /// </summary>
    protected override void SetDDNSParameters(NetworkOptions value)
    {
      if (!this.networkSettingsNew.IsDDNSSupported)
      {
        return;
      }

      // All three ports are always written, even when zero, and a negative or too large value
      // makes Convert.ToUInt16 throw before SetDDNSSettings runs.
      IDDNSSettings ddnsSettings = this.networkSettingsNew.GetDDNSSettings();
      ddnsSettings.Enabled = value.DDNSOn;
      ddnsSettings.Provider = value.DDNSProvider;
      ddnsSettings.UserName = value.DDNSRegname;
      ddnsSettings.Password = value.DDNSPass;
      ddnsSettings.DomainName = value.DDNSDomainName;
      ddnsSettings.ServerPort = new ushort?(Convert.ToUInt16(value.DDNSServerPort));
      ddnsSettings.MapDataPort = new ushort?(Convert.ToUInt16(value.DDNSDataPort));
      ddnsSettings.MapWebPort = new ushort?(Convert.ToUInt16(value.DDNSWebPort));
      this.networkSettingsNew.SetDDNSSettings(ddnsSettings);
    }
    /// <summary>
    ///   <para>Послать команду на прослушивание сервером
    /// камеры детектора движения</para>
    /// </summary>
    /// <param name="motionConfig">Переменная, содержащая
    /// параметры работы видеодетектора камеры</param>
    /// <param name="throwException">Если true, то перебросить
    /// возможное исключение наружу</param>
    /// <seealso cref="Peldatro.Camera.CameraParamsSetException"/>
    protected override void MotionAlarmConnect(MotionDetectorConfig motionConfig = null, bool throwException = false)
    {
      // Runs under lockAlarmListener so starts of the same listeners are serialized. Any failure,
      // including reading the config from the camera, is wrapped in AlarmOnException. It is then
      // either thrown or only published, depending on throwException.
      try
      {
        lock (this.lockAlarmListener)
        {
          // The null-conditional index yields null when no listener collection exists, so a camera
          // without listeners is a no-op.
          if (this.alarmListener?[AlarmType.Motion] != null)
          {
            if (motionConfig == null)
            {
              // A null argument means the current detector config is fetched from the camera
              // inside the lock.
              motionConfig = GetMotionDetectorConfig();
            }
            if (motionConfig.IsDetectorOn)
            {
              // The listener is only started, never stopped here: a disabled detector leaves its
              // state as it was.
              this.alarmListener[AlarmType.Motion].Start();
            }
          }
        }
      }
      catch (Exception Е)
      {
        AlarmOnException alarmOn = new AlarmOnException(this._conString, AlarmType.Motion.ToString(), Е);
        if (throwException)
        {
          throw alarmOn;
        }
        else
        {
          ExceptionManager.Publish( alarmOn );
        }
      }
    }
    /// <summary>
    ///   <para>Послать команду на прослушивание сервером
    /// камеры входящих данных об изменении состояния тревожного
    /// входа</para>
    /// </summary>
    /// <param name="inputOptions">Переменная, содержащая
    /// параметры работы тревожных входов камеры</param>
    /// <param name="throwException">Если true, то перебросить
    /// возможное исключение наружу</param>
    /// <seealso cref="Peldatro.Camera.CameraParamsSetException"/>
    protected override void InputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
    {
      try
      {
        lock (this.lockAlarmListener)
        {
          // Same pattern as the motion case, keyed on the input listener.
          if (this.alarmListener?[AlarmType.Input] != null)
          {
            if (inputOptions == null)
            {
              inputOptions = GetSensorConfig();
            }
            // Starting needs at least one enabled pin; with none enabled the listener is left as
            // it is.
            if (inputOptions.EnabledAny)
            {
              this.alarmListener[AlarmType.Input].Start();
            }
          }
        }
      }
      catch (Exception Е)
      {
        AlarmOnException alarmOn = new AlarmOnException(this._conString, AlarmType.Input.ToString(), Е);
        if (throwException)
        {
          throw alarmOn;
        }
        else
        {
          ExceptionManager.Publish( alarmOn );
        }
      }
    }
    /// <summary>
    ///   <para>Послать команду на прослушивание сервером
    /// камеры входящих данных о состоянии тревожных
    /// выходов</para>
    /// </summary>
    /// <param name="inputOptions">Переменная, содержащая
    /// параметры работы тревожных входов камеры</param>
    /// <param name="throwException">Если true, то перебросить
    /// возможное исключение наружу</param>
    /// <seealso cref="Peldatro.Camera.CameraParamsSetException"/>
    public override void OutputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
    {
      try
      {
        lock (this.lockAlarmListener)
        {
          // Uses the same sensor config and EnabledAny test as the input case to decide whether
          // the output listener starts.
          if (this.alarmListener?[AlarmType.Output] != null)
          {
            if (inputOptions == null)
            {
              inputOptions = GetSensorConfig();
            }
            if (inputOptions.EnabledAny)
            {
              this.alarmListener[AlarmType.Output].Start();
            }
          }
        }
      }
      catch (Exception Е)
      {
        AlarmOnException alarmOn = new AlarmOnException(this._conString, AlarmType.Output.ToString(), Е);
        if (throwException)
        {
          throw alarmOn;
        }
        else
        {
          ExceptionManager.Publish( alarmOn );
        }
      }
    }
    #endregion

    #region ITVSystemParam Members

    /// <summary>
    ///   <para>Получить из камеры значение стандарта телевидения,
    /// поддерживаемого камерой</para>
    /// </summary>
    /// <returns>Значение стандарта телевидения, поддерживаемого
    /// камерой</returns>
    /// <exception cref="Peldatro.Camera.CameraParamsReceptionException"/>
    /// <seealso cref="Peldatro.AudioVideoFormats.TVSystem"/>
    public override TVSystem GetTVSystem()
    {
      // Returns PAL when the reply has no videoformat key. Request and reply are kept outside the
      // try so the catch can abort the connection.
      HttpWebRequest request = null;
      CameraResponse response = null;
      TVSystem tvSystem = TVSystem.PAL;

      try
      {
        string apiCall = "videoformat_cgi";
        request = HttpSource.GetWebRequest( string.Format( "http://{0}/cgi-bin/{1}?action=get", this._conString.HttpHost, apiCall ),
            this._conString,
            this.NetworkTimeouts,
            true,
            true,
            httpMethod: "GET" );
        response = new CameraResponse( request );

        // An HTTP error or a "Request failed" body is turned into an exception, which the catch
        // below wraps as a reception failure.
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf( "Request failed" ) >= 0)
        {
          throw new CameraErrorResponseException( this._conString, response.BodyLinesStr.Replace( '\n', ' ' ), response.ResponseCode );
        }

        var key = "videoformat";
        if (response.BodyLines.Contains( key ))
        {
          TVSystem parsedTVSystem = TVSystem.PAL;
          // Matches the reply text to a TVSystem member name without regard to case; the return
          // value of TryParse is not checked.
          Enum.TryParse( response.BodyLines[key].ToString(), true, out parsedTVSystem );
          tvSystem = parsedTVSystem;
        }
      }
      catch (ThreadAbortException) { } catch (Exception exp)
      {
        if (request != null)
        {
          request.Abort( response );
        }
        throw new CameraParamsReceptionException( this._conString, "GetTVSystem", exp );
      }

      return tvSystem;
    }
    /// <summary>
    ///   <para>Установить в камере значение стандарта телевидения,
    /// поддерживаемого камерой</para>
    /// </summary>
    /// <param name="value">Устанавливаемое значение стандарта
    /// телевидения, поддерживаемого камерой</param>
    /// <exception cref="Peldatro.Camera.CameraParamsSetException"/>
    /// <see cref="Peldatro.BSeries.ZenroRel.CameraZenroRel.CheckSecurityLevel"/>
    public void SetTVSystem(TVSystem value)
    {
      // /cgi-bin/videoformat_cgi?action=set&Videoformat=PAL

      this.CheckSecurityLevel( ( sl ) => sl == UserSecurityLevelType.Administrator, true );

      // The administrator check above throws before any request is sent. The value is sent
      // upper-cased, so a member written as Pal would go out as PAL.
      HttpWebRequest request = null;
      CameraResponse response = null;

      try
      {
        string apiCall = "videoformat_cgi";
        request = HttpSource.GetWebRequest( string.Format( "http://{0}/cgi-bin/{1}?action=set", this._conString.HttpHost, apiCall) +
          string.Format( "&Videoformat={0}", value.ToString().ToUpper() ),
            this._conString,
            this.NetworkTimeouts,
            true,
            true,
            httpMethod: "GET" );
        response = new CameraResponse( request );
        // A "Device is rebooting" reply is checked before the status test, so it counts as success
        // even with a non-OK code. It flags a reboot only while connected.
        if (response.BodyLinesStr.IndexOf( "Device is rebooting" ) >= 0)
        {
          if (this.status == ConStatus.Connected)
            this._needReboot = true;
        }
        else if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf( "Request failed" ) >= 0)
        {
          throw new CameraErrorResponseException( this._conString, response.BodyLinesStr.Replace( '\n', ' ' ), response.ResponseCode );
        }
        // After a reboot reply the camera is disconnected and polled for availability using
        // RebootInterval and ConnectInterval. The flag is cleared so the next call does not repeat
        // this. The flag is a field, so a value left set elsewhere also triggers this path.
        if (this.status == ConStatus.Connected && this._needReboot)
        {
          DisconnectAndStartWaitingForAvialability( RebootInterval, ConnectInterval);
          this._needReboot = false;
        }
      }
      catch (ThreadAbortException) { } catch (Exception E)
      {
        if (request != null)
        {
          request.Abort( response );
        }
        throw new CameraParamsSetException( this._conString, "SetTVSystem", E );
      }
    }

    #endregion

    #region IAMCamera Members

    public override UserSecurityLevelType GetUserSecurityLevel()
    {
      return base.GetUserSecurityLevelInternal();
    }
    #endregion

    #region Protected Methods (BSeriesCamera)

    private IAMPTZ getPtzCtrl()
    {
      // Any model other than B85-20H with known firmware at or above FirmwareVersion3Gen gets
      // PTZFW3 without a request. Unknown firmware or that model falls through to reading
      // ptzsetting_cgi for the connection's channel.
      if (this._camModel != "B85-20H" && this._FirmwareVersion != null && this._FirmwareVersion >= BCamModels.FirmwareVersion3Gen)
      {
        return new PTZFW3( this );
      }

      HttpWebRequest request = null;
      CameraResponse response = null;
      IAMPTZ ptz = null;
      try
      {
        string apiCall = "ptzsetting_cgi";
        request = HttpSource.GetWebRequest( string.Format( "http://{0}/cgi-bin/{1}?action={2}&channel={3}",
            this._conString.HttpHost,
            apiCall,
            "get",
            this._conString.channel ),
            this._conString,
            this.NetworkTimeouts,
            true,
            true,
            httpMethod: "GET" );
        response = new CameraResponse( request );
        if (response.ResponseCode != HttpStatusCode.OK ||
            response.BodyLinesStr.IndexOf( "Request failed" ) >= 0)
        {
          throw new CameraErrorResponseException( this._conString, response.BodyLinesStr.Replace( '\n', ' ' ), response.ResponseCode );
        }
        // PTZ is built from the raw reply of the settings request.
        ptz = new PTZ( this, response );
      }
      catch (ThreadAbortException) { } catch (Exception exp)
      {
        if (request != null)
        {
          request.Abort( response );
        }
        throw new CameraParamsReceptionException( this._conString, "getPtzCtrl", exp );
      }

      return ptz;
    }

    #endregion

    #region Protected Methods (PTZCameraCapabilities)

    /// <summary>
    ///   <para>Получить из камеры настройки протокола для
    /// управления моторной частью камеры</para>
    /// </summary>
    /// <returns>Текущая конфигурация PTZ камеры</returns>
    /// <exception cref="Peldatro.Camera.CameraParamsReceptionException"/>
    /// <seealso cref="VideoSource.PTZProtocolConfig"/>
    public override PTZProtocolConfig GetPTZProtocolConfig()
    {
      // Returns null, without a request or security check, when the camera has none of pan, tilt,
      // brush or PTZ protocol update.
      if (!(this.isPanSupported || this.isTiltSupported || this.isBrushSupported || this.IsUpdatePTZProtocolSupported))
        return null;

      this.CheckSecurityLevel( ( sl ) => sl == UserSecurityLevelType.Administrator, true );

      HttpWebRequest request = null;
      CameraResponse response = null;
      PTZProtocolConfig config = new PTZProtocolConfig();
      try
      {
        string apiCall = "com_cgi";
        request = HttpSource.GetWebRequest( string.Format( "http://{0}/cgi-bin/{1}?action={2}&channel={3}",
            this._conString.HttpHost,
            apiCall,
            "get",
            this._conString.channel ),
            this._conString,
            this.NetworkTimeouts,
            true,
            true,
            httpMethod: "GET" );
        response = new CameraResponse( request );

        if (response.ResponseCode != HttpStatusCode.OK ||
            response.BodyLinesStr.IndexOf( "Request failed" ) >= 0)
        {
          throw new CameraErrorResponseException( this._conString, response.BodyLinesStr.Replace( '\n', ' ' ), response.ResponseCode );
        }

        // Describes one RS485 port with the fixed protocol pelco-d and fixed lists of allowed
        // values. Each current value is read from a key ending in 1 only when present, otherwise
        // the port's defaults stay.
        PortConfiguration port = new PortConfiguration();
        string key = string.Empty;

        port.Type = PortType.RS485;
        port.ProtocolName = "pelco-d";

        port.AllowBaudRate.Add( 600 );
        port.AllowBaudRate.Add( 1200 );
        port.AllowBaudRate.Add( 2400 );
        port.AllowBaudRate.Add( 4800 );
        port.AllowBaudRate.Add( 9600 );
        port.AllowBaudRate.Add( 19200 );
        port.AllowBaudRate.Add( 38400 );
        port.AllowBaudRate.Add( 57600 );
        port.AllowBaudRate.Add( 115200 );
        key = "baudrate1";
        if (response.BodyLines.Contains( key ))
          port.BaudRate = Convert.ToInt32( response.BodyLines[key].ToString() );

        port.AllowDataBit.Add( 4 ); //4
        port.AllowDataBit.Add( 5 ); //5
        port.AllowDataBit.Add( 6 ); //6
        port.AllowDataBit.Add( 7 ); //7
        port.AllowDataBit.Add( 8 ); //8
        key = "databits1";
        if (response.BodyLines.Contains( key ))
          port.DataBit = Convert.ToByte( response.BodyLines[key].ToString() );

        port.AllowStopBit.Add( 1 ); //1
        port.AllowStopBit.Add( 2 ); //2
        key = "stopbits1";
        if (response.BodyLines.Contains( key ))
          port.StopBit = Convert.ToByte( response.BodyLines[key].ToString() );

        port.AllowCheck.Add( CheckType.NONE ); //0
        port.AllowCheck.Add( CheckType.EVEN ); //2
        port.AllowCheck.Add( CheckType.ODD ); //1
        key = "checktype1";
        if (response.BodyLines.Contains( key ))
          port.Check = (CheckType)Enum.Parse( typeof( CheckType ), response.BodyLines[key].ToString() );

        port.AllowFlowControl.Add( FlowControl.NONE ); //0
        port.AllowFlowControl.Add( FlowControl.HardFlowControl ); //1
        port.AllowFlowControl.Add( FlowControl.SoftFlowControl ); //2
        key = "flowctrl1";
        if (response.BodyLines.Contains( key ))
          port.FlowCtrl = (FlowControl)Enum.Parse( typeof( FlowControl ), response.BodyLines[key].ToString() );

        config.AllowProtocolName.Add( "pelco-d" );
        config.PortConfigurationList.Add( port );
      }
      catch (ThreadAbortException) { } catch (Exception exp)
      {
        if (request != null)
        {
          request.Abort( response );
        }
        throw new CameraParamsReceptionException( this._conString, "GetPTZProtocolConfig", exp );
      }

      return config;
    }

    /// <summary>
    ///   <para>Установить камере настройки протокола для
    /// управления моторной частью камеры</para>
    /// </summary>
    /// <param name="value">Устанавливаемая конфигурация PTZ камеры</param>
    /// <exception cref="System.ArgumentNullException"/>
    /// <exception cref="Peldatro.Camera.CameraParamsSetException"/>
    /// <see cref="Peldatro.BSeries.ZenroRel.CameraZenroRel.CheckSecurityLevel"/>
    /// <seealso cref="VideoSource.PTZProtocolConfig"/>
    /// <seealso cref="VideoSource.HHERR_CODE"/>
    public override HHERR_CODE SetPTZProtocolConfig(PTZProtocolConfig value)
    {
      // A null config is rejected before the security check and before any request.
      if (value == null)
      {
        throw new ArgumentNullException( "value" );
      }

      this.CheckSecurityLevel( ( sl ) => sl == UserSecurityLevelType.Administrator, true );

      HttpWebRequest request = null;
      CameraResponse response = null;
      HHERR_CODE err = HHERR_CODE.HHERR_NOERROR;

      try
      {
        string apiCall = "com_cgi";
        string APIAddBegin = string.Format( "http://{0}/cgi-bin/{1}?action={2}&channel={3}",
            this._conString.HttpHost,
            apiCall,
            "set",
            this._conString.channel );

        // Only the first port is sent. An empty list makes First throw InvalidOperationException,
        // which the catch wraps as CameraParamsSetException.
        PortConfiguration port = value.PortConfigurationList.First();

        // Check and FlowCtrl are formatted through ToString, so they are sent as enum member
        // names, not the numeric codes read back by GetPTZProtocolConfig.
        request = HttpSource.GetWebRequest( APIAddBegin +
        string.Format( "&Baudrate1={0}", port.BaudRate ) +
        string.Format( "&DataBits1={0}", port.DataBit ) +
        string.Format( "&CheckType1={0}", port.Check ) +
        string.Format( "&StopBits1={0}", port.StopBit ) +
        string.Format( "&FlowCtrl1={0}", port.FlowCtrl.ToString() ),
            this._conString,
            this.NetworkTimeouts,
            true,
            true,
            httpMethod: "GET" );
        response = new CameraResponse( request );

        // Unlike the other setters, a device-side error is reported through the returned code
        // instead of an exception.
        if (response.ResponseCode != HttpStatusCode.OK ||
            response.BodyLinesStr.IndexOf( "Request failed" ) >= 0)
        {
          err = HHERR_CODE.HHNET_COM_ERROR;
        }
      }
      catch (ThreadAbortException)
      {
        // A thread abort is mapped to the same communication error code.
        err = HHERR_CODE.HHNET_COM_ERROR;
      }
      catch (Exception exp)
      {
        if (request != null)
        {
          request.Abort( response );
        }
        throw new CameraParamsSetException( this._conString, "SetPTZProtocolConfig", exp );
      }

      return err;
    }
    #endregion

    #region Public Methods (BSeriesCamera)

    public override bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
    {
      var result = base.TryGetForm( type, out form );
      // Short-circuiting means the cloud check runs only when a form exists. The check also writes
      // the cloudType field, and a restrictive cloud makes the form read-only.
      if (form != null && CameraHelper.CheckRestrictiveCloudEnabled( this, out this.cloudType ))
      {
        form.ReadOnly = true;
      }
      return result;
    }

    public override void ConfigureVideo(object settings)
    {
      // The admin check and the base configuration run outside the try, so their exceptions are
      // not wrapped into ConfigureVideoException.
      this.CheckSecurityLevel( ( sl ) => sl == UserSecurityLevelType.Administrator, true );

      base.ConfigureVideo( settings );

      if (!(settings is BSeriesOptions))
      {
        return;
      }
      BSeriesOptions options = (BSeriesOptions)settings;

      try
      {
        // Washer handling has three cases: active and new creates options from the stored
        // configuration, active and existing saves them, and inactive deletes them.
        if (options.WasherOptionsChanged)
        {
          this.WasherConfiguration = options.WasherConfiguration;

          if (options.WasherIsActive)
          {
            if (options.WasherIsCreate)
            {
              this.CreateNewWasherOptions( this.WasherConfiguration.NumP, this.WasherConfiguration.WasherDelay,
                this.WasherConfiguration.WasherDuration, this.WasherConfiguration.WasherQuanto, this.WasherConfiguration.WasherInterval,
                this.WasherConfiguration.BrushDelay, this.WasherConfiguration.BrushDuration );
            }
            else
            {
              this.SaveWasherOptions();
            }
          }
          else
          {
            this.DellWasherOptions();
          }
        }

        if (options.OutputContactProgramListChanged)
        {
          this.outputContactProgramList = options.OutputContactProgramList;
        }

        if (options.SystemOptionsChanged)
        {
          // SetTVSystem may disconnect the camera for a reboot. The steps after it still run once
          // that call returns.
          this.SetTVSystem( options.SystemOptions.SysStandart );
        }

        if (options.ProfilesChanged)
        {
          this.profiles = options.Profiles;
          // The current profile is chosen by the connection string's profile key before all
          // profiles are pushed to the camera.
          this.profiles.Current = this.profiles.GetProfileByKey( this._conString.ProfileKey );
          this.SetVideoConfigAll( options.Profiles );
        }

        // Audio settings are applied only when the camera supports them and the options carry
        // changes.
        if (this.Capabilities.Audio.AudioSettingsSupported && options.AudioSettings.HasChanges)
        {
          this.AudioSettings.Set( options.AudioSettings );
        }

        if (options.VideoStreamDisplayStateChanged)
        {
          this.SpecialParams.StreamDisplayState = options.VideoStreamDisplayState;
        }

        if (options.ImageCropChanged)
        {
          this.SpecialParams.IsImageCropEnabled = options.ImageCrop;
        }
      }
      catch (ThreadAbortException) { } catch (Exception E)
      {
        throw new ConfigureVideoException( this._conString, E );
      }
    }

    public override IAMPlayer GetVideoPlayer()
    {
      IAMPlayer player = null;
      try
      {
        DateTime now = DateTime.Now;
        // Polls every 100 ms while the stream is starting or has no data, giving up after about 10
        // seconds.
        while (this.VideoStreamState == StreamState.Starting || this.VideoStreamState == StreamState.NoData)
        {
          Thread.Sleep( 100 );
          if ((DateTime.Now - now).TotalSeconds > 10)
          {
            break;
          }
        }
        // Only a stream still starting is fatal; one with no data after the wait still gets a
        // player.
        if (this.VideoStreamState == StreamState.Starting)
        {
          throw new UnknownStreamParamException( this._conString );
        }

        this.RefreshByIntervalAvailableProfiles();

        // Software text overlay is passed only when the hardware title is not used, so the title
        // is not drawn twice.
        VideoSource.IAMTextOverlay textOverlayFilter = this.IsHardwareTitleUsing ? null : specificParams.textOverlay;

        this.UpdateStreamInfo(((BSeriesProfile)this.Profiles.Current).ProfileOptions);

        player = new GroundPlayer( this._conString, this.streamInfo,
        this.IsAudioOn || this.IsTalkOn,
        (this.SpecialParams.IsImageCropEnabled & ImageCrop.Crop) == ImageCrop.Crop,
        textOverlayFilter );
      }
      catch (ThreadAbortException) { } catch (VideoPlayerInitException visPE)
      {
        // A player-init failure passes through unchanged, while any other exception is wrapped
        // once below.
        throw visPE;
      }
      catch (Exception E)
      {
        throw new VideoPlayerInitException( this._conString, E );
      }
      return player;
    }


    /// <summary>
    ///   <para>Получить интерфейс управления записью</para>
    /// </summary>
    /// <returns>Интерфейс управления записью</returns>
    /// <see cref="Peldatro.BSeries.ZenroRel.RecorderZenroRel"/>
    public override IAMRecorder GetRecorder()
    {
      // Each call builds a new recorder bound to this camera, using the current audio-enabled
      // flag.
      return new RecorderZenroRel( this, true, this.isAudioEnabled );
    }

    public override HHERR_CODE FillCamInfoSlim()
    {
      // The slim fill does the full FillCamInfo work here.
      return FillCamInfo();
    }


    /// <summary>
    ///   <para>Создание копии класса</para>
    /// </summary>
    /// <returns>Копия класса</returns>
    public override object Clone()
    {
      // Copies through the protected constructor that takes an existing camera.
      return new CameraZenroRel( this );
    }

    #endregion

    #region Constructors

    public CameraZenroRel(string camModel = null) : base(camModel) { }


    protected CameraZenroRel(BSeriesBaseCamera value) : base( value ) { }

    public CameraZenroRel(VideoSource.ConString connectionString)
      : base( connectionString ) { }

    public CameraZenroRel(DeviceInfo deviceInfo, uint channel)
      : base( deviceInfo, channel ) { }

    public CameraZenroRel(VideoSource.ConString connectionString, uint channelNum,
        DVS_MACHINE_TYPE deviceType, CameraNetworkSettings networkSettings, int deviceID)
      : base( connectionString, channelNum, deviceType, networkSettings, deviceID ) { }

    /// <summary>
    /// Deserialization constructor for the Serializable class; it passes the stored state to the
    /// base class.
    /// </summary>
    public CameraZenroRel(SerializationInfo info, StreamingContext context)
      : base( info, context ) { }

    #endregion
  }
}
