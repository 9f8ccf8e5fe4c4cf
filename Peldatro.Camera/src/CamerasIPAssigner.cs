/*
 * Assigns new IPv4 addresses to a list of cameras, taking each address from a fixed range that
 * does not answer a ping. Start queues RunWork on the thread pool. RunWork groups the cameras by
 * their current IP and runs the groups in parallel; inside a group it handles one camera at a
 * time: connect, write the new IP into the network config, then queue a wait for the reconnect.
 * Each camera sends a Started report and then an Error or Successfully report through
 * ProgressChanged. Counters shared under syncObj turn the report that reaches the camera count
 * into WorkCompleted. The static members do one camera synchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using VideoSource;
using PELDATRO.Exceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
    /// <summary>
    /// Обработчик для события присвоения IP-адреса группе однотипных камер
    /// </summary>
    /// <param name="sender">CamerasIPAssigner</param>
    /// <param name="e">IP, State, Camera, Exception</param>
    public delegate void AssignIPProgressEventHandler(object sender, AssignIPProgressChangedArgs e);

    /// <summary>
    /// Обработчик события, которое возникает при окончании работы по присвоению IP-адреса
    /// для группы однотипных камер
    /// </summary>
    /// <param name="sender">CamerasIPAssigner</param>
    /// <param name="e">Аргументы события</param>
    public delegate void AssignIPCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    /// <summary>
    /// Класс, для присвоения IP-адресов группе однотипных камер из указанного диапазона IP-адресов
    /// </summary>
    public class CamerasIPAssigner : IDisposable
    {
        /// <summary>
        /// Guards the progress counters and the ProgressChanged call, so reports from parallel
        /// groups are counted and raised one at a time.
        /// </summary>
        object syncObj = new object();
        
        /// <summary>
        /// The static AssignCameraIP uses these credentials; on the instance path they are the
        /// starting values of Login and Password.
        /// </summary>
        const string defaultLogin = "admin", defaultPassword = "admin";
        const int percentsMax = 100;
        string login = defaultLogin, password = defaultPassword;
        Exception exception;
        CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
        
        public string Login
        {
            get { return login; }
            set { login = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// totalCount is set from the list size when work starts. proceedCount counts Error and
        /// Successfully reports. totalProgress is the running percentage sent with each report.
        /// </summary>
        int totalCount;
        int proceedCount;
        int totalProgress;

        System.Net.IPAddress from;
        /// <summary>
        /// Changing From or To after construction does not move the range, because the constructor
        /// has already converted it into firstIP and lastIP.
        /// </summary>
        public System.Net.IPAddress From
        {
            get { return from; }
            set { from = value; }
        }

        System.Net.IPAddress to;
        public System.Net.IPAddress To
        {
            get { return to; }
            set { to = value; }
        }
        
        /// <summary>
        /// Next candidate address of the range, held as a number. GetFreeIP reads and advances it
        /// under addressSync, so each candidate is handed out once across all groups. lastIP is the
        /// inclusive end of the range.
        /// </summary>
        volatile uint firstIP;
        uint lastIP;
        object addressSync = new object();

        bool isWorkInProgress = false;
        public bool IsWorkInProgress { get { return isWorkInProgress; } }

        List<IAMCamera> camerasList;
        public List<IAMCamera> CamerasList
        {
            get { return camerasList; }
        }

        CancellationToken cancelToken;

        public event AssignIPProgressEventHandler ProgressChanged;

        /// <summary>
        /// A Started report adds a tenth share of the progress. Any other report counts the camera
        /// as done and adds a ninety-percent share; the final done report sets the total to 100.
        /// </summary>
        void OnProgressChanged(AssignState state, IAMCamera camera, string ip, Exception ex = null)
        {
            bool completed = false;
            lock (syncObj)
            {
                // With 4 cameras, a Started report adds (int)(10/4)=2 and a done report adds
                // (int)(90/4)=22. Four starts and three finishes reach 74, and the fourth finish
                // jumps to 100. With more than 10 cameras, a Started report adds 0.
                if (state == AssignState.Started) totalProgress += (int)(10.0 / totalCount);// start work
                else
                {
                    proceedCount++;
                    // Completion is detected by count alone: it fires when proceedCount reaches
                    // the list size, whatever mix of Error and Successfully reports got it there.
                    if (totalCount == proceedCount)
                    {
                        totalProgress = percentsMax;
                        completed = true;
                    }
                    else totalProgress += (int)(90.0 / totalCount);                    
                }

                var handler = ProgressChanged;
                if (handler != null) handler(this, new AssignIPProgressChangedArgs(totalProgress, state, camera, ip, ex));
            }
            // This runs outside the lock, so WorkCompleted fires once, when the last camera finishes, and
            // it does not block other progress reports.
            if (completed) OnWorkCompleted(exception);
        }

        public event AssignIPCompletedEventHandler WorkCompleted;
        /// <summary>
        /// Clears IsWorkInProgress before raising the event. The event is flagged as cancelled
        /// whenever Stop was called, even if every camera finished.
        /// </summary>
        void OnWorkCompleted(Exception ex)
        {
            var handler = WorkCompleted;
            isWorkInProgress = false;
            if (handler != null) handler(this, new AsyncCompletedEventArgs(ex, cancelTokenSource.IsCancellationRequested, null));
        }

        /// <summary>
        /// Класс для присвоения IP-адресов группе однотипных камер из указанного диапазона IP-адресов
        /// </summary>
        /// <param name="camerasList">Список исправляемых камер</param>
        /// <param name="from">Начальный IP-адрес диапазона</param>
        /// <param name="to">Конечный IP-адрес диапазона</param>
        public CamerasIPAssigner(List<IAMCamera> camerasList, System.Net.IPAddress from, System.Net.IPAddress to)
        {
            // The cached token lets the per-camera check and the reboot wait both see Stop's
            // cancellation.
            this.cancelToken = cancelTokenSource.Token;

            this.camerasList = camerasList;
            this.from = from;
            this.to = to;

            this.firstIP = GetUIntAddress(from);
            this.lastIP = GetUIntAddress(to);
        }

        /// <summary>
        /// Начать процесс присвоения IP-адресов камерам из списка
        /// </summary>
        public void Start()
        {
            // The flag is set before queuing, so IsWorkInProgress is already true when Start
            // returns; Start does not wait for RunWork.
            isWorkInProgress = true;
            ThreadPool.QueueUserWorkItem(x => RunWork());
        }

        /// <summary>
        /// Остановить процесс присвоения IP-адресов камерам из списка
        /// </summary>
        public void Stop()
        {
            // Only requests cancellation. Each camera not yet started fails its token check, is
            // reported as Error, and still counts toward completion. Steps already past the check
            // are not interrupted, but the reboot wait observes the token.
            cancelTokenSource.Cancel();
        }

        void RunWork()
        {
            try
            {
                // An empty or missing list completes at once with no progress reports, since
                // totalCount would otherwise stay at zero.
                if (camerasList == null || camerasList.Count == 0)
                {
                    OnWorkCompleted(null);
                    return;
                }

                this.totalCount = camerasList.Count;

                // Cameras that share a current IP land in one group and are handled one after
                // another, so they are never contacted at the same time.
                var groups = camerasList.GroupBy(cam => cam.conString.ip).AsParallel();
                                 
                groups.ForAll(group =>
                {
                    foreach (var cam in group)
                    {
                        string ePtrAddress = "";
                        try
                        {
                            // Started is reported before the cancellation check, so a cancelled
                            // camera still gets a Started report and then an Error report.
                            OnProgressChanged(AssignState.Started, cam, null);
                            cancelToken.ThrowIfCancellationRequested();

                            // When the range runs out this throws NoFreeIPAdressesException, which
                            // the outer catch turns into an Error report for this camera.
                            IPAddress ip = GetFreeIP();
                            ePtrAddress = ip.ToString();

                            // If the first attempt throws, it is retried once with the same IP. A
                            // second throw reaches the outer catch and is reported with that IP.
                            try
                            {
                                AssignCameraIPAsync(cam, ip);
                            }
                            catch (Exception)
                            {
                                AssignCameraIPAsync(cam, ip);
                            }
                        }
                        catch (Exception ex)
                        {
                            // ePtrAddress is still empty if the failure came before a free IP was
                            // picked.
                            OnProgressChanged(AssignState.Error, cam, ePtrAddress, ex);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // Only an exception outside the per-camera handling is stored; it is passed to
                // WorkCompleted at once.
                exception = e;
                OnWorkCompleted(e);
            }
        }

       
        private IPAddress GetFreeIP()
        {
            IPAddress address = null;
            PingReply reply = null;
            uint start;
            using (Ping ping = new Ping())
            do
            {
                // Reading and advancing the shared candidate in one locked step means two groups
                // never test the same address.
                lock (addressSync)
                {
                    start = firstIP;
                    firstIP++;
                }
                if (start <= lastIP)
                {
                    address = GetIPAddress(start);                   
                }
                else
                {
                    // When the range is used up, the loop ends with a null address so that the
                    // throw below fires.
                    address = null; break;
                }
                reply = ping.Send(address);
            } while (reply.Status == IPStatus.Success);

            if (address == null) throw new NoFreeIPAdressesException();  
            return address;
        }
        
        
        /// <summary>
        /// Same search as the instance overload, but the counter is local and starts at from on
        /// every call, so nothing is shared or used up between calls.
        /// </summary>
        public static IPAddress GetFreeIP(IPAddress from, IPAddress to)
        {
            IPAddress address = null;
            PingReply reply = null;
            uint start = GetUIntAddress(from);
            uint end = GetUIntAddress(to);
            using (Ping ping = new Ping())
            do
            {
                uint i = start++;
                if (i <= end)
                {
                    address = GetIPAddress(i);
                }
                else
                {
                    address = null; break;
                }
                reply = ping.Send(address);
            } while (reply.Status == IPStatus.Success);

            if (address == null) throw new NoFreeIPAdressesException();
            return address;
        }

        public static uint GetUIntAddress(IPAddress address)
        {
            byte[] ipBytes = address.GetAddressBytes();
            return (uint)(ipBytes[0] * 16777216 + ipBytes[1] * 65536 + ipBytes[2] * 256 + ipBytes[3]);
        }

        /// <summary>
        /// Inverse of GetUIntAddress. The IPAddress(long) constructor puts the lowest byte first,
        /// so 3232235521 first reads back as 1.0.168.192. Recombining those bytes most-significant
        /// first and building again gives 192.168.0.1.
        /// </summary>
        public static IPAddress GetIPAddress(uint interAddress)
        {
            IPAddress toIp = new IPAddress((long)interAddress);
            byte[] ipBytes = toIp.GetAddressBytes();
            uint addr = (uint)(ipBytes[0] * 16777216 + ipBytes[1] * 65536 + ipBytes[2] * 256 + ipBytes[3]);
            return new IPAddress((long)addr);
        }

        /// <summary>
        /// Присвоить камере IP-адрес (алгоритм в несколько этапов):
        /// 1:  Соединиться с камерой, используя заданные логин и пароль
        /// 2:  Перезагрузить камеру
        /// 3:  Ожидать повторноего подключения к камере
        /// </summary>
        /// <param name="cam">Камера</param>
        /// <param name="ip">Новый IP-адрес</param>
        public void AssignCameraIPAsync(IAMCamera cam, IPAddress ip)
        {
            bool succeed = false;
            succeed = TryConnect(cam);
            if (succeed)
            {
                IAMNetworkOptions cfg = cam.GetNetworkConfig();
                cfg.IP = ip.ToString();
                // The event is reset before the config change, so the later wait only sees a
                // signal raised after the new settings were applied.
                cam.AwaitReconnectEvent.Reset();
                succeed = cam.SetNetworkConfig(cfg) == HHERR_CODE.HHERR_NOERROR;
                if (succeed)
                {
                    if (cam.NeedReboot)
                    {
                        // Reboot failures are ignored; success is judged by whether the camera
                        // reconnects.
                        try { cam.RebootCam(cam.RebootInterval); } catch { }
                    }
                    ThreadPool.QueueUserWorkItem(x => ProceedReboot(cam));
                }
            }
            // A connect or config failure is reported as Error with no exception, and no reboot
            // wait is queued.
            if (!succeed) OnProgressChanged(AssignState.Error, cam, ip.ToString());
        }

        /// <summary>
        /// Присвоить камере IP-адрес (алгоритм в несколько этапов):
        /// 1:  Соединиться с камерой, используя заводские логин и пароль "admin":"admin"
        /// 2:  Перезагрузить камеру
        /// 3:  Ожидать повторноего подключения к камере
        /// </summary>
        /// <param name="cam">Камера</param>
        /// <param name="ip">Новый IP-адрес</param>
        /// <returns>Возвращает true в случае успеха</returns>
        public static bool AssignCameraIP(IAMCamera cam, IPAddress ip)
        {
            bool succeed = false;
            try
            {
                succeed = TryConnect(cam, defaultLogin, defaultPassword);
                if (succeed)
                {
                    IAMNetworkOptions cfg = cam.GetNetworkConfig();
                    cfg.IP = ip.ToString();
                    cam.AwaitReconnectEvent.Reset();
                    succeed = cam.SetNetworkConfig(cfg) == HHERR_CODE.HHERR_NOERROR;
                    if (succeed)
                    {
                        if (cam.NeedReboot)
                        {
                            try { cam.RebootCam(cam.RebootInterval); } catch { }
                        }
                        succeed = ProceedReboot(cam, true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new AssignIPsException(cam.conString.ip, Peldatro.Core.HexConvert.ByteArrayToString(cam.MacAddress, "-"), ex);
            }
            return succeed;
        }

        bool TryConnect(IAMCamera cam)
        {
            return TryConnect(cam, login, password);
        }

        /// <summary>
        /// An existing connection is reused. Otherwise it adds an ARP entry pairing the camera's IP
        /// with its MAC, waits 500 ms, and connects with the given credentials and the camera's IP
        /// and ports. Connect exceptions are swallowed, and the result is read from status alone.
        /// </summary>
        static bool TryConnect(IAMCamera cam, string login, string password)
        {
            bool succeed = cam.status == ConStatus.Connected;
            if (!succeed)
            {
                Win32NetApi.Add2ARPTable(cam.conString.ip, cam.MacAddress);

                const int SleepyTimePeriod = 500;//ms
                Thread.Sleep(SleepyTimePeriod);

                ConString cs = new ConString();
                cs.login = login;
                cs.password = password;
                cs.ip = cam.conString.ip;
                cs.port = cam.conString.port;
                cs.HttpPort = cam.conString.HttpPort;

                try
                {
                    cam.Connect(cs);
                }
                catch (Exception) { }
                succeed = cam.status == ConStatus.Connected;
            }

            return succeed;
        }
        
        /// <summary>
        /// Waits up to 3 minutes for the reconnect signal, and the wait can be cancelled through
        /// Stop's token. If the signal came but the camera is not connected, it connects. Any
        /// exception is published, and the finally block always sends the camera's final
        /// Successfully or Error report.
        /// </summary>
        void ProceedReboot(IAMCamera cam)
        {
            try
            {
                Win32NetApi.Add2ARPTable(cam.NetworkSettings.conString.ip, cam.MacAddress);
                if (cam.AwaitReconnectEvent.Wait(3 * 60 * 1000, cancelToken) && cam.status != ConStatus.Connected)
                {
                    cam.Connect();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new AssignIPsException(cam.conString.ip, Peldatro.Core.HexConvert.ByteArrayToString(cam.MacAddress, "-"), ex));
            }
            finally
            {
                AssignState state = cam.status == ConStatus.Connected ? AssignState.Successfully : AssignState.Error;
                OnProgressChanged(state, cam, cam.conString.ip);
                // Disconnect is skipped while the camera reports Rebooting; otherwise the camera
                // is disconnected after its report is sent.
                if (cam.status != ConStatus.Rebooting) cam.Disconnect();
            }
        }

        /// <summary>
        /// Synchronous variant with a 2-minute wait and no cancellation. It returns whether the
        /// camera ends up connected, and disconnects only when asked and the camera is not
        /// rebooting.
        /// </summary>
        static bool ProceedReboot(IAMCamera cam, bool disconnect)
        {
            bool succeed = false;
            try
            {
                Win32NetApi.Add2ARPTable(cam.NetworkSettings.conString.ip, cam.MacAddress);
                if (cam.AwaitReconnectEvent.Wait(2 * 60 * 1000) && cam.status != ConStatus.Connected)
                {
                    cam.Connect();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new AssignIPsException(cam.conString.ip, Peldatro.Core.HexConvert.ByteArrayToString(cam.MacAddress, "-"), ex));
            }
            finally
            {
                succeed = cam.status == ConStatus.Connected;
                if (cam.status != ConStatus.Rebooting)
                {
                    if (disconnect) cam.Disconnect();
                }
            }
            return succeed;
        }

        /// <summary>
        /// The constructor stored the caller's own list, so clearing it here also empties that list
        /// for the caller.
        /// </summary>
        public void Dispose()
        {
            if (isWorkInProgress && !cancelTokenSource.IsCancellationRequested) Stop();
            if (camerasList != null) camerasList.Clear();
        }
    }

    /// <summary>
    /// Состояния процесса присвоения IP-адреса
    /// </summary>
    public enum AssignState { Started, Error, Successfully };

    /// <summary>
    /// Аргументы события, возникающего при значительном завершении работы по присвоению IP-адреса
    /// </summary>
    public class AssignIPProgressChangedArgs : EventArgs
    {
        /// <summary>
        /// Running percentage for the whole job at the time of the report, not for this camera
        /// alone.
        /// </summary>
        int percents;
        /// <summary>
        /// Процент выполнения работы по присвоению IP
        /// </summary>
        public int Percents { get { return percents; } }

        /// <summary>
        /// Null for Started reports; other reports carry an address string.
        /// </summary>
        string ip = "";
        public string IP { get { return ip; } }
        
        AssignState state;
        /// <summary>
        /// Состояние процесса присвоения IP
        /// </summary>
        public AssignState State { get { return state; } }

        IAMCamera camera;
        /// <summary>
        /// Камера, для которой осуществляется присвоение IP
        /// </summary>
        public IAMCamera Camera { get { return camera; } }

        Exception exception;
        /// <summary>
        /// Если процесс присвоения IP привел к ошибке, то объект Exception инкапсулирует её
        /// </summary>
        public Exception Exception { get { return exception; } }

        public AssignIPProgressChangedArgs(int percents, AssignState state, IAMCamera camera, string ip, Exception ex = null)
        {
            this.percents = percents;
            this.state = state;
            this.camera = camera;
            this.ip = ip;
            this.exception = ex;
        }
    }
}
