/*
 * Reads and writes device settings through XML documents POSTed to the /xmlservice path on the
 * connection's host. Get methods build an item list for one settings group, send it, and pass the
 * reply text to Parse, which fills a fresh SettingsAggregator from name=value items. Set, reboot
 * and reset build command documents and go through SendRequestWithContentAsync, which checks both
 * the HTTP status and the reply body. One synchronous read uses HttpWebRequest instead of
 * HttpClient but shares the same request builder and parser. Caller-requested cancellation and
 * unauthorized responses propagate unchanged, while other failures are wrapped in camera
 * exceptions that carry the connection string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using log4net;
using VideoSource;

namespace Peldatro.SMSeries.Requests
{
    public class XmlserviceRequest : SMSeriesRequest
    {
        /// <summary>
        /// Number of web accounts asked for and parsed; accounts are named from 1 to this count,
        /// and Parse stores account i at UserOptions index i - 1.
        /// </summary>
        readonly int AccountsCount = 5;

        public XmlserviceRequest(ConString conString,  INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }
        /// <summary>
        /// Asks for the network, system and user-account items in one request, so a single round
        /// trip fills every part of the aggregator.
        /// </summary>
        public async Task<SettingsAggregator> GetAllSettingsAsync(CancellationToken cancelToken = default)
        {
            return await GetSettingsAsync(SettingsGroup.All, cancelToken).ConfigureAwait(false);
        }

        public async Task<NetworkSettings> GetNetworkSettingsAsync(CancellationToken cancelToken = default)
        {
            // Only network items are requested, so the other parts of the returned aggregator hold
            // whatever a new SettingsAggregator starts with.
            return (await GetSettingsAsync(SettingsGroup.Network, cancelToken).ConfigureAwait(false)).NetworkSettings;
        }

        public async Task<SysOptions> GetSystemSettingsAsync(CancellationToken cancelToken = default)
        {
            return (await GetSettingsAsync(SettingsGroup.System, cancelToken).ConfigureAwait(false)).SysOptions;
        }
        /// <summary>
        /// Blocking counterpart of GetSystemSettingsAsync; the token is only checked between steps,
        /// so it cannot interrupt a request already in flight.
        /// </summary>
        public SysOptions GetSystemSettings(CancellationToken token = default)
        {
            return GetSettings(SettingsGroup.System, token).SysOptions;
        }

        /// <summary>
        /// Sends the Ethernet address fields, Ethernet PPPoE, VPN and web port in one set document;
        /// the reply body is checked as well as the HTTP status.
        /// </summary>
        public async Task SetEthernetSettingsAsync(NetworkSettings set, CancellationToken cancelToken = default)
        {
            await SendRequestWithContentAsync(CreateEthernetSetRequestXmlContent(set), cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the WiFi address fields, WiFi PPPoE, VPN and web port in one set document, through
        /// the same send path as the Ethernet variant.
        /// </summary>
        public async Task SetWifiSettingsAsync(NetworkSettings set, CancellationToken cancelToken = default)
        {
            await SendRequestWithContentAsync(CreateWifiSetRequestXmlContent(set), cancelToken).ConfigureAwait(false);
        }

        public async Task RebootAsync(CancellationToken cancelToken = default)
        {
            await SendRequestWithContentAsync(CreateRebootRequestXmlContent(), cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// When saveNetworkSettings is true, the reset document carries an extra item before the
        /// reset command.
        /// </summary>
        public async Task ResetAsync(bool saveNetworkSettings, CancellationToken cancelToken = default)
        {
            await SendRequestWithContentAsync(CreateResetRequestXmlContent(saveNetworkSettings), cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the get document for the group, POSTs it and parses the reply text; a reply with
        /// no matching items still yields an aggregator with default values.
        /// </summary>
        private async Task<SettingsAggregator> GetSettingsAsync(SettingsGroup sg, CancellationToken token)
        {
            SettingsAggregator settings = new SettingsAggregator();
            try
            {
                var requestXmlContent = CreateGetRequestXmlContent(sg);
                var xmlHttpContent = GetXmlHttpContent(requestXmlContent);
                // A new client is created for each call and disposed when the response has been
                // read.
                using (var client = Peldatro.WebSourceView.HttpSource.GetHttpClient(conString, networkTimeouts, true, false, true))
                {
                    using (var httpMessage = new HttpRequestMessage())
                    {
                        httpMessage.Method = HttpMethod.Post;
                        httpMessage.Content = xmlHttpContent;
                        httpMessage.RequestUri = new Uri($"http://{conString.Host}/xmlservice");
                        // Asks the server to keep the connection open, matching the KeepAlive
                        // setting of the synchronous path.
                        httpMessage.Headers.Add("Connection", "Keep-Alive");
                        using (var response = await client.SendAsync(httpMessage, token).ConfigureAwait(false))
                        {
                            // Uses the inherited check that takes both the request and the
                            // response, so a non-success reply throws before the body is read.
                            EnsureSuccessStatusCode(httpMessage, response);
                            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // Parse errors such as malformed XML or duplicate item names surface
                            // here and are wrapped by the general catch below.
                            settings = Parse(responseContent);
                            return settings;
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Rethrown only when the caller's token fired; a cancellation raised for any other
                // reason, such as an HttpClient timeout, falls to the general catch and gets
                // wrapped.
                throw;
            }
            catch (CameraUnauthorizedResponseException)
            {
                throw;
            }
            catch (Exception e)
            {
                // The parameter name is built from the group, so SettingsGroup.Network is reported
                // as "NetworkSettings".
                throw new CameraParamsReceptionException(conString, $"{sg}Settings", e);
            }

            return settings;
        }


        /// <summary>
        /// Synchronous read through HttpWebRequest that produces the same aggregator as
        /// GetSettingsAsync for the same group.
        /// </summary>
        private SettingsAggregator GetSettings(SettingsGroup sg, CancellationToken token)
        {
            SettingsAggregator settings = new SettingsAggregator();
            HttpWebRequest request = null;

            // The body is encoded before the request is made, so ContentLength below is set to the
            // UTF-8 byte count rather than the character count.
            byte[] content = Encoding.UTF8.GetBytes(CreateGetRequestXmlContent(sg));
            try
            {
                request = WebSourceView.HttpSource.GetWebRequest($"http://{conString.Host}/xmlservice", conString, networkTimeouts, true, true, "POST");
                request.ContentType = "text/xml";
                request.ContentLength = content.Length;
                request.KeepAlive = true;
                // The request stream is written and closed before GetResponse is called, which
                // sends the complete body first.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(content, 0, content.Length);
                    stream.Close();
                }

                // Cancellation is only checked between the blocking calls; a pending write or
                // response wait runs to completion or timeout.
                token.ThrowIfCancellationRequested();

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    EnsureSuccessStatusCode(request, response);

                    token.ThrowIfCancellationRequested();

                    // The response body is read as text and handed to the same Parse used by the
                    // async path.
                    settings = Parse(GetResponseBodyLines(response));
                }
            }
            catch (OperationCanceledException)
            {
                // Unlike the async paths, any OperationCanceledException is rethrown here,
                // whichever source raised it.
                throw;
            }
            catch (CameraUnauthorizedResponseException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Aborts the request on any other failure so the pending connection is released
                // before the exception is wrapped.
                request?.Abort();
                throw new CameraParamsSetException(conString, $"GetSettings", e);
            }

            return settings;
        }

        /// <summary>
        /// Shared send path for every command that changes the device, such as set, reboot and
        /// reset; it returns nothing and reports failure only through exceptions.
        /// </summary>
        private async Task SendRequestWithContentAsync(string requestSettingsXmlContent, CancellationToken token)
        {
            try
            {
                var xmlHttpContent = GetXmlHttpContent(requestSettingsXmlContent);
                using (var client = Peldatro.WebSourceView.HttpSource.GetHttpClient(conString, networkTimeouts, true, false, true))
                {
                    using (var httpMessage = new HttpRequestMessage())
                    {
                        httpMessage.Method = HttpMethod.Post;
                        httpMessage.Content = xmlHttpContent;
                        httpMessage.RequestUri = new Uri($"http://{conString.Host}/xmlservice");
                        httpMessage.Headers.Add("Connection", "Keep-Alive");
                        using (var response = await client.SendAsync(httpMessage, token).ConfigureAwait(false))
                        {
                            // The standard HttpResponseMessage check throws HttpRequestException
                            // on a non-success status, and the general catch below then wraps it.
                            response.EnsureSuccessStatusCode();
                            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // The reply body goes through the inherited return-code check as well,
                            // so the request counts as done only when both checks pass.
                            EnsureSuccessRetCode(responseContent);
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Same filter as in GetSettingsAsync: only the caller's own cancellation escapes
                // unwrapped.
                throw;
            }
            catch (CameraUnauthorizedResponseException)
            {
                throw;
            }
            catch (Exception re)
            {
                // Every other failure, including a status or return-code failure, is reported as a
                // parameter-set exception.
                throw new CameraParamsSetException(conString, $"SendRequestWithContentAsync", re);
            }
        }

        /// <summary>
        /// Builds a get document that lists one item per setting name; the parser later looks up
        /// those same names case-insensitively in the reply.
        /// </summary>
        private string CreateGetRequestXmlContent(SettingsGroup set)
        {
            StringBuilder xmlContent = new StringBuilder();
            // The root element carries cmd="get", which marks this document as a read; the set
            // builders use the same header with cmd="set".
            string tagStart = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" + "<FanvilConfiguration  Beep=\"no\" cmd=\"get\" >\r\n";
            string tagEnd = "</FanvilConfiguration>";
            // Each item holds one setting name padded with spaces; the reply is expected to return
            // items in name=value form.
            string parametr = "<item> {0} </item> \r\n";
            void GetNetworkSettingsRequestParams()
            {
                xmlContent.AppendFormat(parametr, "net.static.IP");
                xmlContent.AppendFormat(parametr, "net.static.SubnetMask");
                xmlContent.AppendFormat(parametr, "net.static.Gateway");
                xmlContent.AppendFormat(parametr, "net.static.PrimaryDNS");
                xmlContent.AppendFormat(parametr, "net.static.SecondaryDNS");
                xmlContent.AppendFormat(parametr, "net.dhcp.Enabled");
                xmlContent.AppendFormat(parametr, "net.pppoe.Enabled");
                xmlContent.AppendFormat(parametr, "net.pppoe.User");
                xmlContent.AppendFormat(parametr, "net.pppoe.Password");
                xmlContent.AppendFormat(parametr, "net.wifi.WIFIEnable");
                xmlContent.AppendFormat(parametr, "net.wifi.WANIP");
                xmlContent.AppendFormat(parametr, "net.wifi.WANSubnetMask");
                xmlContent.AppendFormat(parametr, "net.wifi.WANGateway");
                xmlContent.AppendFormat(parametr, "net.wifi.PrimaryDNS");
                xmlContent.AppendFormat(parametr, "net.wifi.SecondaryDNS");
                xmlContent.AppendFormat(parametr, "net.wifi.EnableDHCP");
                xmlContent.AppendFormat(parametr, "net.wifi.EnablePPPoE");
                xmlContent.AppendFormat(parametr, "net.wifi.PPPoEUser");
                xmlContent.AppendFormat(parametr, "net.wifi.PPPoEPassword");

                xmlContent.AppendFormat(parametr, "info.net.NetworkType");
                xmlContent.AppendFormat(parametr, "info.net.IPAddress");
                xmlContent.AppendFormat(parametr, "info.net.SubnetMask");
                xmlContent.AppendFormat(parametr, "info.net.Gateway");
                xmlContent.AppendFormat(parametr, "info.net.DNS1");
                xmlContent.AppendFormat(parametr, "info.net.DNS2");
                xmlContent.AppendFormat(parametr, "info.dev.Mac");
                xmlContent.AppendFormat(parametr, "info.dev.WifiMac");
                xmlContent.AppendFormat(parametr, "net.NetPriority");
                xmlContent.AppendFormat(parametr, "vpn.Enabled");
                xmlContent.AppendFormat(parametr, "vpn.l2tp.ServerAddress");
                xmlContent.AppendFormat(parametr, "vpn.l2tp.UserName");
                xmlContent.AppendFormat(parametr, "vpn.l2tp.Password");
                xmlContent.AppendFormat(parametr, "web.WebPort");
            }
            void GetSystemSettingsRequestParams()
            {
                xmlContent.AppendFormat(parametr, "info.dev.Model");
                xmlContent.AppendFormat(parametr, "info.sys.FwVersion");
            }
            void GetUserSettingsRequestParams()
            {
                // With AccountsCount 5 this appends 15 items, a name, password and level for each
                // account numbered 1 to 5.
                for (int i = 1; i <= AccountsCount; i++)
                {
                    xmlContent.AppendFormat(parametr, $"web.account.{i}.Name");
                    xmlContent.AppendFormat(parametr, $"web.account.{i}.Password");
                    xmlContent.AppendFormat(parametr, $"web.account.{i}.Level");
                }
            }

            xmlContent.Append(tagStart);
            // A group value not listed in the switch produces a document with the header and
            // closing tag but no items.
            switch (set)
            {
                case SettingsGroup.Network: GetNetworkSettingsRequestParams(); break;
                case SettingsGroup.System: GetSystemSettingsRequestParams(); break;
                case SettingsGroup.Users: GetUserSettingsRequestParams(); break;
                // All appends the network, system and user items in that order, in one document.
                case SettingsGroup.All: 
                    GetNetworkSettingsRequestParams();
                    GetSystemSettingsRequestParams();
                    GetUserSettingsRequestParams();
                    break;
            }
            xmlContent.Append(tagEnd);
            return xmlContent.ToString();
        }

        /// <summary>
        /// Builds a set document from the Ethernet, Ethernet PPPoE and VPN parts of the settings;
        /// each item reads name=value.
        /// </summary>
        private String CreateEthernetSetRequestXmlContent(NetworkSettings nSet)
        {
            StringBuilder xmlContent = new StringBuilder();
            string tagStart = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" + "<FanvilConfiguration  Beep=\"no\" cmd=\"set\" >\r\n";
            string tagEnd = "</FanvilConfiguration>";
            string parametr = "<item> {0}={1} </item> \r\n";

            xmlContent.Append(tagStart);
            // Address values are inserted through their string form without XML escaping, unlike
            // the user names, passwords and server address below.
            xmlContent.AppendFormat(parametr, "net.static.IP", nSet.EthernetSettings.IPAddress);
            xmlContent.AppendFormat(parametr, "net.static.SubnetMask", nSet.EthernetSettings.SubnetMask);
            xmlContent.AppendFormat(parametr, "net.static.Gateway", nSet.EthernetSettings.Gateway);
            xmlContent.AppendFormat(parametr, "net.static.PrimaryDNS", nSet.EthernetSettings.DNS1);
            xmlContent.AppendFormat(parametr, "net.static.SecondaryDNS", nSet.EthernetSettings.DNS2);
            // A null DHCPOn is sent as "0", the same as false; booleans are always written as "1"
            // or "0".
            xmlContent.AppendFormat(parametr, "net.dhcp.Enabled", nSet.EthernetSettings.DHCPOn.GetValueOrDefault() ? "1" : "0");
            xmlContent.AppendFormat(parametr, "web.WebPort", nSet.EthernetSettings.WebPort);

            xmlContent.AppendFormat(parametr, "net.pppoe.Enabled", nSet.EthernetPppoeSettings.Enabled ? "1" : "0");
            // SecurityElement.Escape replaces characters such as <, &, and quotes with entities,
            // so free-text values cannot break the item markup.
            xmlContent.AppendFormat(parametr, "net.pppoe.User", SecurityElement.Escape(nSet.EthernetPppoeSettings.UserName));
            xmlContent.AppendFormat(parametr, "net.pppoe.Password", SecurityElement.Escape(nSet.EthernetPppoeSettings.Password));

            xmlContent.AppendFormat(parametr, "vpn.Enabled", nSet.VpnSettings.Enabled ? "1" : "0");
            xmlContent.AppendFormat(parametr, "vpn.l2tp.ServerAddress", SecurityElement.Escape(nSet.VpnSettings.ServerURL));
            xmlContent.AppendFormat(parametr, "vpn.l2tp.UserName", SecurityElement.Escape(nSet.VpnSettings.UserName));
            xmlContent.AppendFormat(parametr, "vpn.l2tp.Password", SecurityElement.Escape(nSet.VpnSettings.Password));
            xmlContent.Append(tagEnd);
            return xmlContent.ToString();
        }

        /// <summary>
        /// WiFi counterpart of the Ethernet builder; it writes the WiFi address and WiFi PPPoE
        /// items instead of the Ethernet ones, plus the same web port and VPN items.
        /// </summary>
        private string CreateWifiSetRequestXmlContent(NetworkSettings nSet)
        {
            StringBuilder xmlContent = new StringBuilder();
            string tagStart = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" + "<FanvilConfiguration  Beep=\"no\" cmd=\"set\" >\r\n";
            string tagEnd = "</FanvilConfiguration>";
            string parametr = "<item> {0}={1} </item> \r\n";

            xmlContent.Append(tagStart);
            xmlContent.AppendFormat(parametr, "net.wifi.WIFIEnable", nSet.WifiSettings.Enabled ? "1" : "0");
            xmlContent.AppendFormat(parametr, "net.wifi.WANIP", nSet.WifiSettings.IPAddress);
            xmlContent.AppendFormat(parametr, "net.wifi.WANSubnetMask", nSet.WifiSettings.SubnetMask);
            xmlContent.AppendFormat(parametr, "net.wifi.WANGateway", nSet.WifiSettings.Gateway);
            xmlContent.AppendFormat(parametr, "net.wifi.PrimaryDNS", nSet.WifiSettings.DNS1);
            xmlContent.AppendFormat(parametr, "net.wifi.SecondaryDNS", nSet.WifiSettings.DNS2);
            xmlContent.AppendFormat(parametr, "net.wifi.EnableDHCP", nSet.WifiSettings.DHCPOn.GetValueOrDefault() ? "1" : "0");

            xmlContent.AppendFormat(parametr, "net.wifi.EnablePPPoE", nSet.WifiPppoeSettings.Enabled ? "1" : "0");
            xmlContent.AppendFormat(parametr, "net.wifi.PPPoEUser", SecurityElement.Escape(nSet.WifiPppoeSettings.UserName));
            xmlContent.AppendFormat(parametr, "net.wifi.PPPoEPassword", SecurityElement.Escape(nSet.WifiPppoeSettings.Password));

            // The web port is taken from EthernetSettings here too, since Parse stores the single
            // port value only there.
            xmlContent.AppendFormat(parametr, "web.WebPort", nSet.EthernetSettings.WebPort);

            xmlContent.AppendFormat(parametr, "vpn.Enabled", nSet.VpnSettings.Enabled ? "1" : "0");
            xmlContent.AppendFormat(parametr, "vpn.l2tp.ServerAddress", SecurityElement.Escape(nSet.VpnSettings.ServerURL));
            xmlContent.AppendFormat(parametr, "vpn.l2tp.UserName", SecurityElement.Escape(nSet.VpnSettings.UserName));
            xmlContent.AppendFormat(parametr, "vpn.l2tp.Password", SecurityElement.Escape(nSet.VpnSettings.Password));
            xmlContent.Append(tagEnd);
            return xmlContent.ToString();
        }

        /// <summary>
        /// Builds an execute document with one reboot command item; unlike the set documents it has
        /// a different root element and beeps.
        /// </summary>
        private string CreateRebootRequestXmlContent()
        {
            StringBuilder xmlContent = new StringBuilder();
            xmlContent.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?> ");
            xmlContent.AppendLine("<FanvilPhoneExecute Beep=\"yes\" >");
            xmlContent.AppendLine("<ExecuteItem>URI=\"Cmd:reboot\"</ExecuteItem>");
            xmlContent.AppendLine("</FanvilPhoneExecute>");
            return xmlContent.ToString();
        }

        private string CreateResetRequestXmlContent(bool saveNetworkSettings)
        {
            StringBuilder xmlContent = new StringBuilder();
            xmlContent.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?> ");
            xmlContent.AppendLine("<FanvilPhoneExecute Beep=\"yes\" >");
            if (saveNetworkSettings)
                xmlContent.AppendLine("<ExecuteItem> reserve=\"net\" </ExecuteItem>");
            xmlContent.AppendLine("<ExecuteItem>URI=\"Cmd:reset\"</ExecuteItem>");
            xmlContent.AppendLine("</FanvilPhoneExecute>");
            return xmlContent.ToString();
        }

        /// <summary>
        /// Turns a reply into settings in two stages: it first collects every item into a
        /// lowercased name-to-value dictionary, then reads named keys in a fixed order where later
        /// steps may overwrite earlier ones.
        /// </summary>
        SettingsAggregator Parse(string xmlContent)
        {
            SettingsAggregator settings = new SettingsAggregator();

            var rcd = new Dictionary<string, string>();
            XmlDocument xDoc = new XmlDocument();
            // Malformed XML throws XmlException here; callers catch and wrap it.
            xDoc.LoadXml(xmlContent);
            XmlNodeList xnl = xDoc.GetElementsByTagName("item");
            foreach (XmlNode node in xnl)
            {
                string[] itemName = node.InnerText.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                // Items with no '=' or an empty side are skipped; a duplicate item name makes Add
                // throw, which fails the whole parse.
                if (itemName.Length == 2)
                    rcd.Add(itemName[0].Trim(new char[] { ' ' }).ToLower(), itemName[1].Remove(itemName[1].Length - 1));
            }

            // Reports a hit only when the key is present and its value is non-empty, so an empty
            // value leaves the target property unchanged.
            bool TryGetValue(string key, out string val, bool trimSpace = true)
            {
                return rcd.TryGetValue(key.ToLower(), out val) && !String.IsNullOrEmpty(val);
            }

            // The static Ethernet addresses are read first; the DHCP, PPPoE and priority steps
            // below may clear or replace them.
            if (TryGetValue("net.static.IP", out string tmpStr)) settings.NetworkSettings.EthernetSettings.IPAddress = tmpStr;
            if (TryGetValue("net.static.SubnetMask", out tmpStr)) settings.NetworkSettings.EthernetSettings.SubnetMask = tmpStr;
            if (TryGetValue("net.static.Gateway", out tmpStr)) settings.NetworkSettings.EthernetSettings.Gateway = tmpStr;
            if (TryGetValue("net.static.PrimaryDNS", out tmpStr)) settings.NetworkSettings.EthernetSettings.DNS1 = tmpStr;
            if (TryGetValue("net.static.SecondaryDNS", out tmpStr)) settings.NetworkSettings.EthernetSettings.DNS2 = tmpStr;
            // A port that is not a whole number in 0 to 65535 fails ushort.TryParse and leaves
            // WebPort unchanged.
            if (TryGetValue("web.WebPort", out tmpStr) && ushort.TryParse(tmpStr, out ushort webPortValue))
                settings.NetworkSettings.EthernetSettings.WebPort = webPortValue;

            if (TryGetValue("net.dhcp.Enabled", out tmpStr))
            {
                settings.NetworkSettings.EthernetSettings.DHCPOn = tmpStr != "0";
                // Any value other than "0" turns DHCP on, and the static addresses read above are
                // then blanked to empty strings.
                if (settings.NetworkSettings.EthernetSettings.DHCPOn == true)
                {
                    settings.NetworkSettings.EthernetSettings.IPAddress =
                    settings.NetworkSettings.EthernetSettings.SubnetMask =
                    settings.NetworkSettings.EthernetSettings.Gateway =
                    settings.NetworkSettings.EthernetSettings.DNS1 = settings.NetworkSettings.EthernetSettings.DNS2 = "";
                }
            }

            // Only a value 17 characters long, six two-character groups with five separators, is
            // converted; any other length leaves the MAC unset.
            if (TryGetValue("info.dev.Mac", out tmpStr))
                if (tmpStr.Length == 17)
                    settings.NetworkSettings.EthernetSettings.MacAddress = MACAddress.StringToMacAddress(tmpStr);

            if (TryGetValue("info.dev.WifiMac", out tmpStr))
                if (tmpStr.Length == 17)
                    settings.NetworkSettings.WifiSettings.MacAddress = MACAddress.StringToMacAddress(tmpStr);

            // Enabled PPPoE also blanks the Ethernet addresses, whether or not DHCP already did.
            if (TryGetValue("net.pppoe.Enabled", out tmpStr))
            {
                settings.NetworkSettings.EthernetPppoeSettings.Enabled = tmpStr != "0";
                if (settings.NetworkSettings.EthernetPppoeSettings.Enabled)
                {
                    settings.NetworkSettings.EthernetSettings.IPAddress =
                    settings.NetworkSettings.EthernetSettings.SubnetMask =
                    settings.NetworkSettings.EthernetSettings.Gateway =
                    settings.NetworkSettings.EthernetSettings.DNS1 = settings.NetworkSettings.EthernetSettings.DNS2 = "";
                }
            }

            if (TryGetValue("net.pppoe.User", out tmpStr)) settings.NetworkSettings.EthernetPppoeSettings.UserName = tmpStr;
            if (TryGetValue("net.pppoe.Password", out tmpStr)) settings.NetworkSettings.EthernetPppoeSettings.Password = tmpStr;

            // The WiFi fields follow the same pattern as Ethernet: the static values first, then
            // DHCP and PPPoE may blank them.
            if (TryGetValue("net.wifi.WIFIEnable", out tmpStr)) settings.NetworkSettings.WifiSettings.Enabled = tmpStr != "0";
            if (TryGetValue("net.wifi.WANIP", out tmpStr)) settings.NetworkSettings.WifiSettings.IPAddress = tmpStr;
            if (TryGetValue("net.wifi.WANSubnetMask", out tmpStr)) settings.NetworkSettings.WifiSettings.SubnetMask = tmpStr;
            if (TryGetValue("net.wifi.WANGateway", out tmpStr)) settings.NetworkSettings.WifiSettings.Gateway = tmpStr;
            if (TryGetValue("net.wifi.PrimaryDNS", out tmpStr)) settings.NetworkSettings.WifiSettings.DNS1 = tmpStr;
            if (TryGetValue("net.wifi.SecondaryDNS", out tmpStr)) settings.NetworkSettings.WifiSettings.DNS2 = tmpStr;

            // Any value other than "0" enables WiFi DHCP and clears the WiFi static addresses read
            // just above.
            if (TryGetValue("net.wifi.EnableDHCP", out tmpStr))
            {
                settings.NetworkSettings.WifiSettings.DHCPOn = tmpStr != "0";
                if (settings.NetworkSettings.WifiSettings.DHCPOn == true)
                {
                    settings.NetworkSettings.WifiSettings.IPAddress =
                    settings.NetworkSettings.WifiSettings.SubnetMask =
                    settings.NetworkSettings.WifiSettings.Gateway =
                    settings.NetworkSettings.WifiSettings.DNS1 = settings.NetworkSettings.WifiSettings.DNS2 = "";
                }
            }

            // Enabled WiFi PPPoE blanks the WiFi addresses in the same way as WiFi DHCP.
            if (TryGetValue("net.wifi.EnablePPPoE", out tmpStr))
            {
                settings.NetworkSettings.WifiPppoeSettings.Enabled = tmpStr != "0";
                if (settings.NetworkSettings.WifiPppoeSettings.Enabled)
                {
                    settings.NetworkSettings.WifiSettings.IPAddress =
                    settings.NetworkSettings.WifiSettings.SubnetMask =
                    settings.NetworkSettings.WifiSettings.Gateway =
                    settings.NetworkSettings.WifiSettings.DNS1 = settings.NetworkSettings.WifiSettings.DNS2 = "";
                }
            }
            if (TryGetValue("net.wifi.PPPoEUser", out tmpStr)) settings.NetworkSettings.WifiPppoeSettings.UserName = tmpStr;
            if (TryGetValue("net.wifi.PPPoEPassword", out tmpStr)) settings.NetworkSettings.WifiPppoeSettings.Password = tmpStr;

            // The priority value selects which interface receives the live info.net addresses;
            // since this runs after the DHCP and PPPoE blanking, those values replace the blanked
            // fields.
            if (TryGetValue("net.NetPriority", out tmpStr))
            {
                // A value starting "01" puts LAN first, and the live addresses go to
                // EthernetSettings.
                if (tmpStr.StartsWith("01"))
                {
                    settings.NetworkSettings.DeviceNetworkInterfacePriority = new[] { ConnectionMethods.LAN, ConnectionMethods.WiFi };

                    if (TryGetValue("info.net.IPAddress", out tmpStr)) settings.NetworkSettings.EthernetSettings.IPAddress = tmpStr;
                    if (TryGetValue("info.net.SubnetMask", out tmpStr)) settings.NetworkSettings.EthernetSettings.SubnetMask = tmpStr;
                    if (TryGetValue("info.net.Gateway", out tmpStr)) settings.NetworkSettings.EthernetSettings.Gateway = tmpStr;
                    if (TryGetValue("info.net.DNS1", out tmpStr)) settings.NetworkSettings.EthernetSettings.DNS1 = tmpStr;
                    if (TryGetValue("info.net.DNS2", out tmpStr)) settings.NetworkSettings.EthernetSettings.DNS2 = tmpStr;
                }
                else
                {
                    // A value starting "10" puts WiFi first and fills WiFiSettings instead; any
                    // other prefix leaves the priority and both address sets as they were.
                    if (tmpStr.StartsWith("10"))
                    {
                        settings.NetworkSettings.DeviceNetworkInterfacePriority = new[] { ConnectionMethods.WiFi, ConnectionMethods.LAN };

                        if (TryGetValue("info.net.IPAddress", out tmpStr)) settings.NetworkSettings.WifiSettings.IPAddress = tmpStr;
                        if (TryGetValue("info.net.SubnetMask", out tmpStr)) settings.NetworkSettings.WifiSettings.SubnetMask = tmpStr;
                        if (TryGetValue("info.net.Gateway", out tmpStr)) settings.NetworkSettings.WifiSettings.Gateway = tmpStr;
                        if (TryGetValue("info.net.DNS1", out tmpStr)) settings.NetworkSettings.WifiSettings.DNS1 = tmpStr;
                        if (TryGetValue("info.net.DNS2", out tmpStr)) settings.NetworkSettings.WifiSettings.DNS2 = tmpStr;
                    }
                }
            }

            // VPN fields are copied as received; only Enabled is converted, with any value other
            // than "0" meaning true.
            if (TryGetValue("vpn.Enabled", out tmpStr)) settings.NetworkSettings.VpnSettings.Enabled = tmpStr != "0";
            if (TryGetValue("vpn.l2tp.ServerAddress", out tmpStr)) settings.NetworkSettings.VpnSettings.ServerURL = tmpStr;
            if (TryGetValue("vpn.l2tp.UserName", out tmpStr)) settings.NetworkSettings.VpnSettings.UserName = tmpStr;
            if (TryGetValue("vpn.l2tp.Password", out tmpStr)) settings.NetworkSettings.VpnSettings.Password = tmpStr;

            // The model string fills both SysModel and SysName.
            if (TryGetValue("info.dev.Model", out tmpStr))
            {
                settings.SysOptions.SysModel = tmpStr;
                settings.SysOptions.SysName = tmpStr;
            }
            if (TryGetValue("info.sys.FwVersion", out tmpStr)) settings.SysOptions.SysVer = tmpStr;

            // Reads the same 1-based account names the get request asked for, storing account 1 at
            // index 0 up to account 5 at index 4.
            for (int i = 1; i <= AccountsCount; i++)
            {
                if (TryGetValue($"web.account.{i}.Name", out tmpStr)) settings.UserOptions[i - 1].Username = tmpStr;
                if (TryGetValue($"web.account.{i}.Password", out tmpStr)) settings.UserOptions[i - 1].Password = tmpStr;
                // A level that does not parse as an int leaves Level unchanged for that account.
                if (TryGetValue($"web.account.{i}.Level", out tmpStr) && int.TryParse(tmpStr, out int accessLevel))
                    settings.UserOptions[i - 1].Level = accessLevel;
            }

            return settings;
        }
    }
}
