/*
 * Discovers cameras on the local network by broadcasting a Base64-encoded, bit-inverted search
 * request over UDP from each IPv4 host address and parsing replies that arrive on a fixed receive
 * port. SyncFind blocks, polling its own listener until the timeout, and returns replies
 * deduplicated by MAC address. AsyncFind runs on a thread-pool thread: it binds a shared listener,
 * starts a one-shot timer, and chains BeginReceive calls through ReceiveCallback, which raises
 * CameraAdded for each parsed reply; when the timer fires the listener is closed and the caller's
 * end callback runs. IsRunning and the listener are shared across these threads under
 * AsyncFindLockObject.
 */
using System;
using System.Text;
using System.Net;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Peldatro;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.BDSeries
{
    public class CameraFinder
    {
        /// <summary>
        /// Winsock error for an address already in use; binding waits and retries on it, and
        /// SyncFind publishes it instead of throwing.
        /// </summary>
        const int WSAEADDRINUSE = 10048;        
        #region Fields
        /// <summary>
        /// Byte prefix placed at the start of every search request and searched for in decoded
        /// replies; internal, so other classes in the assembly can use it too.
        /// </summary>
        internal static readonly byte[] header = new byte[]{ 0xBB, 0x86, 0x91, 0x9E, 0xBC, 0x90, 0x93, 0x90, 0x8D, 0xD3 };
        /// <summary>
        /// Local addresses the request is sent from; when null or empty it is filled from a DNS
        /// lookup of the host name on the next search and then kept.
        /// </summary>
        IPAddress[] hostAddress;
        bool IsDebug;
        /// <summary>
        /// True while an asynchronous search is active; every read and write happens under
        /// AsyncFindLockObject.
        /// </summary>
        bool IsRunning;
        #endregion

        #region Properties
        /// <summary>
        /// Setting this limits the interfaces used for sending; IPv6 entries are skipped when
        /// sending.
        /// </summary>
        public IPAddress[] HostAddress
        {
            get { return hostAddress; }
            set { hostAddress = value; }
        }
        #endregion

        #region Events
        public delegate void CameraAddedEventHandler(CameraInfo camInfo);
        public event CameraAddedEventHandler CameraAdded;
        /// <summary>
        /// In asynchronous mode this runs on the receive callback thread, outside the lock, once
        /// per parsed reply and with no deduplication.
        /// </summary>
        private void OnCameraAdded(CameraInfo camInfo)
        {
            if (CameraAdded != null)
                CameraAdded(camInfo);
        }

        public event Action endFindEvent;

        #region Async
        private object AsyncFindLockObject = new object();

        /// <summary>
        /// Returns false without starting when a search is already running, or when nothing is
        /// subscribed to CameraAdded, in which case IsRunning is reset. Otherwise the timeout in
        /// milliseconds is passed to the worker as a boxed uint.
        /// </summary>
        public bool AsyncFind(uint oneSearchTimeOut, Action endFindEvent)
        {
            if (endFindEvent == null) throw new ArgumentNullException("endFindEvent");
            // The callback is stored only after the running check passes, so a rejected call
            // leaves the callback of a search in progress in place.
            lock (AsyncFindLockObject)
            {
                if (IsRunning) return false;
                IsRunning = true;
                this.endFindEvent = endFindEvent;
            }
            if(CameraAdded != null)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.AsyncFind), oneSearchTimeOut);
                return true;
            }
            lock (AsyncFindLockObject)
            {
                IsRunning = false;
            }
            return false;
        }

        /// <summary>
        /// Fires once at the search deadline, since the timer has no period; any failure while
        /// ending is published rather than thrown on the timer thread.
        /// </summary>
        void AsyncFindTimerCallback(object state)
        {
            try
            {
                EndAsyncFind();
            }catch(Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        void EndAsyncFind()
        {
            // IsRunning is cleared under the lock so that a ReceiveCallback racing with this method
            // sees it and returns before touching the closed listener.
            lock (AsyncFindLockObject)
            {
                IsRunning = false;
                AsyncFindListener.Close();
            }
            // The end callback runs outside the lock on the timer path, so it may start a new
            // search; on the bind-failure path it runs while the caller still holds the lock.
            endFindEvent();
        }

        /// <summary>
        /// Listener shared by AsyncFind, ReceiveCallback and EndAsyncFind; replaced on each
        /// asynchronous search.
        /// </summary>
        UdpClient AsyncFindListener;
        /// <summary>
        /// Keeps the one-shot timer of the current search referenced until it fires.
        /// </summary>
        Timer AsyncFindTimeout;
        /// <summary>
        /// Returns an unbound socket with ReuseAddress set, so the receive port can be shared with
        /// other sockets that allow reuse; if the option cannot be set, the failure is published
        /// and the listener is still returned.
        /// </summary>
        UdpClient CreateAsyncFindListener()
        {
            //Создаем новый лисенер
            UdpClient newListener = new UdpClient();
            try
            {
                newListener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new ExclusiveAddressUseException(e));
            }
            // Receive buffer of 524288 bytes.
            newListener.Client.ReceiveBufferSize = 1024 * 512;

            return newListener;
        }

        /// <summary>
        /// Метод привзывает сокет лисенера к порту BDSeriesConstant.receivePort
        /// </summary>
        bool BindAsyncFindListener(DateTime timeEnd)
        {
            // Retries until bound or the deadline passes: an address-in-use error waits 100 ms
            // before the next try, while other socket errors are published and retried at once.
            // E.g. a 2000 ms deadline with the port held allows about 20 tries.
            while (!AsyncFindListener.Client.IsBound && DateTime.Now < timeEnd)
            {
                try
                {
                    AsyncFindListener.Client.Bind(new IPEndPoint(IPAddress.Any, BDSeriesConstant.receivePort));
                }
                catch (SocketException se)
                {
                    //Если получен WSAEADDRINUSE
                    if (se.ErrorCode == WSAEADDRINUSE)
                    {
                        //ждем 100
                        System.Threading.Thread.Sleep(100);
                    }
                    else
                    {
                        //Exceptions
                        ExceptionManager.Publish(se);
                    }
                    continue;
                }
                break;
            }

            // The caller treats false as a bind failure.
            return AsyncFindListener.Client.IsBound;
        }


        /// <summary>
        /// Поиск камер по указанным сетевым адрессам устройств хоста
        /// </summary>
        /// <param name="objectSearchTimeOut">таймаут поиска в миллисекундах</param>
        public void AsyncFind(object objectSearchTimeOut)
        {
            try
            {
                // The state must be a boxed uint; anything else fails the cast and is published.
                uint SearchTimeOut = (uint)objectSearchTimeOut;
                lock (AsyncFindLockObject)
                {
                    IsRunning = true;
                    // endTime bounds both the binding retries and the timer that ends the search:
                    // e.g. a 3000 ms timeout with binding taking 400 ms leaves a timer due in
                    // about 2600 ms. The first BeginReceive is armed inside this lock, before any
                    // request is sent, so early replies are not missed.
                    DateTime endTime = DateTime.Now.AddMilliseconds(SearchTimeOut);

                    //Создаем новый лисенер
                    AsyncFindListener = CreateAsyncFindListener();
                    if (!BindAsyncFindListener(endTime))
                    {
                        // On bind failure the listener is closed and the end callback runs before
                        // the exception is thrown, then published by the handler below.
                        EndAsyncFind();
                        throw new BindAsyncFindListenerException(BDSeriesConstant.receivePort);
                    }


                    //Запускаем таймер отменяющий лисенера
                    AsyncFindTimeout = new Timer(this.AsyncFindTimerCallback,
                        null,
                        ((endTime - DateTime.Now).TotalMilliseconds).Floor(),
                        System.Threading.Timeout.Infinite);
                    //Отправляем на ресиве запрос лисенеру
                    AsyncFindListener.BeginReceive(new AsyncCallback(this.ReceiveCallback), null);
                }

                #region HostAddresses
                if (hostAddress == null || hostAddress.Length == 0)
                {
                    // Resolved addresses are stored in the field, so later searches reuse them.
                    hostAddress = Dns.GetHostAddresses(Dns.GetHostName());
                }
                // With no address nothing is sent, but the timer still ends the search.
                if (hostAddress.Length == 0) return;
                #endregion

                // A send failure arrives as SearchException and is published; the listener and
                // timer keep running, so the end callback still fires.
                SendSearchRequest();
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        /// <summary>
        /// Handles one datagram per call and re-arms itself, forming a receive chain that lasts
        /// until EndAsyncFind clears IsRunning.
        /// </summary>
        public void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Placeholder endpoint that EndReceive overwrites with the sender's address, later
                // used to report parse failures.
                IPEndPoint ep = new IPEndPoint(0, 0);
                Byte[] tmp;
                Byte[] receiveBytes;
                lock (AsyncFindLockObject)
                {
                    if (!IsRunning) return;
                    tmp = AsyncFindListener.EndReceive(ar, ref ep);
                    receiveBytes = new byte[tmp.Length];
                    tmp.CopyTo(receiveBytes, 0);
                    // The next receive is armed before parsing, so a bad reply does not stop the
                    // chain, and parsing runs outside the lock.
                    AsyncFindListener.BeginReceive(new AsyncCallback(this.ReceiveCallback), null);
                }
                CameraInfo info;
                try
                {
                    info = ProcessSearchResponse(receiveBytes);
                }
                catch (Exception ex)
                {
                    // Any parse error is wrapped with the sender endpoint and falls to the outer
                    // handler, which publishes it.
                    throw new ProcessSearchResponseException(ep, ex);
                }

                // Replies that are not search answers yield null and raise no event.
                if (info.IsNotNull())
                {
                    OnCameraAdded(info);
                }
            }
            catch (Exception e)
            {
                //Пробрасывать не будем
                ExceptionManager.Publish(e);
            }
        } 
        #endregion

        #endregion
        #region Methods
        #region Public
        //Sync
        public List<CameraInfo> SyncFind(uint oneSearchTimeOut)
        {
            // Collects replies until oneSearchTimeOut milliseconds have passed since the listener
            // phase began. A timeout of zero makes CreateListener return null at once, so an empty
            // list is returned.
            List<CameraInfo> list = new List<CameraInfo>();
            DateTime starttime = DateTime.Now;
            UdpClient sender = null;
            try
            {
                DateTime startSearchTime = DateTime.Now;
                // The same startSearchTime bounds listener creation and the receive loop, so time
                // spent binding shortens the receive window.
                sender = CreateListener(oneSearchTimeOut, startSearchTime);
                if(sender.IsNull())return list;
                #region HostAddresses
                if (hostAddress == null || hostAddress.Length == 0)
                {
                    hostAddress = Dns.GetHostAddresses(Dns.GetHostName());
                }
                if (hostAddress.Length == 0) return list;
                #endregion

                // Requests go out only after the listener is bound to the receive port.
                SendSearchRequest();
                IPEndPoint listener = null;
                Byte[] receiveBuffer;
                while (true)
                {
                    #region break
                    if (oneSearchTimeOut > 0)
                    {
                        // Checked before each poll, so a reply arriving after the deadline is left
                        // unread.
                        if (!TimeoutIsnotExpired(oneSearchTimeOut, startSearchTime)) break;
                    }
                    else
                    {
                        if (sender.Available == 0) break;
                    }
                    #endregion

                    if (sender.Available > 0)
                    {
                        // Receive fills listener with the sender endpoint, which is not used
                        // further.
                        receiveBuffer = sender.Receive(ref listener);
                        // A reply that fails to decode throws here and ends the whole search as
                        // DeviceFindException.
                        CameraInfo info = ProcessSearchResponse(receiveBuffer);
                        if (info.IsNotNull())
                        {
                            // Deduplicates by MAC address; the first reply from a device is kept.
                            if (!IsInclude(list, info.MACAddress))
                            {
                                list.Add(info);
                            }
                        }
                    }
                    else
                        System.Threading.Thread.Sleep(1);
                }
            }
            catch (SocketException se)
            {
                // These three socket errors are published and the cameras found so far are
                // returned; any other socket error, and any other exception, propagates as
                // DeviceFindException.
                if (se.ErrorCode != 10060 && se.ErrorCode != 10049 && se.ErrorCode != WSAEADDRINUSE)
                    throw new DeviceFindException(se);
                else
                    ExceptionManager.Publish(new SearchException(se));
            }
            catch (Exception e)
            {
                throw new DeviceFindException(e);
            }
            finally
            {
                // The listener is closed on every path, freeing the receive port for the next
                // search.
                if (sender != null)
                {
                    sender.Close();
                    sender = null;
                }
            }
            return list;
        }
        #endregion

        #region SyncFind

        /// <summary>
        /// Loops while time is left and hands the inner overload the remaining milliseconds: e.g. a
        /// 3000 ms timeout with 250.4 ms elapsed gives a 2750 ms receive timeout. A socket error is
        /// rethrown while time remains; only after the deadline is it swallowed, and null is
        /// returned.
        /// </summary>
        UdpClient CreateListener(uint oneSearchTimeOut, DateTime startSearchTime)
        {
            UdpClient result = null;
            while (TimeoutIsnotExpired(oneSearchTimeOut, startSearchTime))
            {
                try
                {
                    result = CreateListener(oneSearchTimeOut - (uint)(DateTime.Now - startSearchTime).TotalMilliseconds);
                }catch(SocketException se)
                {
                    if(TimeoutIsnotExpired(oneSearchTimeOut,startSearchTime))
                        throw se;
                    continue;
                }
                break;
            }
            return result;

        }
        /// <summary>
        /// Strict comparison, so a zero timeout counts as expired at once.
        /// </summary>
        static bool TimeoutIsnotExpired(uint oneSearchTimeOut, DateTime startSearchTime)
        {
            return (DateTime.Now - startSearchTime).TotalMilliseconds < oneSearchTimeOut;
        }
        /// <summary>
        /// Returns null for replies without the header or whose second field is not "01"; malformed
        /// input throws from the decoding or parsing steps.
        /// </summary>
        private CameraInfo ProcessSearchResponse(byte[] receiveBuffer)
        {
            // Drops one trailing byte when the length is not a multiple of four, since only such
            // lengths are valid Base64 text: 17 bytes gives 102 % 8 = 6, so 16 are kept; 18
            // becomes 17, and Convert.FromBase64String then throws.
            if ((receiveBuffer.Length * 6) % 8 != 0)
            {
                Array.Resize(ref receiveBuffer, receiveBuffer.Length - 1);
            }
            // The bytes are read as text in the platform's default encoding before Base64
            // decoding, the same encoding GetRequestContent uses.
            Byte[] decodedBuffer = Convert.FromBase64String(Encoding.Default.GetString(receiveBuffer));

            #region Header
            // A result above -1 is taken as the header's position in the decoded bytes.
            int headerPos = CollectionExtensions.Find(decodedBuffer, header, 0, header.Length);
            if (headerPos > -1)
            {
                Byte[] responseBody = DecodeSearchResponseBody(decodedBuffer, headerPos);

                // At least two fields are needed for the check below, or indexing throws.
                string[] receiveParts = Encoding.Default.GetString(responseBody).Split(new Char[] { ',' });

                if(receiveParts[1] == "01")//это ответ на запрос, остальное игнорируем
                {
                    return ParseReceiveParts(receiveParts);
                }
            } 
            #endregion
            return null;
        }

        private byte[] DecodeSearchResponseBody(byte[] decodedBuffer, int headerPos)
        {
            // The length leaves out the bytes before headerPos and the header's own length: e.g.
            // 40 decoded bytes with the header at 0 give 30 bytes, copied starting at index
            // headerPos.
            Byte[] responseBody = new Byte[decodedBuffer.Length - headerPos - header.Length];
            for (int i = 0; i < responseBody.Length; i++)
            {
                responseBody[i] = (byte)(decodedBuffer[headerPos + i] ^ 0xFF);//Every bytes in responseBody xored with 0xFF
            }
            return responseBody;
        }

        /// <summary>
        /// Needs at least eleven fields, since indexes up to 10 are read; fields 10 and 5 go to the
        /// CameraInfo constructor.
        /// </summary>
        private CameraInfo ParseReceiveParts(string[] receiveParts)
        {          
            CameraInfo result = new CameraInfo(receiveParts[10], receiveParts[5]);
            result.ModelName = receiveParts[2];
            result.UniqueDeviceName = GetUniqueDeviceName(receiveParts, result.ModelName);
            int port_int;
            // Int32.TryParse already accepts surrounding spaces; the fallback also removes inner
            // spaces, so "80 80" becomes 8080, and any other non-numeric text makes
            // Convert.ToInt32 throw.
            if (!Int32.TryParse(receiveParts[6], out port_int))
            {
                string port_str = receiveParts[6].Trim().Replace(" ", "");
                port_int = Convert.ToInt32(port_str);
            }
            result.Port = port_int;
            result.Netmask = receiveParts[7];
            result.Gateway = receiveParts[8];
            result.DNSAddress = receiveParts[9];
            return result;
        }

        /// <summary>
        /// Sends one request per IPv4 host address from a fresh socket bound to that address on an
        /// ephemeral port, so the broadcast leaves through each interface; the first failure is
        /// wrapped in SearchException and the remaining addresses are skipped.
        /// </summary>
        private void SendSearchRequest()
        {
            try
            {
                Byte[] searchRequest = GetRequestContent();
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(BDSeriesConstant.broadCastAddress), BDSeriesConstant.sendPort);
                foreach (IPAddress address in hostAddress)
                {
                    // Compares enum names as text; both enums name IPv6 "InterNetworkV6", so only
                    // IPv6 addresses are skipped.
                    if (address.AddressFamily.ToString() != ProtocolFamily.InterNetworkV6.ToString())
                    {
                        using (UdpClient sender = new UdpClient())
                        {
                            sender.Client.Bind(new IPEndPoint(address, 0));
                            sender.Send(searchRequest, searchRequest.Length, remoteEP);
                        }
                    }
                }
            }catch(Exception e) { throw new SearchException(e); }
        }

        /// <summary>
        /// Uses field 4 unless it is empty or "unknown"; then three known models get a fixed
        /// description and any other model falls back to its model name.
        /// </summary>
        string GetUniqueDeviceName(string[] receiveParts, string deviceModel)
        {
            string result = receiveParts[4];
            if (string.IsNullOrEmpty(result) || result == "unknown")
            {
                switch (deviceModel)           
                {
                    case "BD4330RV":
                        return "H.264 Full HD IR bullet VF camera";
                    case "BD4370D":
                        return "H.264 Full HD RT IR bullet VF camera";
                    case "BD4370RV":
                        return "H.264 Full HD RT WDR dome camera";
                }
                return deviceModel;
            }
            else
                return result;
        }


        /// <summary>
        /// Linear scan with exact string comparison, so MAC addresses that differ in case or
        /// separators count as different devices.
        /// </summary>
        bool IsInclude(List<CameraInfo> camInfoList, string macAddress)
        {
            bool result = false;
            foreach (CameraInfo info in camInfoList)
            {
                if (info.MACAddress == macAddress)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Initialize the client.
        /// </summary>
        private UdpClient CreateBroadcaster(uint oneSearchTimeOut)
        {
            UdpClient newBroadcaster = null;
            try
            {
                newBroadcaster = new UdpClient();                
                //Set the time to wait for an incoming packet. Resulting in an exception if nothing is recvd.
                newBroadcaster.Client.ReceiveTimeout = Convert.ToInt32((oneSearchTimeOut > 0) ? oneSearchTimeOut : BDSeriesConstant.receiveTimeOut);
            }
            catch (SocketException se)
            {
                if (newBroadcaster != null) newBroadcaster.Close();
                throw se;
            }
            catch (Exception e)
            {
                if (newBroadcaster != null) newBroadcaster.Close();
                throw new BroadcasterCreateException(BDSeriesConstant.broadCastAddress, BDSeriesConstant.sendPort, e);
            }
            return newBroadcaster;
        }

        /// <summary>
        /// Initialize the client.
        /// </summary>
        private UdpClient CreateListener(uint oneSearchTimeOut)
        {
            UdpClient result = null;
            
            try
            {
                // Binding to the fixed receive port throws SocketException when the port is in
                // use; socket errors are rethrown for the caller's deadline logic, and other
                // failures become ListenerCreateException.
                result = new UdpClient(BDSeriesConstant.receivePort);
                //Set the time to wait for an incoming packet. Resulting in an exception if nothing is recvd.
                result.Client.ReceiveTimeout = Convert.ToInt32((oneSearchTimeOut > 0) ? oneSearchTimeOut : BDSeriesConstant.receiveTimeOut);
                result.Client.ReceiveBufferSize = 1024 * 512;
            }
            catch (SocketException se)
            {
                // The partly set-up client is closed before rethrowing, releasing the port.
                if (result != null) result.Close();
                throw se;
            }
            catch (Exception e)
            {
                if (result != null) result.Close();
                throw new ListenerCreateException(BDSeriesConstant.receivePort, e);
            }            
            return result;
        }
        #endregion

        #region Methods for Send
        /// <summary>
        /// Builds the request as the mirror of ProcessSearchResponse: the text "00,????" with every
        /// byte inverted, placed after the header and followed by one 0xFF byte, then
        /// Base64-encoded; 10 + 7 + 1 = 18 bytes become 24 Base64 characters sent as
        /// default-encoding bytes.
        /// </summary>
        private Byte[] GetRequestContent()
        {
            Byte[] message = Encoding.ASCII.GetBytes("00,????");
            for (int i = 0; i < message.Length; i++)
            {
                message[i] = (byte)(message[i] ^ 0xFF);
            }

            byte[] request = new byte[header.Length + message.Length + 1];
            Array.Copy(header, request, header.Length);
            Array.Copy(message, 0, request, header.Length, message.Length);
            request[request.Length - 1] = 0xFF;
            return Encoding.Default.GetBytes(Convert.ToBase64String(request));
        }
        #endregion
        #endregion
    }
}
