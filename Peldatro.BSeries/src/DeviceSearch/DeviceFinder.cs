// Поиск устройств серии B в локальной сети (UDP, широковещательно).
//
// Запрос (клиент -> устройство): одна UDP-датаграмма, 28 байт, на порт DeviceFinder.SearchPort (5001)
// по широковещательному адресу каждого поднятого IPv4-интерфейса (адрес | ~маска) и по 255.255.255.255,
// из сокета, привязанного к адресу этого интерфейса (порт выбирает система). Это COMM_HEAD, little-endian:
//   00..03  uint32  nFlag       = 0x4567             67 45 00 00
//   04..07  int32   nCommand    = 5 (HHNET_SEARCH_SERVER)  05 00 00 00
//   08..11  int32   nLogonID    = 0
//   12..15  int32   nPriority   = 0
//   16..19  int32   nMisc       = 0
//   20..23  int32   nErrorCode  = 0
//   24..27  uint32  nBufSize    = 0
//
// Ответ (устройство -> клиент): одна UDP-датаграмма, 28 + 156 = 184 байта, на адрес и порт, с которых пришёл
// запрос (устройство слушает порт 5001 на любом адресе, 0.0.0.0). COMM_HEAD, как выше, но nBufSize = 156
// (nFlag 0x4567 или 0, nCommand 5, nErrorCode 0), затем SEARCH_SERVER_INFO (little-endian, без выравнивания;
// IP-адрес - 4 байта в порядке записи, 192.0.2.2 = C0 00 02 02; строки дополнены нулями):
//   28..31   int32   nDeviceType      тип устройства, значение DVS_MACHINE_TYPE
//   32..35   int32   nDeviceID        идентификатор устройства
//   36..39   byte[4] IPAddr           IP-адрес устройства (0.0.0.0 - взять адрес отправителя датаграммы)
//   40..43   byte[4] SubNetMask       маска подсети
//   44..47   byte[4] GateWay          шлюз
//   48..51   byte[4] DNSHostIP        DNS-сервер
//   52..55   byte[4] MultiCastIPAddr  адрес многоадресной рассылки
//   56..57   uint16  WebPortNo        HTTP-порт (80)
//   58..59   uint16  ComPortNo        порт SDK / данных (5000)
//   60..61   uint16  MultiCastPortNo  порт многоадресной рассылки
//   62..63   uint16  ChannelCount     число каналов
//   64..69   byte[6] MAC              MAC-адрес
//   70..71   byte[2] reserve          0
//   72..111  char[40] DeviceName      имя устройства, UTF-8
//   112..143 char[32] FirmwareVersion версия прошивки, ASCII
//   144..183 char[40] UUID            UUID устройства, ASCII
// Ответы с другим nCommand, ненулевым nErrorCode или короче 184 байт не считаются. Модель устройства в ответе
// не передаётся: её определяют по типу устройства и запросу к нему (B900Cam.CalculateCamModel).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Camera.DeviceSearch;
using Peldatro.NetworkDeviceInfo;
using VideoSource;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Ищет устройства серии B широковещательным запросом HHNET_SEARCH_SERVER (раскладка датаграмм - в начале файла).
    /// </summary>
    public class DeviceFinder : BaseDeviceFinder
    {
        /// <summary>
        /// UDP-порт, на котором устройства принимают запрос поиска.
        /// </summary>
        public const int SearchPort = 5001;

        public delegate void DeviceAddedDelegate(BSeriesDeviceInfo deviceInfo);

        /// <summary>
        /// Вызывается для каждого нового устройства, найденного при поиске.
        /// </summary>
        public event DeviceAddedDelegate DeviceAdded;

        /// <summary>
        /// Вызывается по окончании поиска, начатого <see cref="AsyncFind"/>.
        /// </summary>
        public event Action endFindEvent;

        /// <summary>
        /// Адреса интерфейсов этого компьютера, с которых ведётся поиск; <c>null</c> - все интерфейсы.
        /// </summary>
        public IPAddress[] HostAddress
        {
            get { return LocalSearchAddresses; }
            set { LocalSearchAddresses = value; }
        }

        /// <summary>
        /// Логин и пароль, с которыми найденное устройство опрашивается о модели (<see cref="ProcessDeviceFound"/>);
        /// их задаёт программа, ведущая поиск.
        /// </summary>
        public static string Login { get; set; } = "";
        public static string Password { get; set; } = "";

        private int isAsyncFindRunning;

        public DeviceFinder()
            : base(CamType.BSeries)
        {
            DeviceFound += (sender, e) => OnDeviceAdded(e.DeviceInfo as BSeriesDeviceInfo);
        }

        private void OnDeviceAdded(BSeriesDeviceInfo deviceInfo)
        {
            if (deviceInfo != null)
                DeviceAdded?.Invoke(deviceInfo);
        }

        /// <summary>
        /// Запускает поиск в фоне; найденные устройства приходят событием <see cref="DeviceAdded"/>, по окончании
        /// вызывается <paramref name="endFindEvent"/>.
        /// </summary>
        /// <param name="searchTimeOut">Время поиска, мс.</param>
        /// <param name="endFindEvent">Вызывается по окончании поиска (заменяет подписчиков <see cref="endFindEvent"/>).</param>
        /// <returns><c>false</c>, если предыдущий поиск ещё идёт.</returns>
        public bool AsyncFind(uint searchTimeOut, Action endFindEvent)
        {
            if (Interlocked.CompareExchange(ref isAsyncFindRunning, 1, 0) != 0)
                return false;

            if (endFindEvent != null)
                this.endFindEvent = endFindEvent;

            Task.Run(async () =>
            {
                try
                {
                    await FindAsync((int)Math.Max(1, Math.Min(searchTimeOut, int.MaxValue))).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
                finally
                {
                    Interlocked.Exchange(ref isAsyncFindRunning, 0);
                    try
                    {
                        this.endFindEvent?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new GeneralEventProcessingException(nameof(endFindEvent), this, ex));
                    }
                }
            });
            return true;
        }

        /// <inheritdoc />
        protected override async Task DoFindAsync(CancellationToken cancelToken)
        {
            var tasks = GetSearchAddresses()
                .Select(x => SearchOnInterfaceAsync(x.Key, x.Value, cancelToken))
                .ToArray();
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        /// <summary>
        /// Возвращает адреса интерфейсов, с которых идёт поиск, и для каждого - адреса, по которым шлётся запрос.
        /// </summary>
        private List<KeyValuePair<IPAddress, IPAddress[]>> GetSearchAddresses()
        {
            var result = new List<KeyValuePair<IPAddress, IPAddress[]>>();
            var wanted = LocalSearchAddresses?.Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToList();

            var adapters = NetworkInterfaceCache?.GetAllNetworkInterfaces() ?? NetworkInterface.GetAllNetworkInterfaces();
            foreach (var adapter in adapters.Where(a => a.OperationalStatus != OperationalStatus.Down))
            {
                foreach (var unicast in adapter.GetIPProperties().UnicastAddresses)
                {
                    var address = unicast.Address;
                    if (address.AddressFamily != AddressFamily.InterNetwork || result.Any(x => x.Key.Equals(address)))
                        continue;
                    if (wanted != null && wanted.Count > 0 && !wanted.Contains(address))
                        continue;

                    var destinations = new List<IPAddress>();
                    var mask = unicast.IPv4Mask;
                    if (mask != null && !mask.Equals(IPAddress.Any))
                    {
                        var addressBytes = address.GetAddressBytes();
                        var maskBytes = mask.GetAddressBytes();
                        var broadcast = new byte[4];
                        for (int i = 0; i < 4; i++)
                            broadcast[i] = (byte)(addressBytes[i] | ~maskBytes[i]);
                        destinations.Add(new IPAddress(broadcast));
                    }
                    if (!destinations.Contains(IPAddress.Broadcast))
                        destinations.Add(IPAddress.Broadcast);

                    result.Add(new KeyValuePair<IPAddress, IPAddress[]>(address, destinations.ToArray()));
                }
            }

            // заданные адреса, которых нет ни у одного интерфейса, опрашиваются общим широковещательным адресом
            if (wanted != null)
                foreach (var address in wanted.Where(a => !result.Any(x => x.Key.Equals(a))))
                    result.Add(new KeyValuePair<IPAddress, IPAddress[]>(address, new[] { IPAddress.Broadcast }));

            return result;
        }

        /// <summary>
        /// Шлёт запрос поиска с одного интерфейса и принимает ответы до отмены.
        /// </summary>
        private async Task SearchOnInterfaceAsync(IPAddress hostIP, IPAddress[] destinations, CancellationToken cancelToken)
        {
            try
            {
                using (var client = new UdpClient(AddressFamily.InterNetwork))
                using (cancelToken.Register(() => client.Close()))
                {
                    client.EnableBroadcast = true;
                    client.Client.Bind(new IPEndPoint(hostIP, 0));

                    byte[] request = GetRequestContent();
                    foreach (var destination in destinations)
                    {
                        try
                        {
                            await client.SendAsync(request, request.Length, new IPEndPoint(destination, SearchPort)).ConfigureAwait(false);
                        }
                        catch (SocketException ex)
                        {
                            // например, сеть назначения недостижима с этого интерфейса
                            if (log.IsDebugEnabled)
                                log.DebugFormat("{0} -> {1}:{2}: {3}", hostIP, destination, SearchPort, ex.Message);
                        }
                    }

                    while (!cancelToken.IsCancellationRequested)
                    {
                        UdpReceiveResult received;
                        try
                        {
                            received = await client.ReceiveAsync().ConfigureAwait(false);
                        }
                        catch (ObjectDisposedException)
                        {
                            break;
                        }
                        catch (SocketException ex)
                        {
                            if (cancelToken.IsCancellationRequested)
                                break;
                            ExceptionManager.Publish(new DeviceSearchReadResponseException(deviceSeries, hostIP, DeviceSearchProtocol.Broadcast, ex.ErrorCode, ex));
                            continue;
                        }

                        try
                        {
                            var deviceInfo = ParseSearchBuffer(received.Buffer, 0, received.Buffer.Length, received.RemoteEndPoint);
                            if (deviceInfo != null)
                                ProcessDeviceFound(new DeviceFoundEventArgs(deviceInfo, cancelToken));
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new DeviceSearchProcessResponseException(deviceSeries, hostIP, DeviceSearchProtocol.Broadcast, ex));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (!cancelToken.IsCancellationRequested)
                    ExceptionManager.Publish(new DevicesSeriesOnNetworkInterfacesFindException(deviceSeries, hostIP, DeviceSearchProtocol.Broadcast, ex));
            }
        }

        /// <summary>
        /// Дополняет найденное устройство моделью: по типу устройства (B900Cam.CalculateCamModel), а тип, модели
        /// которого каталог не знает, - по модели, которую называет само устройство (systeminfo_cgi).
        /// </summary>
        protected override void ProcessDeviceFound(DeviceFoundEventArgs args)
        {
            var deviceInfo = (BSeriesDeviceInfo)args.DeviceInfo;
            var conString = ConStringFactory.FromDeviceInfo(deviceInfo);
            conString.port = (ushort)deviceInfo.DataPort;
            conString.HttpPort = (ushort)deviceInfo.WebPort;
            conString.login = Login;
            conString.password = Password;

            string model = UnknownModel;
            try
            {
                model = B900Cam.CalculateCamModel(deviceInfo.DeviceType.Value, conString, (uint)deviceInfo.ChannelTotal);
            }
            catch (Exception)
            {
                // устройство не ответило на запрос: модель остаётся неизвестной
            }
            if (model != UnknownModel)
            {
                deviceInfo.Model = string.IsNullOrEmpty(model) ? UnknownModel : model;
                base.ProcessDeviceFound(args);
                return;
            }

            // модель называет само устройство: запрос асинхронный, как в поиске серии N, чтобы ответы с нескольких
            // интерфейсов не занимали потоки пула ожиданием
            B900Cam.GetSystemInfoAsync(conString, true, args.CancelToken).ContinueWith(t =>
            {
                // устройство не ответило на запрос или не приняло учётные данные: модель остаётся неизвестной
                deviceInfo.Model = t.Exception == null && !t.IsCanceled && !string.IsNullOrEmpty(t.Result.SysModel) ? t.Result.SysModel : UnknownModel;
                base.ProcessDeviceFound(args);
            });
        }

        /// <summary>
        /// Формирует запрос поиска: COMM_HEAD(HHNET_SEARCH_SERVER) без данных.
        /// </summary>
        public static byte[] GetRequestContent()
            => MarshalEx.StructureToByteArray(new COMM_HEAD(HHNET_CMD_TYPE.HHNET_SEARCH_SERVER, 0, 0, 0, 0));

        /// <summary>
        /// Разбирает ответ устройства на поиск.
        /// </summary>
        /// <returns>Данные устройства или <c>null</c>, если датаграмма не ответ на поиск.</returns>
        public static BSeriesDeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, IPEndPoint deviceEndPoint)
        {
            int headSize = Marshal.SizeOf(typeof(COMM_HEAD));
            int infoSize = Marshal.SizeOf(typeof(SEARCH_SERVER_INFO));
            if (buffer == null || bufferLength < headSize + infoSize)
                return null;

            var head = MarshalEx.ByteArrayToStructure<COMM_HEAD>(new ArraySegment<byte>(buffer, bufferOffset, headSize));
            if ((head.nFlag != COMM_HEAD.Flag && head.nFlag != 0) || head.nCommand != HHNET_CMD_TYPE.HHNET_SEARCH_SERVER ||
                head.nErrorCode != HHERR_CODE.HHERR_NOERROR || head.nBufSize < infoSize || head.nBufSize > bufferLength - headSize)
                return null;

            var info = MarshalEx.ByteArrayToStructure<SEARCH_SERVER_INFO>(new ArraySegment<byte>(buffer, bufferOffset + headSize, infoSize));

            var deviceInfo = new BSeriesDeviceInfo();
            var ip = new IPAddress(info.IPAddr);
            deviceInfo.IPAddress = (ip.Equals(IPAddress.Any) && deviceEndPoint != null ? deviceEndPoint.Address : ip).ToString();
            deviceInfo.Mask = new IPAddress(info.SubNetMask).ToString();
            deviceInfo.Gateway = new IPAddress(info.GateWay).ToString();
            deviceInfo.DNS = new IPAddress(info.DNSHostIP).ToString();
            deviceInfo.MacAddress = info.MAC;
            deviceInfo.WebPort = info.WebPortNo;
            deviceInfo.DataPort = info.ComPortNo;
            deviceInfo.ChannelTotal = info.ChannelCount;
            deviceInfo.DeviceType = (DVS_MACHINE_TYPE)info.nDeviceType;
            deviceInfo.DeviceID = info.nDeviceID;
            deviceInfo.MulticastIPAddress = new IPAddress(info.MultiCastIPAddr).ToString();
            deviceInfo.MulticastPort = info.MultiCastPortNo;
            deviceInfo.DeviceUUID = GetString(info.UUID);
            deviceInfo.Name = GetString(info.DeviceName);
            deviceInfo.FirmwareVersion = GetString(info.FirmwareVersion);
            deviceInfo.Series = CamType.BSeries;
            if (deviceEndPoint != null)
                deviceInfo.AnswererIPAddress = deviceEndPoint.Address.ToString();
            return deviceInfo;
        }

        private static string GetString(byte[] bytes)
        {
            int length = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, length < 0 ? bytes.Length : length);
        }
    }
}
