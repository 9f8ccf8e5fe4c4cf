/*
 * Reads and writes a camera's network configuration, reads its basic system information and asks
 * it to reset, all by POSTing to paths under /API on conString.HttpHost through SendRequestAsync
 * inherited from BaseRKRequest. NetworkConfigRKRequest turns the NetBase JSON document into a
 * NetworkSettings object, and for a write it compares an old and a new NetworkSettings and sends
 * only the fields that differ. ResetRKRequest first gets a secondary authentication pair from the
 * auth context and puts it in the reset body. SystemInfoRKRequest fills SysOptions and returns the
 * MAC address beside it. Each request turns cancellation into a null result or a silent return,
 * and wraps any other failure in a camera exception that names the method.
 */
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.RKSeries.Requests
{
    /// <summary>
    /// Network settings round trip: GetNetworkOptionsAsync reads the device state, and
    /// SetNetworkOptionsAsync expects that state, or a copy of it, as oldSet so it can compute the
    /// difference to send.
    /// </summary>
    internal class NetworkConfigRKRequest : BaseRKRequest
    {
        public NetworkConfigRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(authorizationContext, conString, networkTimeouts)
        { }

        /// <summary>
        /// Parses the data node of the NetBase reply section by section. A section the device
        /// leaves out keeps the defaults of NetworkSettings, and a missing data node yields
        /// settings with an empty Ethernet list. Cancellation returns null instead of throwing.
        /// </summary>
        public async Task<NetworkSettings> GetNetworkOptionsAsync(CancellationToken token = default)
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/NetworkConfig/NetBase/Get";

                //чтение данных из базового конфигурационного документа
                var response = await SendRequestAsync(requestStr, HttpMethod.Post, null, token).ConfigureAwait(false);
                var outputOptions = new NetworkSettings();

                // A body that is not valid JSON throws here and is reported as
                // CameraParamsReceptionException. The null-conditional operators below let an
                // absent data node pass through without throwing.
                var dataJson = (JObject.Parse(response.BodyLinesStr))["data"]; //перечень базовых настроек сетевых интерфейсов
                var portsJson = dataJson?.Value<JToken>("port"); //перечень портов в виде пар протокол-специфичный_порт
                string val = string.Empty;
                ushort? webPort = null;
                // port holds one group per service. Each group is read as a set of properties, and
                // its internal_port becomes the web port.
                if (portsJson != null)
                {
                    foreach (var groupJson in portsJson.Value<JToken>())
                    {
                        foreach (var item in groupJson)
                        {
                            if (item is JProperty prop)
                            {
                                // Only an internal_port that reads as an int is taken. It is cast
                                // straight to ushort.
                                if (prop.Name == "internal_port" && prop.TryGetValue(out int port))
                                {
                                    webPort = (ushort)port;
                                }
                            }
                            // A null webPort compares as false here, so the scan of a group goes
                            // on until a positive port is found. The break ends only the current
                            // group's loop, so a later group can still replace the value.
                            if (webPort > 0) break;
                        }
                    }
                }

                List<RKEthernetSettings> settings_web_ports = new List<RKEthernetSettings>();
                // Interfaces are probed in this fixed order, and an interface the device does not
                // report is left out of the list. The order matters because the write path takes
                // the web port from the first entry.
                foreach (var item in new[] { "wan", "lan", "lan1", "lan2" })
                {
                    var interfaceJson = dataJson?.Value<JToken>(item); //перечень базовых настроек конкретного сетевого интерфейса
                    if (interfaceJson != null)
                    {
                        var intSettings = new RKEthernetSettings
                        {
                            Name = item,
                        };
                        foreach (JProperty prop in interfaceJson)
                        {
                            // Names are lowercased so that keys match whatever their case. A value
                            // that TryGetValue cannot read as the needed type is skipped and
                            // leaves the field at its default.
                            switch (prop.Name.ToLower())
                            {
                                case "dhcp":
                                    if (!prop.TryGetValue(out bool en))
                                        break;
                                    intSettings.DHCPOn = en;
                                    break;
                                case "ip_address":
                                    if (!prop.TryGetValue(out val))
                                        break;
                                    intSettings.IPAddress = ConvertIpToString(val);
                                    break;
                                case "subnet_mask":
                                    if (!prop.TryGetValue(out val))
                                        break;
                                    intSettings.SubnetMask = ConvertIpToString(val);
                                    break;
                                case "gateway":
                                    if (!prop.TryGetValue(out val))
                                        break;
                                    intSettings.Gateway = ConvertIpToString(val);
                                    // The Available flags record that the device reported the
                                    // field at all. SetNetworkOptionsAsync sends gateway and DNS
                                    // values only when these flags are set.
                                    intSettings.GatewayAvailable = true;
                                    break;
                                case "dns1":
                                    if (!prop.TryGetValue(out val))
                                        break;
                                    intSettings.DNS1 = ConvertIpToString(val);
                                    intSettings.DNS1Available = true;
                                    break;
                                case "dns2":
                                    if (!prop.TryGetValue(out val))
                                        break;
                                    intSettings.DNS2 = ConvertIpToString(val);
                                    intSettings.DNS2Available = true;
                                    break;
                            }
                        }
                        // Every interface gets the same device-wide web port.
                        intSettings.WebPort = webPort;
                        settings_web_ports.Add(intSettings);
                    }
                }
                outputOptions.EthernetSettings = settings_web_ports;

                //параметры авторизации через PPPoE
                var pppoeJson = dataJson?.Value<JToken>("pppoe");
                if (pppoeJson != null)
                {
                    // PPPoE has no presence flag: its fields are filled only when the section
                    // exists, and it is always compared on write.
                    foreach (JProperty prop in pppoeJson)
                    {
                        switch (prop.Name.ToLower())
                        {
                            case "enable":
                                if (!prop.TryGetValue(out bool en))
                                    break;
                                outputOptions.PppoeSettings.Enabled = en;
                                break;
                            case "username":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.PppoeSettings.UserName = val;
                                break;
                            case "password":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.PppoeSettings.Password = val;
                                break;
                            case "ip_address":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.PppoeSettings.IPAddress = ConvertIpToString(val);
                                break;
                        }
                    }
                }

                //параметры авторизации через WIRELESS сеть
                var wirelessJson = dataJson?.Value<JToken>("3g");
                if (wirelessJson != null)
                {
                    // The mere presence of a 3g section marks mobile as supported and sets
                    // MobileSettings.Exists. The write path sends mobile changes only when that
                    // flag is set.
                    outputOptions.IsLTESupported = outputOptions.MobileSettings.Exists = true;
                    foreach (JProperty prop in wirelessJson)
                    {
                        switch (prop.Name.ToLower())
                        {
                            case "enable":
                                if (!prop.TryGetValue(out bool en))
                                    break;
                                outputOptions.MobileSettings.Enabled = en;
                                break;
                            case "apn":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.AccessPointName = val;
                                break;
                            case "username":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.Login = val;
                                break;
                            case "password":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.Password = val;
                                break;
                            case "ip_address":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.IPAddress = ConvertIpToString(val);
                                break;
                            case "subnet_mask":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.SubnetMask = ConvertIpToString(val);
                                break;
                            case "gateway":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.Gateway = ConvertIpToString(val);
                                break;
                            case "dns1":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.DNS1 = ConvertIpToString(val);
                                break;
                            case "dns2":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.MobileSettings.DNS2 = ConvertIpToString(val);
                                break;
                        }
                    }
                }

                //параметры авторизации через WIFI сеть
                var wifiJson = dataJson?.Value<JToken>("wifi");
                if (wifiJson != null)
                {
                    // Wi-Fi follows the same rule as mobile: the section's presence sets
                    // WifiSettings.Exists, which later gates writing.
                    outputOptions.IsWiFiSupported = outputOptions.WifiSettings.Exists = true;
                    foreach (JProperty prop in wifiJson)
                    {
                        switch (prop.Name.ToLower())
                        {
                            case "enable":
                                if (!prop.TryGetValue(out bool en))
                                    break;
                                outputOptions.WifiSettings.Enabled = en;
                                break;
                            case "ssid":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.WifiSettings.SSID = val;
                                break;
                            case "password":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.WifiSettings.Password = val;
                                break;
                            case "ip_address":
                                if (!prop.TryGetValue(out val))
                                    break;
                                outputOptions.WifiSettings.IPAddress = ConvertIpToString(val);
                                break;
                        }
                    }
                }
                return outputOptions;
            }
            catch (OperationCanceledException) { return null; }
            catch (Exception exc)
            {
                // Any parse or transport failure other than cancellation is wrapped with the
                // connection and method name.
                throw new CameraParamsReceptionException(
                    conString,
                    nameof(GetNetworkOptionsAsync),
                    exc);
            }
        }

        /// <summary>
        /// Sends only what differs between oldSet and newSet. After a send without error it ends
        /// the authorization session if one was created. Cancellation is swallowed, and other
        /// errors become CameraParamsSetException.
        /// </summary>
        public async Task SetNetworkOptionsAsync(NetworkSettings oldSet, NetworkSettings newSet, CancellationToken token = default)
        {
            try
            {
                string json = GetJsonStringForRequest(oldSet, newSet);
                await SendRequestAsync(
                    "http://" + conString.HttpHost + "/API/NetworkConfig/NetBase/Set",
                    HttpMethod.Post,
                    () => { return GetJsonHttpContent(json); },
                    token).ConfigureAwait(false);

                // This is reached only after SendRequestAsync returns without throwing, so a
                // failed set leaves the session as it was.
                if (auth.AuthorizationSessionCreated)
                    auth.StopAuthSession();
            }
            catch (OperationCanceledException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, nameof(SetNetworkOptionsAsync), exc);
            }
        }
        private static string GetJsonStringForRequest(NetworkSettings oldSet, NetworkSettings newSet)
        {
            var setJson = new JObject();
            foreach (var newInterface in newSet.EthernetSettings)
            {
                // Interfaces are paired by Name. A new interface with no counterpart in oldSet is
                // not sent at all.
                var prevInterface = oldSet.EthernetSettings.Where(eth => eth.Name == newInterface.Name).FirstOrDefault();
                if (prevInterface == null)
                    continue;
                var interfaceJson = new JObject();

                // When DHCP is on, only dhcp:true is sent and the static address fields are left
                // out, even if they changed.
                if (newInterface.DHCPOn == true)
                {
                    interfaceJson.Add(new JProperty("dhcp", true));
                }
                else
                {
                    // DHCPOn is nullable. dhcp:false is sent only when it is explicitly false and
                    // differs from the old value, so null sends no dhcp key.
                    if (newInterface.DHCPOn != null && newInterface.DHCPOn != prevInterface.DHCPOn)
                        interfaceJson.Add(new JProperty("dhcp", false));
                    // String != compares by value, so an address is sent only when its text
                    // differs from the old one, null included.
                    if (newInterface.IPAddress != prevInterface.IPAddress)
                        interfaceJson.Add(new JProperty("ip_address", newInterface.IPAddress));
                    if (newInterface.SubnetMask != prevInterface.SubnetMask)
                        interfaceJson.Add(new JProperty("subnet_mask", newInterface.SubnetMask));
                    if (newInterface.GatewayAvailable
                        && newInterface.Gateway != prevInterface.Gateway)
                        interfaceJson.Add(new JProperty("gateway", newInterface.Gateway));
                    if (newInterface.DNS1Available
                        && newInterface.DNS1 != prevInterface.DNS1)
                        interfaceJson.Add(new JProperty("dns1", newInterface.DNS1));
                    if (newInterface.DNS2Available
                        && newInterface.DNS2 != prevInterface.DNS2)
                        interfaceJson.Add(new JProperty("dns2", newInterface.DNS2));
                }
                // An interface with no changed fields adds no empty object to the body.
                if (interfaceJson.HasValues)
                    setJson.Add(new JProperty(newInterface.Name, interfaceJson));
            }

            var pppoe = new JObject();
            // PPPoE fields are compared one by one against oldSet, with no presence check, and
            // only the changed ones are sent.
            if (newSet.PppoeSettings.Enabled
                != oldSet.PppoeSettings.Enabled)
                pppoe.Add(new JProperty("enable", newSet.PppoeSettings.Enabled));
            if (newSet.PppoeSettings.UserName
                != oldSet.PppoeSettings.UserName)
                pppoe.Add(new JProperty("username", newSet.PppoeSettings.UserName));
            if (newSet.PppoeSettings.Password
                != oldSet.PppoeSettings.Password)
                pppoe.Add(new JProperty("password", newSet.PppoeSettings.Password));
            if (newSet.PppoeSettings.IPAddress
                != oldSet.PppoeSettings.IPAddress)
                pppoe.Add(new JProperty("ip_address", newSet.PppoeSettings.IPAddress));
            if (pppoe.HasValues)
                setJson.Add(new JProperty("pppoe", pppoe));

            // Mobile and Wi-Fi sections are considered only when the new settings mark them as
            // existing, as set during parsing from the device reply.
            if (newSet.MobileSettings.Exists)
            {
                var wireless = new JObject();
                if (newSet.MobileSettings.Enabled
                        != oldSet.MobileSettings.Enabled)
                    wireless.Add(new JProperty("enable", newSet.MobileSettings.Enabled));
                if (newSet.MobileSettings.AccessPointName
                        != oldSet.MobileSettings.AccessPointName)
                    wireless.Add(new JProperty("apn", newSet.MobileSettings.AccessPointName));
                if (newSet.MobileSettings.Login
                        != oldSet.MobileSettings.Login)
                    wireless.Add(new JProperty("username", newSet.MobileSettings.Login));
                if (newSet.MobileSettings.Password
                        != oldSet.MobileSettings.Password)
                    wireless.Add(new JProperty("password", newSet.MobileSettings.Password));
                if (newSet.MobileSettings.IPAddress
                        != oldSet.MobileSettings.IPAddress)
                    wireless.Add(new JProperty("ip_address", newSet.MobileSettings.IPAddress));
                if (newSet.MobileSettings.SubnetMask
                    != oldSet.MobileSettings.SubnetMask)
                    wireless.Add(new JProperty("subnet_mask", newSet.MobileSettings.SubnetMask));
                if (newSet.MobileSettings.Gateway
                    != oldSet.MobileSettings.Gateway)
                    wireless.Add(new JProperty("gateway", newSet.MobileSettings.Gateway));
                if (newSet.MobileSettings.DNS1
                    != oldSet.MobileSettings.DNS1)
                    wireless.Add(new JProperty("dns1", newSet.MobileSettings.DNS1));
                if (newSet.MobileSettings.DNS2
                    != oldSet.MobileSettings.DNS2)
                    wireless.Add(new JProperty("dns2", newSet.MobileSettings.DNS2));

                if (wireless.HasValues)
                    setJson.Add(new JProperty("3g", wireless));
            }

            if (newSet.WifiSettings.Exists)
            {
                var wifi = new JObject();
                if (newSet.WifiSettings.Enabled
                        != oldSet.WifiSettings.Enabled)
                    wifi.Add(new JProperty("enable", newSet.WifiSettings.Enabled));
                if (newSet.WifiSettings.SSID
                        != oldSet.WifiSettings.SSID)
                    wifi.Add(new JProperty("ssid", newSet.WifiSettings.SSID));
                if (newSet.WifiSettings.Password
                        != oldSet.WifiSettings.Password)
                    wifi.Add(new JProperty("password", newSet.WifiSettings.Password));
                if (newSet.WifiSettings.IPAddress
                    != oldSet.WifiSettings.IPAddress)
                    wifi.Add(new JProperty("ip_address", newSet.WifiSettings.IPAddress));

                if (wifi.HasValues)
                    setJson.Add(new JProperty("wifi", wifi));
            }

            // Only the first Ethernet entry's WebPort is used, because parsing gives every
            // interface the same port. A null new port, or one equal to the old port, sends no
            // port entry.
            ushort? webPortNew = newSet.EthernetSettings?.FirstOrDefault()?.WebPort;
            ushort? webPortOld = oldSet.EthernetSettings?.FirstOrDefault()?.WebPort;
            if (webPortNew.HasValue && webPortNew != webPortOld)
            {
                // The port is sent as a one-element array describing the TCP web service, in the
                // same internal_port form that parsing reads.
                JProperty port_web = new JProperty("port",
                    new JArray(
                        new JObject(
                            new JProperty("service", "Web"),
                            new JProperty("protocol", "TCP"),
                            new JProperty("internal_port", webPortNew)
                            )));
                setJson.Add(port_web);
            }

            // Every changed section is nested under a top-level data key, matching the shape of
            // the Get reply.
            return new JObject(new JProperty("data", setJson)).ToString();
        }
        internal static string ConvertIpToString(string ip)
        {
            string resultIp = ip.Replace(".0", ".").Replace(".0", ".");
            while (resultIp.StartsWith("0") && resultIp[1] != '.')
                resultIp = resultIp.Substring(1);
            return resultIp;
        }
    }

    /// <summary>
    /// Sends a maintenance reset whose body must carry a secondary authentication value fetched
    /// just before the request.
    /// </summary>
    internal class ResetRKRequest : BaseRKRequest
    {
        public ResetRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(authorizationContext, conString, networkTimeouts)
        { }

        /// <summary>
        /// Gets the secondary authentication pair first, because the body cannot be built without
        /// it, and then posts the reset. Cancellation at either await is swallowed, and other
        /// failures become CameraParamsSetException.
        /// </summary>
        public async Task SendAsync(bool saveNetworkSettings, CancellationToken token = default)
        {
            try
            {
                var requestStr = "http://" + conString.HttpHost + "/API/Maintenance/Reset/Set";
                // The pair comes back as a Tuple whose Item1 is placed in cipher and whose Item2
                // in seq in the body below.
                var secondaryAuthentication = await auth.GetBaseSecondaryAuthentication(conString, networkTimeouts, token).ConfigureAwait(false);
                var jsonStr = GetJsonStringForRequest(secondaryAuthentication, saveNetworkSettings);

                var response = await SendRequestAsync(
                    requestStr,
                    HttpMethod.Post,
                    () => { return GetJsonHttpContent(jsonStr); },
                    token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, nameof(SendAsync), exc);
            }
        }

        /// <summary>
        /// Every reset category is sent as true except network, which is the inverse of
        /// saveNetworkSettings. Passing true therefore sends network:false, which keeps the network
        /// settings out of the reset.
        /// </summary>
        private static string GetJsonStringForRequest(Tuple<string, int> secondaryAuthentication, bool saveNetworkSettings)
        {
            return new JObject(
                    new JProperty("version", "1.0"),
                    new JProperty("data",
                        new JObject(
                            new JProperty("base_secondary_authentication",
                                new JObject(
                                    new JProperty("seq", secondaryAuthentication.Item2),
                                    new JProperty("cipher", secondaryAuthentication.Item1)
                                    )),
                            new JProperty("channel", true),
                            new JProperty("record", true),
                            new JProperty("alarm", true),
                            new JProperty("network", !saveNetworkSettings),
                            new JProperty("storage", true),
                            new JProperty("system", true)
                            ))).ToString();
        }
    }

    /// <summary>
    /// Reads the device identity and firmware details from SystemInfo/Base.
    /// </summary>
    internal class SystemInfoRKRequest : BaseRKRequest
    {
        public SystemInfoRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(authorizationContext, conString, networkTimeouts)
        { }

        /// <summary>
        /// Returns SysOptions together with the MAC address, which is kept apart because SysOptions
        /// is not given a field for it. The MAC is an empty string when the reply has no
        /// mac_address. Cancellation returns null.
        /// </summary>
        public async Task<Tuple<SysOptions, string>> GetSysOptionsAsync(CancellationToken token = default)
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/SystemInfo/Base/Get";
                var response = await SendRequestAsync(requestStr, HttpMethod.Post, null, token).ConfigureAwait(false);
                var result = new SysOptions();
                // Unlike the network parser this has no null check, so a reply without data makes
                // the foreach throw, and that is reported as CameraParamsReceptionException.
                var dataJson = JObject.Parse(response.BodyLinesStr)["data"];

                string val = string.Empty;
                string mac = string.Empty;
                foreach (JProperty prop in dataJson)
                {
                    switch (prop.Name.ToLower())
                    {
                        case "device_name":
                            if (!prop.TryGetValue(out val))
                                break;
                            result.SysName = val;
                            break;
                        case "device_type":
                            if (!prop.TryGetValue(out val))
                                break;
                            result.SysModel = val;
                            break;
                        case "video_format":
                            if (!prop.TryGetValue(out val))
                                break;
                            // Only PAL, compared case-insensitively, maps to PAL. Any other
                            // readable value, including an unknown one, is taken as NTSC.
                            result.SysStandart = val.ToUpper() == "PAL" ? Peldatro.AudioVideoFormats.TVSystem.PAL : Peldatro.AudioVideoFormats.TVSystem.NTSC;
                            break;
                        case "software_version":
                            if (!prop.TryGetValue(out val))
                                break;
                            result.SysVer = val;
                            break;
                        case "ie_client_version":
                            if (!prop.TryGetValue(out val))
                                break;
                            result.SysWebVer = val;
                            break;
                        case "mac_address":
                            if (!prop.TryGetValue(out val))
                                break;
                            mac = val;
                            break;
                    }
                }
                return Tuple.Create(result, mac);
            }
            catch (OperationCanceledException) { return null; }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    nameof(GetSysOptionsAsync),
                    exc);
            }
        }
    }
}
