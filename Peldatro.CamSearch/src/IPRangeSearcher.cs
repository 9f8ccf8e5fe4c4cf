/*
 * Scans a caller-supplied list of IP addresses for cameras and recorders using two background
 * threads that share a queue. Search starts a connect thread and a ping thread. The ping thread
 * pings the addresses in list order, pushes each one that answers onto addressQueue and releases
 * addressQueueSemaphore once per push. The connect thread waits on that semaphore, dequeues each
 * address and passes it to CreateDevice, which probes a fixed sequence of device series over HTTP
 * and returns the first match or null. Found devices go out through CamFound, and every address
 * the threads handle is reported through AnotherIPAddressProcessed. The search ends when the ping
 * thread sets isPingEnded and releases one extra permit, so the connect thread finds an empty
 * queue and stops; whichever thread actually handled work then calls CompletedDeviceSearch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.Net;
using Peldatro.WebSourceView;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Поиск устройз в диапазоне IP-адресов
    /// </summary>
    public class IPRangeSearcher : DeviceSearcher
    {
        #region Variables
        /// <summary>
        /// лог для записи служебной информации.
        /// </summary>
        private readonly static log4net.ILog
            log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// таймаут запроса модели аппуратной части устройства
        /// </summary>
        private const int DEVICE_REQUEST_TIMEOUT = 10000;

        #region 

        /// <summary>
        /// множество ip-адресов проверянмых девайсов
        /// </summary>
        private List<IPAddress> devicesIPs;
        /// <summary>
        /// признак того, что метод <c>private void ProcessPing()</c> завершил выполнение
        /// </summary>
        private bool isPingEnded;
        #endregion

        /// <summary>
        /// логин для подключения к устройствам
        /// </summary>
        private string deviceLogin = "";
        /// <summary>
        /// пароль для подключения к устройствам
        /// </summary>
        private string devicePassword = "";
        #endregion

        #region события

        /// <summary>
        /// Добавлено устройство в результат опроса
        /// </summary>
        public event CamFoundDelegate CamFound;

        /// <summary>
        /// Делегат события обработки очередного IP-адреса
        /// </summary>
        /// <param name="sender">источник события</param>
        /// <param name="address">обработанный адрес</param>
        public delegate void AnotherIPAddressProcessedDelegate(object sender, IPAddress address);
        /// <summary>
        /// Еще один адрес обработан
        /// </summary>
        public event AnotherIPAddressProcessedDelegate AnotherIPAddressProcessed;
        #endregion

        /// <summary>
        /// очередь адресов, ответивших на пинг
        /// </summary>
        private Queue<IPAddress> addressQueue = new Queue<IPAddress>();
        /// <summary>
        /// семафор синхронизации ообработки очереди адресов
        /// </summary>
        private SemaphoreSlim addressQueueSemaphore = new SemaphoreSlim(0);

        /// <summary>
        /// Поиск устройств в диапазоне IP-адресов
        /// </summary>
        /// <param name="deviceFindCallback">вызывается при обнаружении нового устройства</param>
        /// <param name="deviceSearchCompleteCallback">вызывается при окончании опроса сети</param>
        /// <param name="ips">список проверяемых IP-адресов</param>
        /// <param name="login">логин устройств</param>
        /// <param name="password">пароль устройств</param>
        public IPRangeSearcher(
            DeviceFoundDelegate deviceFindCallback,
            DeviceSearchCompleteDelegate deviceSearchCompleteCallback,
            List<IPAddress> ips, 
            string login,
            string password)
            : base(deviceFoundCallback : deviceFindCallback,
                    deviceSearchCompleteCallback : deviceSearchCompleteCallback)
        {
            // The list is kept by reference and enumerated later by ProcessPing, so it must not
            // change while a search runs. With an empty list the ping thread finishes at once with
            // no successful pings and reports completion itself. The same login and password are
            // used for every address.
            this.devicesIPs = ips;
            this.deviceLogin = login;
            this.devicePassword = password;
        }

        /// <summary>
        /// запускает поиск устройств с типом по умолчанию
        /// </summary>
        /// <param name="searchTimeOut">время поиска устройств</param>

        public override void Search(uint searchTimeOut)
        {
            (
                new Thread(ProcessConnect)
                {
                    Name="подключение к камерам",
                    CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture, CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                    IsBackground = true
                }
            ).Start();

            (new Thread(ProcessPing)
            {
                Name = "контроль доступности IP-адресов",
                CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                IsBackground = true
            }
            ).Start();
        }

        /// <summary>
        /// проверка доступности IP-адресов
        /// </summary>
        private void ProcessPing()
        {
            // The two arguments are the TTL (99 hops) and the don't-fragment flag, and the same
            // options are reused for every address.
            PingOptions pingOptions = new PingOptions(99, true);
            // Counts only successful replies. The finally block uses it to decide whether this
            // thread or the connect thread reports completion.
            int pingsCount = 0;

            try
            {
                using (MultiplePing multiplePing = new MultiplePing())
                {
                    foreach (IPAddress devicesIP in devicesIPs)
                    {
                        try
                        {
                            // Checked under syncObject before each address, so the loop stops
                            // between pings once disposeTokenSource is null or cancelled.
                            // Returning here still runs the finally block below, which wakes the
                            // connect thread and may report completion.
                            lock (syncObject)
                            {
                                //вышли из потока
                                if (disposeTokenSource == null ||
                                    disposeTokenSource.IsCancellationRequested)
                                {
                                    return;
                                }
                            }

                            PingReply reply = multiplePing.Send(devicesIP, 1000, 200, pingOptions);
                            // The null-conditional check makes a null reply count as a failure,
                            // the same as a non-success status.
                            if (reply?.Status == IPStatus.Success)
                            {
                                pingsCount++;
                                // The enqueue is done under a lock on addressQueue itself, the
                                // same lock ProcessConnect takes to dequeue. The Release follows
                                // the enqueue, so each permit the connect thread takes matches an
                                // address that is already queued.
                                lock (addressQueue)
                                {
                                    addressQueue.Enqueue(devicesIP);
                                }
                                addressQueueSemaphore.Release();

                                if (log.IsDebugEnabled)
                                {
                                    log.DebugFormat(Messages.Log_IPPingSuccess, devicesIP);
                                }
                            }
                            else
                            {
                                // Addresses that do not answer never reach the connect thread, so
                                // they are reported as processed here. Addresses that answer are
                                // reported by ProcessConnect after probing.
                                OnAnotherIPAddressProcessed(devicesIP);
                                if (log.IsDebugEnabled)
                                {
                                    log.DebugFormat(Messages.Log_IPPingFailure, devicesIP);
                                }
                            }
                        }
                        catch (ThreadAbortException)
                        {
                            // A thread abort ends the loop quietly, and the finally block still
                            // runs, so the connect thread is still woken.
                            return;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure for one address is published, and that address is
                            // counted as processed. The loop then continues with the next address
                            // instead of stopping.
                            ExceptionManager.Publish(ex);
                            OnAnotherIPAddressProcessed(devicesIP);
                        }
                    }
                }
            }
            finally
            {
                //закончили перебор устройств из списка IP-адресов
                isPingEnded = true;

                // isPingEnded is set before this extra Release. The connect thread, woken by a
                // permit that has no address behind it, finds the queue empty, reads the flag and
                // returns; without this permit it would block in Wait forever once the queue
                // drains. The null check under syncObject covers a Dispose that has already
                // disposed and cleared the semaphore.
                lock (syncObject)
                {
                    if (addressQueueSemaphore != null)
                        addressQueueSemaphore.Release();
                }

                //если все пинги не прошли, то нужно завершить гндикатор завершения опроса,
                //так как поток обработки адресов видимых от хоста всегда будет ждать
                if (pingsCount == 0)
                {
                    // Example: with three addresses and none answering, pingsCount is 0. The
                    // connect thread wakes on the extra permit with connectsCount 0 and skips
                    // completion, so this is the call that reports it. With one responder,
                    // pingsCount is 1 and completion is left to the connect thread.
                    CompletedDeviceSearch();
                }
            }
        }

        /// <summary>
        /// опрос устройств, ответивших на пинг
        /// </summary>
        private void ProcessConnect()
        {
            // connectsCount counts dequeued addresses, and when it is non-zero the outer finally
            // reports completion. address and camera are declared outside the loop so that the
            // inner finally sees the values of the current pass.
            int connectsCount = 0;
            IPAddress address = null;
            IAMCamera camera = null;

            try
            {
                // The loop runs until cancellation or until one of the returns below fires: the
                // semaphore is gone, the semaphore is disposed, or the queue is empty after
                // pinging has ended.
                while (disposeTokenSource != null && !disposeTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        address = null;
                        SemaphoreSlim semaphore;

                        // The semaphore is copied under syncObject, because Dispose disposes and
                        // nulls the field under the same lock, so the local copy cannot turn null
                        // between the check and the Wait. If Dispose runs after the copy is taken,
                        // the Wait throws ObjectDisposedException, which is handled below.
                        lock (syncObject)
                        {
                            if (addressQueueSemaphore == null ||
                                disposeTokenSource == null)
                            {
                                return;
                            }
                            semaphore = addressQueueSemaphore;
                        }

                        // блокируемся если нет данных, количество разртешенных потоков счетчик семафора
                        try
                        {
                            // Waits with no timeout (-1) until a permit arrives or the token is
                            // cancelled. Cancellation throws OperationCanceledException, which the
                            // handler below turns into a return.
                            semaphore.Wait(-1, disposeTokenSource.Token);
                        }
                        catch (ObjectDisposedException)
                        {
                            return;
                        }

                        // The dequeue uses the same lock as the enqueue in ProcessPing. The final
                        // wake-up permit from ProcessPing arrives with the queue empty, which
                        // leaves address null.
                        lock (addressQueue)
                        {
                            if (addressQueue.Count > 0)
                            {
                                address = addressQueue.Dequeue();
                            }
                        }

                        // An empty queue after pinging has finished means every responder was
                        // consumed, so the thread ends. An empty queue while pinging is still
                        // running just loops back to wait.
                        if (address == null && isPingEnded)
                        {
                            return;
                        }

                        if (address != null)
                        {
                            connectsCount++;

                            // Each responder is probed on HTTP port 80 with the shared
                            // credentials. The searcher's token source is passed in, so cancelling
                            // it stops probing between device series.
                            camera = CreateDevice(new VideoSource.ConString
                            {
                                ip = Convert.ToString(address),
                                login = deviceLogin,
                                password = devicePassword,
                                HttpPort = 80
                            }, disposeTokenSource);

                            // null means the device was not identified or the probe was cancelled,
                            // and no event is raised in that case.
                            if (camera != null)
                            {
                                OnDeviceFound(camera);
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        return;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation from the Wait ends the thread, and the outer finally still
                        // reports completion if any address was handled.
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure for one address is published, and the loop goes back
                        // to wait for the next permit.
                        ExceptionManager.Publish(ex);
                    }
                    finally
                    {
                        // This runs for every dequeued address, found or not, so progress
                        // reporting counts an address only after its probe finishes.
                        if (address != null)
                        {
                            OnAnotherIPAddressProcessed(address);
                        }

                        // The camera is disposed as soon as the CamFound handlers return, so
                        // handlers must not rely on this instance staying usable afterwards. A
                        // failure while disposing is ignored.
                        if (camera != null)
                        {
                            try
                            {
                                camera.Dispose();
                                camera = null;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            finally
            {
                // Example: with two responding addresses, connectsCount is 2 and completion is
                // reported here, while ProcessPing skips it because pingsCount is 2. This also
                // runs after a cancel, provided at least one address was dequeued.
                if (connectsCount > 0)
                {
                    CompletedDeviceSearch();
                }
            }
        }

        /// <summary>
        /// создает объект устройства
        /// </summary>
        /// <param name="conString">параметры подключения к устройству</param>
        /// <param name="disposeTokenSource">источник отмены операции</param>
        /// <returns>создает устройство или null</returns>
        public static IAMCamera CreateDevice(VideoSource.ConString conString, CancellationTokenSource disposeTokenSource = null)
        {
            // The series are tried in a fixed order: BD, N, NVR, BS, SV, TFR, B, SM, AT. Each
            // probe works on its own clone of conString, so port changes stay within that attempt.
            // The first probe that leaves camera non-null makes every later probe skip. An
            // exception inside one probe is only logged at debug level, and the next probe is
            // tried.
            string deviceModel = null;

            // When the caller passes no token source, a new one is created that nothing cancels,
            // so the cancellation checks between probes never fire.
            if (disposeTokenSource == null)
            {
                disposeTokenSource = new CancellationTokenSource();
            }

            // The token is read once. Each check after a probe throws OperationCanceledException,
            // and the outer catch turns that into a null return after disposing any camera already
            // created.
            CancellationToken disposeToken = disposeTokenSource.Token;
            HttpWebRequest clientRequest = null;

            IAMCamera camera = null;
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Messages.Log_AttemptingIdentifyDevice, conString.HttpHost);//попытка идентификации устройства {0}
                }

                // The BD probe always overwrites the port with HttpPort, whatever port the caller
                // set.
                VideoSource.ConString bdConString = (VideoSource.ConString)conString.Clone();

                // ТФР камера:
                // GET /cgi-bin/admin/param.cgi?action=list&group=Brand.ProdShortName
                // response (OK): root.Brand.ProdShortName=TFR-M29V2.1V.1-04-R4S-IR
                bdConString.port = bdConString.HttpPort;
                try
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, conString.HttpHost, "BD");//попытка идентификации устройства {0}
                    }

                    CameraResponse response = HttpSource.GetCameraResponse(
                        "/cgi-bin/admin/param.cgi?action=list&group=Brand.ProdShortName", bdConString,
                        DEVICE_REQUEST_TIMEOUT);

                    // Only an OK response is examined. A line counts when it holds the parameter
                    // name in lowercase (Contains is case-sensitive) and does not contain "<p>".
                    if (response.ResponseCode == HttpStatusCode.OK)
                    {
                        foreach (string line in response.BodyLines.Keys)
                        {
                            if (!line.Contains("<p>") && line.Contains("root.brand.prodshortname"))
                            {
                                camera = CamManager.CamManager.CreateCam(VideoSource.CamType.BDSeries, bdConString);
                                break;
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // Each probe rethrows ThreadAbortException, so it reaches the outer handler
                    // instead of being logged as a failed probe.
                    throw;
                }
                catch (Exception ex)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                        bdConString.HttpHost, "BD"), ex);//не удалось определить устройство {0} как {1} серию
                    }
                }
                // This check sits between every pair of probes, so a cancel takes effect only
                // after the current probe's request returns or times out.
                disposeToken.ThrowIfCancellationRequested();

                // N камера:
                // GET /cgi-bin/admin/param?action=list&group=General.UserID
                // response (OK): root.General.UserID.<user>=<password>
                // response (forbidden): 401 Unauthorized 
                if (camera == null)
                {
                    // Like BD, the N probe always uses HttpPort.
                    VideoSource.ConString nConString = (VideoSource.ConString)conString.Clone();
                    nConString.port = nConString.HttpPort;
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, conString.HttpHost, "N");//попытка идентификации устройства {0} как {1} серии
                        }

                        // The URL is built from Host rather than ip and sent through GetWebRequest
                        // with a Basic authorization header. clientRequest is a method-level local
                        // shared with the BS probe, so the finally block can abort it.
                        clientRequest = GetWebRequest(
                            string.Format("http://{0}/cgi-bin/admin/param?action=list&group=General.UserID", nConString.Host),
                            nConString);
                        CameraResponse response = new CameraResponse(clientRequest, null, 0, true);

                        if (response.ResponseCode == HttpStatusCode.OK)
                        {
                            foreach (string line in response.BodyLines.Keys)
                            {
                                // The line must start with the prefix, since IndexOf must return
                                // 0. Example: login "Admin" gives "root.general.userid.admin",
                                // which matches "root.general.userid.admin=..." but not
                                // "root.general.userid.operator=...". A null login throws in
                                // ToLower, so this probe fails and the next one runs.
                                if (!line.Contains("<p>") &&
                                  line.IndexOf(
                                    string.Format("root.general.userid.{0}", nConString.login.ToLower())) == 0)
                                {
                                    camera = CamManager.CamManager.CreateCam(VideoSource.CamType.NSeries, nConString);
                                    break;
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                                nConString.HttpHost, "N"), ex);//не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // NVR:
                // GET /cgi-bin/guest/System.cgi?action=get&property=MarketingName
                // response (OK): <marketing name>
                if (camera == null)
                {
                    // NVR keeps the caller's port when it is set and falls back to HttpPort only
                    // when the port is 0, unlike the BD, N, SV, TFR, SM and AT probes, which
                    // always overwrite it.
                    VideoSource.ConString nvrConString = (VideoSource.ConString)conString.Clone();
                    if (nvrConString.port == 0)
                    {
                        nvrConString.port = nvrConString.HttpPort;
                    }
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, conString.HttpHost, "NVR");//попытка идентификации устройства {0} как {1} серии
                        }

                        // Only a non-empty model string counts as a match, and that model is
                        // passed on to CreateCam.
                        deviceModel = NVR.NVRProvider.GetDeviceModel(nvrConString);
                        if (!string.IsNullOrEmpty(deviceModel))
                        {
                            camera = CamManager.CamManager.CreateCam(VideoSource.CamType.NVR, nvrConString, deviceModel);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                                nvrConString.HttpHost, "NVR"), ex);//не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // BS:
                // GET /cgi-bin/pwdgrp_cgi?action=get&user=<user>&pwd=<password>
                // response (OK): Username:password:level
                //                <user1>:<password1>:<level1>
                //                <user2>:<password2>:<level2>
                //                <user3>:<password3>:<level3>
                //                <user4>:<password4>:<level4>
                //                <user5>:<password5>:<level5>
                // response (forbidden): 401 Unauthorized
                if (camera == null)
                {
                    // BS uses the same port rule as NVR: the caller's port when set, otherwise
                    // HttpPort.
                    VideoSource.ConString bsConString = (VideoSource.ConString)conString.Clone();
                    if (bsConString.port == 0)
                    {
                        bsConString.port = bsConString.HttpPort;
                    }
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, conString.HttpHost, "BS");//попытка идентификации устройства {0} как {1} серии
                        }

                        // The credentials go both in the query string, escaped with
                        // EscapeDataString so that "a&b" becomes "a%26b", and in the Basic header.
                        // The URL uses ip. This request replaces the N probe's request in
                        // clientRequest.
                        clientRequest = GetWebRequest(
                            string.Format("http://{0}/cgi-bin/pwdgrp_cgi?action=get&user={1}&pwd={2}", bsConString.ip,
                            Uri.EscapeDataString(bsConString.login), Uri.EscapeDataString(bsConString.password)), bsConString);
                        CameraResponse response = new CameraResponse(clientRequest, null, 0, true);

                        if (response.ResponseCode == HttpStatusCode.OK)
                        {
                            int validLinesCount = 0;
                            foreach (string line in response.BodyLines.Keys)
                            {
                                // The header line is skipped whatever its case.
                                if (string.Equals(line, "Username:password:level", StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                string[] elems = line.Split(':');
                                byte level;

                                // Example: "admin:pass:0" splits into 3 parts with level 0, so it
                                // is valid. "guest:pass:7" has a level that is not below 5, and
                                // "u:p:q:1" has four parts; either one throws, which aborts the
                                // whole BS probe.
                                if (elems.Length == 3 && byte.TryParse(elems[2], out level) && level < 5)
                                {
                                    validLinesCount++;
                                }
                                else
                                {
                                    throw new Exception();
                                }
                            }

                            // Exactly five user lines are required. Four or six valid lines leave
                            // camera null, and the next probe runs.
                            if (validLinesCount == 5)
                            {
                                camera = CamManager.CamManager.CreateCam(VideoSource.CamType.BSSeries, bsConString);
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                                bsConString.HttpHost, "BS"), ex);//не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // SV:
                // GET /cgi-bin/viewer/viewer.cgi?action=get.Model
                // response (OK):
                // System.DeviceInformation.Vender = 'Peldatro'
                // System.DeviceInformation.MarketingName = 'BD0030FD3L'
                if (camera == null)
                {
                    VideoSource.ConString svConString = (VideoSource.ConString)conString.Clone();
                    // The SV probe always uses HttpPort.
                    svConString.port = svConString.HttpPort;
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, svConString.HttpHost, "SV");//попытка идентификации устройства {0} как {1} серии
                        }

                        CameraResponse response = HttpSource.GetCameraResponse(
                            "/cgi-bin/viewer/viewer.cgi?action=get.Model", svConString,
                            DEVICE_REQUEST_TIMEOUT);

                        // The whole body is lowercased first. The match needs the
                        // underscore-separated key, then " = ", then the value in single quotes,
                        // with that exact spacing.
                        if (response.ResponseCode == HttpStatusCode.OK &&
                            response.BodyLinesStr.ToLower().Contains("system_deviceinformation_vender = 'peldatro'"))
                        {
                            camera = CamManager.CamManager.CreateCam(VideoSource.CamType.Peldatro_SV_SERIES, svConString);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                        svConString.HttpHost, "SV"), ex);//не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // TFR:
                if (camera == null)
                {
                    VideoSource.ConString tfrConString = (VideoSource.ConString)conString.Clone();
                    tfrConString.port = tfrConString.HttpPort;
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, tfrConString.HttpHost, "TFR");//попытка идентификации устройства {0} как {1} серии
                        }

                        // A detected TFR device is created with the BSeries type, together with
                        // the model returned by TryGetDeviceType.
                        if (BSeries.TFR.TFRQualifier.TryGetDeviceType(tfrConString, out deviceModel))
                        {
                            camera = CamManager.CamManager.CreateCam(VideoSource.CamType.BSeries, tfrConString, deviceModel);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                                tfrConString.HttpHost, "TFR"), ex);//не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // B:
                if (camera == null)
                {
                    VideoSource.ConString bConString = (VideoSource.ConString)conString.Clone();
                    // Probe B sends no request of its own. If the port is 0 it becomes 5000,
                    // otherwise the caller's port is kept. Whether this counts as a match depends
                    // only on CreateCam returning a non-null camera without throwing.
                    if (bConString.port == 0)
                    {
                        bConString.port = 5000;
                    }
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, bConString.HttpHost, "B");//попытка идентификации устройства {0} как {1} серии
                        }

                        camera = CamManager.CamManager.CreateCam(VideoSource.CamType.BSeries, bConString);
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                        bConString.HttpHost, "B"), ex);//не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // SMSeries:
                if (camera == null)
                {
                    VideoSource.ConString smConString = (VideoSource.ConString)conString.Clone();
                    smConString.port = smConString.HttpPort;
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, smConString.HttpHost, "SM");//попытка идентификации устройства {0} как {1} серии
                        }

                        // Candidate types come, through reflection, from assemblies whose names
                        // contain "atseries" or "smseries", and they are matched by full type
                        // name. Activator needs a parameterless constructor. A null result from
                        // GetSysConfig means the device did not answer as this type.
                        List<Type> device_types = GetInterfaceImplementsTypes(typeof(IAMCamera).FullName);
                        foreach (Type device_type in device_types)
                        {
                            if (device_type.FullName == "Peldatro.SMSeries.DeviceSM")
                            {
                                camera = Activator.CreateInstance(device_type) as IAMCamera;
                                camera.conString = smConString;

                                if (camera.GetSysConfig() == null)
                                {
                                    camera = null;
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // camera is cleared so that an instance left half set up by the failed
                        // attempt is not returned.
                        camera = null;
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                                smConString.HttpHost, "SM "), ex);//не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // ATSeries:
                if (camera == null)
                {
                    VideoSource.ConString atConString = (VideoSource.ConString)conString.Clone();
                    atConString.port = atConString.HttpPort;
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Messages.Log_AttemptingIdentifyDeviceAsSeries, atConString.HttpHost, "AT");//попытка идентификации устройства {0} как {1} серии
                        }

                        // The type list is loaded again for the AT probe, with the same assembly
                        // filter and the same GetSysConfig test as the SM probe.
                        foreach (Type device_type in GetInterfaceImplementsTypes(typeof(IAMCamera).FullName))
                        {
                            if (device_type.FullName == "Peldatro.ATSeries.DeviceAT")
                            {
                                camera = Activator.CreateInstance(device_type) as IAMCamera;
                                camera.conString = atConString;

                                if (camera.GetSysConfig() == null)
                                {
                                    camera = null;
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        camera = null;
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(
                                string.Format(Messages.Log_AttemptingIdentifyDeviceAsSeriesFailed,
                                    atConString.HttpHost, "AT"), ex);
                                        //не удалось определить устройство {0} как {1} серию
                        }
                    }
                }
                disposeToken.ThrowIfCancellationRequested();

                // device have been found
                if (camera != null)
                {
                    // Runs only for an identified device. FillCamInfo runs first, then the web
                    // port is filled in if the device left it at 0.
                    camera.FillCamInfo();

                    // Example: the device reports WebPort 0 and the address was probed on HttpPort
                    // 80, so WebPort becomes 80. Only if HttpPort is also 0 is the network
                    // configuration requested from the device.
                    if (camera.NetworkSettings.WebPort == 0)
                    {
                        camera.NetworkSettings.WebPort = conString.HttpPort;
                        if (camera.NetworkSettings.WebPort == 0)
                        {
                            camera.GetNetworkConfig();
                        }
                    }

                    if (log.IsDebugEnabled)
                    {
                        // Example: marketing model "X100" with camera model "X100-2" logs "X100
                        // [X100-2]". When the two models are equal, only "X100" is logged.
                        string camScr = camera.MarketingModel == camera.CamModel ?
                            camera.MarketingModel : camera.MarketingModel + " [" + camera.CamModel + "]";

                        log.DebugFormat(Messages.Log_IdentifyDevice, conString.HttpHost, camScr);//устройство {0} идентифицировано как {1}
                    }
                }
                else
                {
                    if (log.IsInfoEnabled)
                    {
                        log.InfoFormat(Messages.Log_NotIdentifyDevice, conString.HttpHost);//не удалось определить устройство {0} как устройство Peldatro
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches anything outside the per-probe handlers, such as a cancellation or
                // a FillCamInfo failure. It disposes the partial camera and returns null; only
                // ThreadAbortException is rethrown.
                if (camera != null)
                {
                    try
                    {
                        camera.Dispose();
                    }
                    catch { }

                    camera = null;
                }

                if (log.IsInfoEnabled)
                {
                    log.Info(string.Format(Messages.Log_NotIdentifyDevice, conString.HttpHost), ex);//не удалось определить устройство {0} как устройство Peldatro
                }

                if (ex is ThreadAbortException)
                {
                    throw ex;
                }
            }
            finally
            {
                // Aborts the request held in clientRequest when the method exits. If both the N
                // and BS probes ran, this is the BS request.
                if (clientRequest != null)
                {
                    clientRequest.Abort();
                }
            }

            return camera;
        }

        /// <summary>
        /// создает запрос на получение ответа от устройства
        /// </summary>
        /// <param name="url">url запроса</param>
        /// <param name="conString">параметры подключения с логином и паролем</param>
        /// <returns> созданный запрос</returns>
        private static HttpWebRequest GetWebRequest(string url, VideoSource.ConString conString)
        {
            // Builds an HTTP/1.1 GET with an empty WebProxy, so system proxy settings are not
            // used. Both the connect timeout and the read/write timeout are 10000 ms.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ProtocolVersion = HttpVersion.Version11;
            request.Method = "GET";
            request.Proxy = new WebProxy();
            request.Timeout = request.ReadWriteTimeout = DEVICE_REQUEST_TIMEOUT;
            // The Basic credentials are encoded with Encoding.Default, so non-ASCII logins depend
            // on the system code page. A null login or password is concatenated as an empty
            // string.
            request.Headers.Add("Authorization: Basic " +
                Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(conString.login + ":" + conString.password)));

            return request;
        }

        /// <summary>
        /// This can be called from either search thread; which one calls it depends on the
        /// pingsCount and connectsCount rules above.
        /// </summary>
        protected override void CompletedDeviceSearch()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(string.Format(Messages.Log_EndSearch, "IPRangeSearcher"));//{0} - поиск завершен
            }
            base.CompletedDeviceSearch();
        }

        private void OnAnotherIPAddressProcessed(IPAddress address)
        {
            // The delegate is copied to a local, so an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException. Handler exceptions are swallowed so that
            // a subscriber cannot stop a search thread. Handlers run on the ping thread for
            // unreachable addresses and on the connect thread for probed ones.
            AnotherIPAddressProcessedDelegate tmp = AnotherIPAddressProcessed;
            if (tmp != null)
            {
                try
                {
                    tmp(this, address);
                }
                catch { }
            }
        }
        /// <summary>
        /// CamFound is raised on the connect thread. The camera is disposed right after this
        /// returns, and handler exceptions are ignored.
        /// </summary>
        private void OnDeviceFound(IAMCamera device)
        {
            CamFoundDelegate tmp = CamFound;
            if (tmp != null)
            {
                try
                {
                    tmp(device);
                }
                catch { }
            }
        }

        public override void Dispose()
        {
            // After base.Dispose, the semaphore is disposed and nulled under syncObject, the same
            // lock both threads use when reading the field. A later Wait on the disposed instance
            // throws ObjectDisposedException, which ProcessConnect treats as a stop.
            base.Dispose();

            lock (syncObject)
            {
                if (addressQueueSemaphore != null)
                {
                    addressQueueSemaphore.Dispose();
                    addressQueueSemaphore = null;
                }
            }

            // Clearing the queue drops addresses that answered the ping but were never probed, so
            // they are not reported as processed.
            addressQueue.Clear();
        }

        /// <summary>
        /// Проверка файла на валидность и ищет все подклассы данного типа
        /// </summary>
        /// <param name="interfaceName">полное имя типа интерфейса</param>
        /// <param name="culture">информация о региональных параметрах</param>
        /// <returns>список типов реализющих данный интерфейс</returns>
        private static List<Type> GetInterfaceImplementsTypes(string interfaceName, CultureInfo culture = null)
        {
            // When no culture is given, the application culture is used. Assemblies are filtered
            // by AssemblySelector, and this class's log is passed along.
            return TypeLoader.GetInterfaceImplementsTypes(interfaceName, culture ?? ApplicationEnviroment.ApplicationEnviroment.AppCulture, new AssemblySelector(), log);
        }

        /// <summary>
        /// отбор сборок, в которых ищутся типы устройств
        /// </summary>
        private class AssemblySelector : TypeLoader.IAssemblySelector
        {
            /// <summary>
            /// The name is lowercased before ContainsAny checks it against both strings. Example:
            /// "Peldatro.SMSeries" becomes "peldatro.smseries", which contains "smseries", so it
            /// returns true.
            /// </summary>
            public bool IsAssemblySuitable(string assemblyName)
            {
                if (GeneralExtensions.ContainsAny(assemblyName.ToLowerInvariant(), new string[] { "atseries", "smseries" }))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
