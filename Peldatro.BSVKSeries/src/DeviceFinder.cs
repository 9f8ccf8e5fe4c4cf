/*
 * Finds devices on the local network by UDP multicast. SyncFind keeps the multicast-capable IPv4
 * Ethernet and wireless adapters from HostAddress, builds one request packet with
 * GetSearchMessage, and queues SearchOnHost on the thread pool once per adapter. It then blocks on
 * one ManualResetEvent per worker. Each worker binds to its adapter's address, joins the group,
 * sends the request and reads replies until a time budget measured from a shared start time runs
 * out. Replies are marshalled into FIND_MCAST_DEVICE_PACKET by DeviceSearchInfo, and only those
 * that pass its version and command check go to OnDeviceFound. fatalNetworkErrorTotal is shared by
 * all workers under a lock and keeps the last published error type per adapter address.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using net = System.Net.Sockets;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using log4net;
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Text;
using Peldatro.Camera;
using VideoSource;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;
using Peldatro.NVR;

namespace Peldatro.BSVKSeries
{
    /// <summary>
    /// Сканер устройств поддерживающих протокол Peldatro CMD(DP)
    /// </summary>
    public class DeviceFinder : NVRBaseFinder
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceFinder));

        /// <summary>
        /// Регистрация произошедших ошибок сети
        /// </summary>
        private Dictionary<string, Type> fatalNetworkErrorTotal = new Dictionary<string, Type>();

        #region Context

        /// <summary>
        /// Описывает контекст для сканирования
        /// </summary>
        private class SearchContext
        {
            /// <summary>
            /// Адрес хоста с которого осуществляется сканирование в локальной сети
            /// </summary>
            internal IPAddress host;

            /// <summary>
            /// Время начала операции
            /// </summary>
            internal DateTime begOperationTime;

            /// <summary>
            /// Таймаут ожидания отклика (в миллисекундах)
            /// </summary>
            internal int timeout;

            /// <summary>
            /// Запрос поиска
            /// </summary>
            internal byte[] requestContent;

            /// <summary>
            /// Событие, сигнализирующее об окончании прослушивания хоста
            /// </summary>
            internal ManualResetEvent endSearchEvent;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Does no setup of its own; HostAddress and deviceList are not declared in this class and
        /// come from NVRBaseFinder.
        /// </summary>
        public DeviceFinder()
        {

        }

        /// <summary>
        /// Blocks until every adapter worker has finished and returns deviceList. searchTimeOut is
        /// in milliseconds and is cast to int for the workers; 0 means each worker sends once and
        /// stops reading as soon as no reply is waiting.
        /// </summary>
        public override List<NVRSearchInfo> SyncFind(uint searchTimeOut)
        {
            base.SyncFind(searchTimeOut);

            // All workers share this start time, so each one's budget counts from here, not from
            // when the thread pool runs it. For example, with 3000 ms, a worker that starts 200 ms
            // late gets a 2800 ms receive timeout.
            DateTime begTime = DateTime.Now;
            try 
            {
                // An empty address array returns the list without searching; the finally block
                // still calls OnSearchComplete.
                if (HostAddress.Length == 0) //пустой массив
                    return deviceList;
                // Выбираем настоящие адаптеры.
                Dictionary<NetworkInterface, IPAddress> adapters = new Dictionary<NetworkInterface, IPAddress>();
                // Two addresses on the same adapter produce one worker: the Id check on the
                // dictionary keys keeps only the first IPv4 address met for each adapter.
                foreach (IPAddress address in this.HostAddress)
                {
                    // Работаем только с IPv4
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        NetworkInterface adapter = NetUtils.GetNetworkInterface(address);
                        // Only adapters that support multicast and are Ethernet, Fast Ethernet,
                        // Gigabit or 802.11 are searched; an address with no matching interface
                        // (null) is skipped.
                        if (adapter != null && adapter.SupportsMulticast && adapter.NetworkInterfaceType.In(NetworkInterfaceType.Ethernet,
                                                                                                            NetworkInterfaceType.FastEthernetFx,
                                                                                                            NetworkInterfaceType.FastEthernetT,
                                                                                                            NetworkInterfaceType.GigabitEthernet,
                                                                                                            NetworkInterfaceType.Wireless80211) && !adapters.Keys.Any(ad => ad.Id == adapter.Id))
                            adapters.Add(adapter, address);
                    }
                }

                // If no adapter qualifies, no worker runs and the list is returned as it stands.
                if (adapters.Count > 0)
                {
                    ManualResetEvent[] endSearchEvent = new ManualResetEvent[adapters.Count];
                    // n starts at -1 so that the pre-increment below gives index 0 for the first
                    // adapter, keeping each event paired with its own context.
                    int n = -1;
                    //пакет поиска
                    var requestContent = GetSearchMessage();
                    foreach (NetworkInterface adapter in adapters.Keys)
                    {
                        endSearchEvent[++n] = new ManualResetEvent(false);
                        // Each worker gets its own context and event, but they all share the same
                        // request byte array and begTime.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(SearchOnHost), new SearchContext { host = adapters[adapter], begOperationTime = begTime, timeout = (int)searchTimeOut, requestContent = requestContent, endSearchEvent = endSearchEvent[n] });
                    }

                    // Returns only when every worker has set its event; SearchOnHost sets it in
                    // its finally block, so a worker that fails still releases this wait.
                    WaitHandle.WaitAll(endSearchEvent);

                    for (int i = 0; i < endSearchEvent.Length;i++)
                    {
                        // The events are disposed only after all of them were set, so no worker is
                        // still holding one.
                        endSearchEvent[i].Dispose();
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors in adapter selection or scheduling are wrapped here. Errors inside the
                // workers do not reach this point, because SearchOnHost catches and publishes them
                // itself.
                throw new DeviceSearchException(exc); 
            }
            finally
            {
                // Runs on normal completion, on the early return and when an exception propagates.
                base.OnSearchComplete();
            }
            return deviceList;
        }

        /// <summary>
        /// Выполняет поиск на конкретном адаптере (сетевом интерфейсе)
        /// </summary>
        /// <param name="oSearchContext">Контекст сканирования</param>
        private void SearchOnHost(object oSearchContext)
        {
            // An argument that is not a SearchContext becomes null here and skips the search
            // branch.
            SearchContext ctx = oSearchContext as SearchContext;
            if (ctx != null)
            {
                try 
                {
                    if (log.IsDebugEnabled)
                        log.Debug(String.Format(Messages.Log_BeginSearchOnAddress, ctx.host));

                    //адрес для многоадресной рассылки
                    IPAddress mcastAddress = IPAddress.Parse(Constants.VK_MCAST_FINDER_ADDR);
                    //конечная точка(рассылки)
                    IPEndPoint send_endPoint = new IPEndPoint(mcastAddress, Constants.VK_MCAST_FINDER_PORT);

                    // The bind, send and receive cycle is repeated only when binding fails with
                    // address in use while budget remains. A completed pass leaves through the
                    // break after the cleanup below.
                    while (true)
                    {
                        try
                        {
                            // Создаем UDP-соединение и указываем будем ли мы использовать мультикастинг
                            using (UdpClient udpClient = new UdpClient())
                            {
                                // ReuseAddress lets the per-adapter sockets, which all use the
                                // same port number on different local addresses, bind without
                                // conflicting with one another.
                                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                                // Binding to the adapter's own address and the finder port plus
                                // one ties the socket to that adapter, so this socket receives
                                // replies sent to that port on it.
                                udpClient.Client.Bind(new IPEndPoint(ctx.host, Constants.VK_MCAST_FINDER_PORT + 1));

                                // Определяем состоит ли используемая операционная система из одного или нескольких сегментов сети
                                // (например если окружение Windows и ОС Vista и старше то мы должны работать с несколкими сегментами сети)
                                if (Environment.OSVersion.Version.Major < 6) //windows vista
                                    // Единственный сегмент сети - просто добавляем                               
                                    udpClient.JoinMulticastGroup(mcastAddress);
                                else
                                    // Присоединяемся в отдельный сегмент если система на нескольких сегментах
                                    udpClient.JoinMulticastGroup(mcastAddress, ctx.host);

                                // Указываем тайм - аут
                                int timeout = 0;
                                
                                // Remaining budget, e.g. 5000 ms total with 1200 ms already
                                // elapsed gives 3800 ms.
                                if (ctx.timeout > 0)
                                    timeout = (int)(ctx.timeout - (DateTime.Now - ctx.begOperationTime).TotalMilliseconds);
                                
                                // With no budget, or one already spent, the constant receive
                                // timeout is used instead. This matters because a socket
                                // ReceiveTimeout of 0 means wait forever.
                                if (timeout <= 0)
                                    timeout = Constants.receiveTimeOut;
                                
                                // Bounds each blocking Receive call below.
                                udpClient.Client.ReceiveTimeout = timeout;

                                //отправляем пакет 
                                udpClient.Send(ctx.requestContent, ctx.requestContent.Length, send_endPoint);
                              
                                // Receive fills this with the sender, whose address becomes the
                                // answerer address of the parsed reply.
                                IPEndPoint remote_endPoint = null;
                                // Polls Available instead of blocking so that the elapsed-time
                                // check runs between replies. It sleeps 1 ms when nothing is
                                // queued.
                                while (true)
                                {
                                    // Если указан тайм-аут выше нуля - выходим когда достигнут, иначе когда получен до сигнала о результате
                                    if (ctx.timeout > 0)
                                    {
                                        // With a positive budget, the loop stops once the total
                                        // elapsed time passes it, even if replies are still
                                        // queued.
                                        if ((DateTime.Now - ctx.begOperationTime).TotalMilliseconds > ctx.timeout)
                                            break;
                                    }
                                    else 
                                        if (udpClient.Available == 0)
                                            break;
                                    // Если кто-то запрос отправил берем информацию о результате
                                    if (udpClient.Available > 0)
                                    {
                                        // Получаем информацию о найденом устройстве
                                        byte[] data = udpClient.Receive(ref remote_endPoint);

                                        // Receive returning null ends the read loop.
                                        if (data != null)
                                        {
                                            //если проверка прошла - ответ на поиск                                            
                                            if (data != default(byte[]))
                                            {
                                                // The constructor parses the payload at once; an
                                                // empty payload yields an answer whose IsValid stays
                                                // false.
                                                DeviceSearchInfo answer = new DeviceSearchInfo(remote_endPoint.Address.ToString(), data);//разбираем полученый ответ
                                                
                                                // Only replies whose version and command fields
                                                // match the expected response are reported.
                                                if (answer.IsValid)
                                                    OnDeviceFound(answer);//устройство найдено, сработает событие
                                            }
                                        }
                                        else
                                            break;
                                    }
                                    else 
                                        Thread.Sleep(1);
                                }

                                // Вырубаем прием мультикаста
                                udpClient.DropMulticastGroup(mcastAddress);
                            }
                            // After a clean pass, the stored error type for this address is set to
                            // null while the key stays. A later failure of any type therefore
                            // counts as new and is published again.
                            if (ctx.host != null)
                            {
                                string addr = ctx.host.ToString();
                                lock (fatalNetworkErrorTotal)
                                    if (fatalNetworkErrorTotal.ContainsKey(addr))
                                        fatalNetworkErrorTotal[addr] = null;
                            }
                            break;
                        }
                        catch (System.Net.Sockets.SocketException sockEx)
                        {
                            // 10048 is the Winsock address-in-use code. While a positive budget
                            // remains, the empty block falls through and the outer loop retries
                            // the bind. With a zero budget, or once it is spent, the exception is
                            // rethrown and published below.
                            if (sockEx.ErrorCode == 10048)
                            { //Only one usage of each socket address (protocol/network address/port) is normally permitted
                                if (ctx.timeout > 0 && (DateTime.Now - ctx.begOperationTime).TotalMilliseconds <= ctx.timeout)
                                { }
                                else
                                    throw;
                            }
                            else
                                throw;
                        }
                    }
                }
				catch (ThreadAbortException)
				{
					// A thread abort ends the worker without publishing; the finally block still
					// sets the event.
					return;
				}
                catch (Exception exc)
                {
                    // Repeated failures are published once per change of exception type per
                    // address. For example, two SocketExceptions in a row publish once, and a
                    // following IOException publishes again.
                    Type th = exc.GetType();
                    String addr = ctx.host.ToString();
                    lock (fatalNetworkErrorTotal)
                        if (!fatalNetworkErrorTotal.ContainsKey(addr) || fatalNetworkErrorTotal[addr] != th)
                        {                        
                            fatalNetworkErrorTotal[addr] = th;
                            ExceptionManager.Publish(new DevicesSeriesOnNetworkInterfacesFindException(CamType.BSSeries, ctx.host, DeviceSearchProtocol.NetPELDATRO, exc));                        
                        }                                                           
                }
                finally
                {
                    // Setting the event in finally guarantees SyncFind's WaitAll is released
                    // however the worker ends.
                    ctx.endSearchEvent.Set();
                    if (log.IsDebugEnabled)
                        log.Debug(String.Format(Messages.Log_EndSearchOnAddress, ctx.host));
                }
            }
            else
                ctx.endSearchEvent.Set();
        }

        /// <summary>
        /// Возвращает байты запроса для поиска устройств
        /// </summary>
        /// <returns></returns>
        private byte[] GetSearchMessage()
        {
            // Only the version and command fields are set; every other field keeps its default, so
            // the request carries no device data.
            FIND_MCAST_DEVICE_PACKET msPacket = new FIND_MCAST_DEVICE_PACKET();
            msPacket.cmd = Constants.VK_FINDER_CMD_REQUESTE;
            msPacket.version = Constants.VK_FINDER_VERSION_ID;

            // Marshal.SizeOf gives the unmanaged, sequential layout size, including the fixed-size
            // arrays and nested structures. That size is the exact length of the request sent on
            // the wire.
            int size = Marshal.SizeOf(msPacket);
            IntPtr bufPtr = Marshal.AllocHGlobal(size); //выделение памяти под структуру
            try
            {
                Marshal.StructureToPtr(msPacket, bufPtr, true); //заполнить память    
                byte[] packetBuf = new byte[size];
                // Copies the marshalled bytes into a managed array so the unmanaged block can be
                // freed before returning.
                Marshal.Copy(bufPtr, packetBuf, 0, size); //копировать в массив
                return packetBuf;
            }
            finally
            {
                if (bufPtr != IntPtr.Zero) //освобождение памяти 
                    Marshal.FreeHGlobal(bufPtr);
            }

        }                      
        #endregion                
    }

	#region Device search info

	/// <summary>
    /// Описывает информацию о камере, найденной в сети
    /// </summary>
    internal struct FIND_MCAST_DEVICE_PACKET
    {
		/// <summary>
		/// The fields are marshalled in declaration order, so reordering or resizing any of them
		/// changes both the request bytes and how replies are read.
		/// </summary>
		public uint version;
		public uint cmd;
		public uint session;
		public uint deviceip;
		public uint deviceport;
		public uint devicemask;
		public uint devicegate;
        /// <summary>
        /// Eight bytes are reserved on the wire, but Parse copies only the first six into
        /// MacAddress.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] macaddr;
		public uint machtype;
		/// <summary>
		/// Parse reads only video_chns from the system information; the DSP block is carried for
		/// layout.
		/// </summary>
		public FIND_NVR_SYS_INFO systeminfo;
		public FIND_NVR_SYS_INFO_DSP dspinfo;
		public uint httpport;
        /// <summary>
        /// Sixteen ASCII bytes; the Model property turns them into text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] devmodel;
		public uint devide_model;
        public uint udpport;
        public uint dataport;
		/// <summary>
		/// Trailing reserved space kept so the structure size matches the packet.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] resev;
        
		/// <summary>
		/// Removes every NUL character, not only trailing ones. For example, the bytes "AB\0\0"
		/// yield "AB".
		/// </summary>
		public String Model
		{
			get
			{
				return ASCIIEncoding.ASCII.GetString(this.devmodel).Replace("\0", "");
			}
		}
	}


	/// <summary>
	/// Сведения (заполненные из ответа на запрос) о найденном устройстве
	/// </summary>
	/// <exception cref="System.ArgumentException"></exception>
	public class DeviceSearchInfo : NVRSearchInfo
	{
		// Описывает порт UDP для получения снимков
		public virtual int TcpPort { get; protected set; }
		/// <summary>
		/// Copied from the reply's udpport field.
		/// </summary>
		public virtual int UdpPort { get; protected set; }
		/// <summary>
		/// Becomes true only after a reply passes the version and command check and every field has
		/// been assigned.
		/// </summary>
		public bool IsValid { get; private set; }

		/// <summary>
		/// The answerer address is stored even when the buffer is null or empty; in that case
		/// nothing is parsed and IsValid stays false.
		/// </summary>
		public DeviceSearchInfo(String address, byte[] buffer)
		{
			AnswererIPAddress = address;
			// Все равно дальше идем только если есть не пустой буфер, иначе информацию об устройстве 
			// заполним позже при опросе
			if (buffer != null && buffer.Length > 0)
				Parse(buffer);
		}
		/// <summary>
		/// Разбирает буфер со сведениями об устройстве
		/// </summary>
		/// <param name="buffer"></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		private void Parse(byte[] buffer)
		{
			// Repeats the constructor's guard, so Parse does nothing on a null or empty buffer.
			if ((buffer != null) && (buffer.Length > 0))
			{
				// Дополняем короткий ответ нулями до размера структуры
				int packetSize = Marshal.SizeOf(typeof(FIND_MCAST_DEVICE_PACKET));
				// A short reply is zero-padded to the structure size so PtrToStructure never reads
				// past the block. For example, a 100-byte reply keeps its 100 bytes and gets zeros
				// after them. Longer replies are kept whole, and bytes beyond the structure are
				// ignored.
				if (buffer.Length < packetSize)
				{
					byte[] padded = new byte[packetSize];
					Buffer.BlockCopy(buffer, 0, padded, 0, buffer.Length);
					buffer = padded;
				}
				// Выделяем память в которую копируем структуру байтов
				IntPtr ptr = Marshal.AllocHGlobal(buffer.Length);
				try
				{
					// Копируем структуру байтов в блок выделенной памяти
					Marshal.Copy(buffer, 0, ptr, buffer.Length);
					// Заполняем структуру FIND_MCAST_DEVICE_PACKET на основе блока памяти
					FIND_MCAST_DEVICE_PACKET ds = (FIND_MCAST_DEVICE_PACKET)Marshal.PtrToStructure(ptr, typeof(FIND_MCAST_DEVICE_PACKET));

					// Any packet whose command is not the response value, such as a search
					// request, fails here and leaves IsValid false.
					if (ds.version == Constants.VK_FINDER_VERSION_ID && ds.cmd == Constants.VK_FINDER_CMD_RESPONSE)
					{
						// Порты
						DataPort = (int)ds.dataport;
						UdpPort = (int)ds.udpport;
						TcpPort = (int)ds.deviceport;
						WebPort = (int)ds.httpport;
						//кол-во каналов
						ChannelTotal = ds.systeminfo.video_chns;
						//модель
						Model = ds.Model;
						// Replaces the reported model name when the correspondence table has an
						// entry for it; otherwise the raw name stays.
						if (Constants.CorrespondenceTable.ContainsKey(Model))
							Model = Constants.CorrespondenceTable[Model];

						//mac
						MacAddress = new byte[6];
						// Takes only the first six of the eight MAC bytes.
						Buffer.BlockCopy(ds.macaddr, 0, this.MacAddress, 0, MacAddress.Length);

						//ip
						try
						{
							// IPAddress(long) treats the lowest byte as the first octet. For
							// example, 0x0100A8C0 becomes 192.168.0.1. If it throws, the property
							// is left unchanged.
							IPAddress = new IPAddress(ds.deviceip).ToString();
						}
						catch
						{ }

						//mask
						try
						{
							Mask = new IPAddress(ds.devicemask).ToString();
						}
						catch
						{ }

						//gateway
						try
						{
							Gateway = new IPAddress(ds.devicegate).ToString();
						}
						catch
						{ }

						// Set last, so any exception before this point (swallowed by the outer
						// catch) leaves the answer invalid.
						IsValid = true;
					}
				}
				catch
				{ }
				finally
				{
					// Freed whether or not parsing succeeded; an error while freeing is swallowed
					// too.
					if (ptr != IntPtr.Zero)
					{
						try
						{
							Marshal.FreeHGlobal(ptr);
						}
						catch
						{ }
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The protected constructor below is what lets the runtime rebuild the exception when it is
	/// deserialized.
	/// </summary>
	[Serializable]
	public class DeviceSearchException:BaseApplicationException
	{
		/// <summary>
		/// The message text comes from the DeviceSearchException resource string, with the original
		/// error kept as the inner exception.
		/// </summary>
		public DeviceSearchException(Exception inner):base(ErrorMessages.DeviceSearchException, inner){}

		protected DeviceSearchException(SerializationInfo info, StreamingContext context):base(info, context){}
	}

	#endregion
}
