/*
 * Talks to a networked video recorder over HTTP paths: it reads the device's /sysconfig.xml and
 * JSON endpoints to build network options, the channel list, device info, user rights and
 * recording lists, and it produces the command paths for reboot, factory reset and network
 * restart. Network options are cached in _networkOptions. The networkOptions property loads them
 * on first use through LoadNetworkConfig, which also copies them into the device context's
 * NetworkSettings, and ReleaseNetworkInfo drops the cache so the next read reloads them. All
 * access to the cache goes through networkOptionsSyncObject, and the loader nests
 * nvrDeviceContext.SyncObject inside it, so that lock order must be kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.NetworkDeviceInfo;
using Peldatro.NVR;
using Peldatro.RecordFileStreamBase;
using Peldatro.WebSourceView;
using VideoSource;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Reflection;
using System.Threading;
using System.Collections.Concurrent;
using System.Globalization;

namespace Peldatro.BDRSeries
{
    /// <summary>Конфигурация NVR 1.6, полученная  через веб-интерфейс</summary>
    internal class DeviceConfiguration16 : DeviceConfiguration
    {
        /// <summary>
        /// Shared logger for the class; in this class it is used only for warnings when a network
        /// request fails during loading.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Guards _networkOptions. C# monitors are reentrant, so a caller that already holds this
        /// lock can still trigger the lazy load, which takes the same lock again.
        /// </summary>
        private object networkOptionsSyncObject = new object();

        /// <summary>Параметры сетевых подключений</summary>
        private NetworkOptions16 _networkOptions;
        /// <summary>
        /// Lazy accessor: the first read after construction or after ReleaseNetworkInfo sends the
        /// /sysconfig.xml request plus the two JSON requests in LoadNetworkConfig. Callers read it
        /// while holding networkOptionsSyncObject.
        /// </summary>
        private NetworkOptions16 networkOptions
        {
            get
            {
                if (_networkOptions == null)
                    LoadNetworkConfig();
                return _networkOptions;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="nvrDeviceComponent">Компонент монитора к IP видеорегистратору</param>
        public DeviceConfiguration16(CommonDeviceContextBDR nvrDeviceComponent) : base(nvrDeviceComponent) { }

        /// <summary>
        /// Falls back to the standard RTSP port 554 when no options are available; a read can block
        /// on device requests while the cache is empty.
        /// </summary>
        public override int RtspPort {
            get {
                lock (networkOptionsSyncObject)
                    return networkOptions != null ? networkOptions.RtspPort : 554;
            }
        }

        /// <summary>
        /// Same pattern as RtspPort, with HTTP port 80 as the fallback.
        /// </summary>
        public override int HttpPort {
            get {
                lock (networkOptionsSyncObject)
                    return networkOptions != null ? networkOptions.WebPort : 80;
            }
        }

        #region Разное

        /// <summary>Заполнить информацию об устройстве</summary>
        public override void FillDeviceInfo() {
            // A null result leaves FirmwareVersion, DeviceModel and the MAC untouched, and each
            // key is applied only if it is present.
            var deviceInfoResult = nvrDeviceContext.GetResponseJSON("/information/sys_info_get", "GET");

            if (deviceInfoResult != null) {
                const string firmwareVersionKey = "SW";
                if (deviceInfoResult.ContainsKey(firmwareVersionKey))
                    FirmwareVersion = new FirmwareVersion(deviceInfoResult[firmwareVersionKey]);

                const string modelKey = "MODEL";
                if (deviceInfoResult.ContainsKey(modelKey))
                    DeviceModel = deviceInfoResult[modelKey];

                const string MACKey = "MAC";
                // The MAC is written into the cached options object itself, so ReleaseNetworkInfo
                // discards it along with that object.
                if (deviceInfoResult.ContainsKey(MACKey))
                    lock (networkOptionsSyncObject)
                        if (networkOptions != null)
                            networkOptions.MAC = MACAddress.StringToMacAddress(deviceInfoResult[MACKey]);
            }
        }

        #region Сетевые настройки устройства
        /// <summary>Заполнить сетевые настройки устройства</summary>
        public override void FillNetworkSettings(NVRNetworkSettings networkSettings) {
            // Base values are filled first, and the device's own network options are applied
            // afterwards.
            base.FillNetworkSettings(networkSettings);

            lock (networkOptionsSyncObject)
                if (networkOptions != null) {
                    networkOptions.CopyTo(networkSettings);
                    // networkFilled is set only when options were available to copy.
                    networkSettings.networkFilled = true;
                }
        }
        #endregion

        /// <summary>Получить команду на перезагрузку устройства</summary>
        /// <returns>Команда на перезагрузку устройства в виде текста</returns>
        public override string GetRebootCommandText() {
            return "/config/system_reboot";
        }

        /// <summary>Получить команду на сброс параметров устройства на установки по умолчанию</summary>
        /// <returns>Команда на сброс параметров устройства на установки по умолчанию в виде текста</returns>
        public override string GetSetDefaultParametersCommandText() {
            return "/config/load_default";
        }

        /// <summary>
        /// Builds the query path the device uses to apply new network settings, or returns
        /// NO_UPDATE_TEXT when the requested options do not differ from the current ones.
        /// </summary>
        public override string GetNetworkRestartCommandText(IAMNetworkOptions modifiedNetworkOptions) {
            var newParameters = modifiedNetworkOptions as NetworkOptions16;

            //проинформировать о сбросе основного шлюза
            if (!string.IsNullOrEmpty(newParameters.Gateway)) {
                // A non-empty gateway is not sent to the device: the gateway failure is published
                // through ExceptionManager, and any error raised while publishing is ignored.
                try {
                    ExceptionManager.Publish(new GatewayUpdateFailException(nvrDeviceContext.ConString));
                }
                catch { }

                // Blanks the gateway on the object the caller passed in, so the caller sees this
                // change as well.
                newParameters.Gateway = "";
            }

            // GetNetworkInfo returns a clone, so the comparison below runs against a snapshot of
            // the cache; the call can also trigger the lazy load.
            var currentParameters = GetNetworkInfo() as NetworkOptions16;
            string result = NO_UPDATE_TEXT;
            if (newParameters != currentParameters) {
                // Example: with DHCP off and web port 8080 the result reads
                // dhcp=0&ip=…&netmask=…&gateway=&priDns=…&secDns=…&httpPort=8080. Values are
                // inserted as they are, with no URL encoding, and the gateway is always empty at
                // this point.
                result = "/network/network_restart?" +
                    string.Format("dhcp={0}", newParameters.DHCPOn ? "1" : "0") +
                    string.Format("&ip={0}", newParameters.IP) +
                    string.Format("&netmask={0}", newParameters.Subnet) +
                    string.Format("&gateway={0}", newParameters.Gateway) +
                    string.Format("&priDns={0}", newParameters.DNS) +
                    string.Format("&secDns={0}", newParameters.DNS2) +
                    string.Format("&httpPort={0}", newParameters.WebPort);
            }

            return result;
        }
        #endregion

        #region Сетевая конфигурация
        /// <summary>Получить информацию о сетевых параметрах</summary>
        /// <returns>Информация о сетевых параметрах</returns>
        public override IAMNetworkOptions GetNetworkInfo() {
            // Returns a clone so callers can edit it without touching the cache; the result is
            // null only if no options are available.
            lock (networkOptionsSyncObject)
                return networkOptions != null ? (IAMNetworkOptions)networkOptions.Clone() : null;
        }

        /// <summary>Освободить информацию о сетевых параметрах</summary>
        public override void ReleaseNetworkInfo() {
            // Clears the backing field rather than going through the property, so nothing is
            // reloaded until the next read.
            lock (networkOptionsSyncObject)
                _networkOptions = null;
        }
        #endregion

        #region Запрос на подключение к устройству
        /// <summary>Получить параметры подключения по умолчанию</summary>
        /// <returns>Параметры подключения по умолчанию</returns>
        public override IAMDefaultConnectOptions GetDefaultConnectOptions() {
            return new DefaultConnectOptions() {
                DefaultConString = new ConString() {
                    login = "Admin",
                    password = "123456",
                    port = 80
                }
            };
        }
        #endregion

        #region Получение информации о файлах в архиве
        /// <summary>Получить список потоков видеозаписей на устройстве</summary>
        /// <param name="interval">Время поиска видеозаписей</param>
        /// <param name="descriptor">Таблица для видеопотоков</param>
        /// <returns>Список потоков видеозаписей</returns>
        public override List<FrameStream> GetFrameStreams(int channel, TimeSpanBound interval, DataTable descriptor) {
            List<FrameStream> frameStreams = null;

            try {
                // The device expects local times as yyyyMMddHHmmss. A failed request or a missing
                // body is passed on to the caller.
                var response = nvrDeviceContext.GetResponse(string.Format("/datasearch/getpblist?startime={0}&endtime={1}&Channel={2}",
                    interval.lowBound.ToString("yyyyMMddHHmmss"), interval.highBound.ToString("yyyyMMddHHmmss"), channel), "GET");

                //формирование времени начала видеопотоков
                ParseFilesList(channel, response.BodyLinesStr, descriptor);
            }
            catch {
                throw;
            }

            return frameStreams;
        }

        //разбор списка файлов, полученного от устройства
        private void ParseFilesList(int channel, string filesList, DataTable descriptor) {
            // Entries are comma-separated, and each one holds a start time and a duration in
            // seconds separated by ";". For example, a duration of 600 ends the interval 600
            // seconds after the start. Empty entries are dropped, so an empty list adds no rows.
            var files = filesList.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            // Each entry is parsed on its own: a missing field, a bad time or a non-numeric
            // duration is swallowed, and only that entry is skipped.
            foreach (var file in files)
                try {
                    //0 - время начала видеопотока
                    //1 - длительность видеопотока
                    var fileDescription = file.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                    //формирование времени начала видеопотоков
                    DateTime startTime = DateTime.ParseExact(fileDescription[0], "yyyyMMddHHmmss", Thread.CurrentThread.CurrentCulture);
                    // The name combines the channel and the start time; for example, channel 2
                    // gives frameStreammBDR_2_ followed by the start as yyyy-MM-dd_HH-mm-ss. Two
                    // entries with the same start on one channel therefore get the same name.
                    var streamName = string.Format("frameStreammBDR_{0}_{1}", channel, startTime.ToString("yyyy-MM-dd_HH-mm-ss"));

                    // Rows are added to the caller's descriptor table as ServerRequest records.
                    AddDescriptorRow(descriptor, channel, streamName, startTime, startTime.AddSeconds(Convert.ToInt32(fileDescription[1])), RecordType.ServerRequest);
                }
                catch { }
        }
        #endregion

        #region Конфигурация устройства
        /// <summary>Загрузка конфигурации оборудования</summary>
        protected override void LoadConfiguration() {
            // A single fetch serves both loaders. The network part is skipped when options are
            // already cached, while the channel list is rebuilt whenever an rtsp element is found.
            XDocument systemConfigurationDocument = nvrDeviceContext.GetResponseXML("/sysconfig.xml", "GET");

            LoadNetworkConfig(systemConfigurationDocument);
            LoadChannelsConfig(systemConfigurationDocument);
        }

        /// <summary>Загрузка конфигурации сетевых параметров устройства</summary>
        private void LoadNetworkConfig() {
            // Used by the lazy networkOptions getter, which has no document at hand.
            XDocument systemConfigurationDocument = nvrDeviceContext.GetResponseXML("/sysconfig.xml", "GET");

            LoadNetworkConfig(systemConfigurationDocument);
        }

        /// <summary>Загрузка конфигурации сетевых параметров устройства</summary>
        /// <param name="systemConfigurationDocument">XML документ системной конфигурации устройства</param>
        private void LoadNetworkConfig(XDocument systemConfigurationDocument) {
            // Double-checked so concurrent readers load only once; the outer check avoids taking
            // the lock when options are already cached.
            if (_networkOptions == null)
                lock (networkOptionsSyncObject)
                    if (_networkOptions == null) {
                        // The object is assigned before parsing, so if a later step throws, the
                        // partly filled options stay cached and are not reloaded until
                        // ReleaseNetworkInfo.
                        _networkOptions = new NetworkOptions16();

                        _networkOptions.ParseExtendedConfig(systemConfigurationDocument);

                        try {
                            // The main JSON settings are applied after the XML-derived values. Any
                            // failure other than a thread abort is only logged, which leaves the
                            // values parsed so far in place.
                            var mainConfigResult = nvrDeviceContext.GetResponseJSON("/network/network_info_get", "GET");
                            _networkOptions.ParseMainConfig(mainConfigResult);
                        }
                        catch (ThreadAbortException) {
                            // On a thread abort the method returns without copying to the
                            // context's NetworkSettings; the runtime raises the abort again at the
                            // end of the catch.
                            return;
                        }
                        catch (Exception exc) {
                            try {
                                log.Warn(string.Format(Messages.Log_MainNetworkConfigLoadFail, nvrDeviceContext.ConString != null ? string.Format("{0}:{1}({2})", nvrDeviceContext.ConString.ip, nvrDeviceContext.ConString.port, nvrDeviceContext.ConString.channel) : "---", exc.UnitedMessage()));
                            }
                            catch { }
                        }

                        try {
                            // The DHCP state comes from a separate endpoint, with the same failure
                            // handling as the main settings.
                            var dhcpConfigResult = nvrDeviceContext.GetResponseJSON("/network/dhcpchk", "GET");
                            _networkOptions.ParseDhcpConfig(dhcpConfigResult);
                        }
                        catch (ThreadAbortException) {
                            return;
                        }
                        catch (Exception exc) {
                            try {
                                log.Warn(string.Format(Messages.Log_DhcpConfigLoadFail, nvrDeviceContext.ConString != null ? string.Format("{0}:{1}({2})", nvrDeviceContext.ConString.ip, nvrDeviceContext.ConString.port, nvrDeviceContext.ConString.channel) : "---", exc.UnitedMessage()));
                            }
                            catch { }
                        }

                        // Lock order is networkOptionsSyncObject, then
                        // nvrDeviceContext.SyncObject; taking them in the reverse order elsewhere
                        // could deadlock.
                        lock (nvrDeviceContext.SyncObject) {
                            _networkOptions.CopyTo(nvrDeviceContext.NetworkSettings);
                            nvrDeviceContext.NetworkSettings.networkFilled = true;
                        }
                    }
        }

        /// <summary>Загрузка конфигурации каналов</summary>
        /// <param name="systemConfigurationDocument">XML-документ системной конфигурации устройства</param>
        private void LoadChannelsConfig(XDocument systemConfigurationDocument) {
            // Only the first rtsp element anywhere in the document is used, while the full list of
            // recSched elements is passed to every channel item.
            var rtspConfigElement = systemConfigurationDocument.DescendantNodes().
                Where(node => node.NodeType == XmlNodeType.Element && ((XElement)node).Name == "rtsp").
                Cast<XElement>().
                FirstOrDefault();

            var recSchedConfigElements = systemConfigurationDocument.DescendantNodes().
                Where(node => node.NodeType == XmlNodeType.Element && ((XElement)node).Name == "recSched").
                Cast<XElement>().
                ToList();

            // Without an rtsp element, the existing channel list is left as it is.
            if (rtspConfigElement != null) {
                channels = new List<IChannelItem>();

                // Each child node of rtsp becomes one channel, in document order, and is cast to
                // XElement.
                for (var channelConfigElementNode = rtspConfigElement.FirstNode; channelConfigElementNode != null; channelConfigElementNode = channelConfigElementNode.NextNode)
                    channels.Add(new ChannelItem16((XElement)channelConfigElementNode, recSchedConfigElements));

                ActualizeChannelsConfig();
            }
        }

        /// <summary>
        /// Maps the device's ACC-2 channel mask and ACC-1 permission byte to a security level. The
        /// result is Unknown when either key is missing or the channel's bit is clear.
        /// </summary>
        public override UserSecurityLevelType GetUserSecurityLevel(string username, int channel) {
            UserSecurityLevelType securityLevel = UserSecurityLevelType.Unknown;

            //<ACC-2> - bits - if user can look the channel
            var result = nvrDeviceContext.GetResponseJSON(
                string.Format("/information/authority_get?name={0}", username), "GET");

            // if access to this channel is presents
            if (result != null && result.ContainsKey("ACC-2")) {
                string access2Value = result["ACC-2"];
                // ACC-2 is read as a 32-bit mask in which bit N stands for channel N; for example,
                // 5 sets bits 0 and 2, allowing channels 0 and 2. A channel of 32 or more makes
                // the BitArray indexer throw, and a non-numeric value makes Convert throw.
                if (new BitArray(new int[] { Convert.ToInt32(access2Value) })[channel]) {
                    string access1Value;
                    if (result.ContainsKey("ACC-1")) {
                        access1Value = result["ACC-1"];
                        // ACC-1 must fit in a byte, and access1BitN holds bit index N-1.
                        var access1Bits = new BitArray(new byte[] { Convert.ToByte(access1Value) });

                        bool access1Bit1 = access1Bits[0];
                        bool access1Bit2 = access1Bits[1];
                        bool access1Bit3 = access1Bits[2];
                        bool access1Bit4 = access1Bits[3];
                        // Example: an ACC-1 of 2 sets index 1 and gives Administrator; 4 gives
                        // Viewer; 9 (indexes 0 and 3) gives Viewer; 0 leaves Unknown.
                        bool access1Bit5 = access1Bits[4];

                        // check for rights
                        if (access1Bit5 | access1Bit2)
                            securityLevel = UserSecurityLevelType.Administrator;  // allow editing
						else if (access1Bit3)             //allow viewing if user has "view video" permission
                            securityLevel = UserSecurityLevelType.Viewer;
                        else if (access1Bit4 | access1Bit1) // allow connect to channel
                            securityLevel = UserSecurityLevelType.Viewer;
                    }
                }
            }

            return securityLevel;
        }

        #endregion

        /// <summary>
        /// Asks the device to start playback of the recording identified by playbackKey at
        /// initTime. The time is sent as yy/MM/dd HH:mm:ss using the zh-CN culture, whose date
        /// separator is "/".
        /// </summary>
        public override void PlaybackStart(string playbackKey, DateTime initTime, int direction = 0, double speed = 1) {
            try {
                nvrDeviceContext.GetResponseJSON(
                    string.Format("/datasearch/playback_start?KEY={0}&PBtime={1}", playbackKey, initTime.ToString("yy/MM/dd HH:mm:ss", new CultureInfo("zh-CN"))), "GET");
            }
            catch (ThreadAbortException) {
                // Thread aborts pass through unchanged, while any other failure is wrapped
                // together with the device IP and the requested time.
                throw;
            }
            catch (Exception exc) {
                throw new PlaybackStartException(nvrDeviceContext.ConString.ip, initTime, exc);
            }
        }
    }
}
