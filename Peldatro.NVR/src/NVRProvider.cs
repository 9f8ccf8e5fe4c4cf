/*
 * Keeps the static registry and factory for NVR devices. It finds the types that implement IAMNVR
 * and IDeviceFinder by reflection, maps model names onto one of three device families and
 * instantiates the matching type. It also keeps one shared context per connection key, so several
 * channels of the same recorder reuse one context between RegisterChannel and UnregisterChannel.
 * AsyncFind queues SyncFind on the thread pool, which runs every finder in parallel, forwards each
 * found device to DeviceFound and raises SearchCompleted at the end.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.ApplicationEnviroment;
using Peldatro.RecordFileStreamBase;
using Peldatro.NVR;
using VideoSource;

namespace Peldatro.NVR
{
    /// <summary>
    /// Поставщик сущностей NVR
    /// </summary>
    public static class NVRProvider
    {
        /// <summary>
        /// Журнал отладочных сообщений
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Регистрация контекстов общего доступа 
        /// </summary>
        private static Dictionary<CommonDeviceContextKey, ICommonDeviceContext> commonDevicesContexts = new Dictionary<CommonDeviceContextKey, ICommonDeviceContext>();        

        /// <summary>
        /// Регистратор типов, которые могут выполнять поиск железа NVR (IDeviceFinder)
        /// </summary>
        private static List<Type> _deviceFinderTypes = null;
        /// <summary>
        /// Built on first read and cached for the process lifetime. NVRBaseFinder is excluded by
        /// full name, so only concrete finders are instantiated during a search.
        /// </summary>
        private static List<Type> deviceFinderTypes
        {
            get
            {
                if (_deviceFinderTypes == null)
                {
                    _deviceFinderTypes = new List<Type>();

                    var impls = NVRTypeLoader.GetInterfaceImplementsTypes("Peldatro.NVR.IDeviceFinder");
                    foreach (var impl in impls)
                    {
                        if (impl.FullName != "Peldatro.NVR.NVRBaseFinder")
                            _deviceFinderTypes.Add(impl);
                    }
                }

                return _deviceFinderTypes;
            }
        }

        /// <summary>
        /// Регистратор типов, реализующих отдельные устройства NVR (IAMNVR)
        /// </summary>
        private static Dictionary<string, Type> _deviceTypes = null;
        private static object _deviceTypesLock = new object();
        /// <summary>
        /// Maps the full names of the known implementations to the family keys BDR, BSVK and BK,
        /// which GetDeviceType looks up. IAMNVR implementations with any other full name are
        /// ignored. Building runs once under the lock, so concurrent first readers see one complete
        /// dictionary. If two loaded types share one of these full names, the second Add throws
        /// ArgumentException.
        /// </summary>
        private static Dictionary<string, Type> deviceTypes
        {
            get
            {
                lock (_deviceTypesLock)
                {
                    if (_deviceTypes == null)
                    {
                        _deviceTypes = new Dictionary<string, Type>();

                        var impls = NVRTypeLoader.GetInterfaceImplementsTypes("Peldatro.NVR.IAMNVR");
                        foreach (var impl in impls)
                        {
                            switch (impl.FullName)
                            {
                                case "Peldatro.BDRSeries.Device":
                                    _deviceTypes.Add("BDR", impl);
                                    break;

                                case "Peldatro.BSVKSeries.Device":
                                    _deviceTypes.Add("BSVK", impl);
                                    break;

                                case "Peldatro.BKSeries.NVRChannel":
                                    _deviceTypes.Add("BK", impl);
                                    break;
                            }
                        }
                    }

                    return _deviceTypes;
                }
            }
        }

        /// <summary>
        /// Создание экземпляра устройства NVR
        /// </summary>
        /// <param name="model">Модель устройства</param>
        /// <returns>Экземпляр устройства</returns>
        public static IAMNVR CreateNvr(string model)
        {
            // Unknown models and families whose assembly was not loaded both yield null here.
            var type = GetDeviceType(model);
            if (type == null)
                throw new ModelAssemblyNotFoundException(model);

            // Uses the parameterless constructor. CamModel receives the model string exactly as
            // passed, not the lower-cased form used for the lookup.
            var result = Activator.CreateInstance(type) as IAMNVR;
            if (result != null)
                result.CamModel = model;
            return result;
        }

        /// <summary>
        /// Создание экземпляра устройства NVR
        /// </summary>
        /// <param name="searchInfo">Параметры найденного устройства</param>
        /// <returns>Экземпляр устройства</returns>
        public static IAMNVR CreateNvr(Peldatro.NetworkDeviceInfo.DeviceInfo searchInfo)
        {
            var type = GetDeviceType(searchInfo.Model);
            if (type == null)
                throw new ModelAssemblyNotFoundException(searchInfo.Model);

            // The device type must have a public constructor taking a DeviceInfo, otherwise
            // Activator throws MissingMethodException.
            return Activator.CreateInstance(type, new object[] { searchInfo }) as IAMNVR;
        }

        /// <summary>
        /// Создание экземпляра канала устройства NVR
        /// </summary>
        /// <param name="conString">Подключение канала</param>
        /// <param name="channelNum">Номер канала</param>
        /// <param name="networkSettings">Параметры сетевого подключения</param>
        /// <returns>Экземпляр канала устройства</returns>
        public static IAMNVR CreateNvr(ConString conString, uint channelNum, Peldatro.Camera.CameraNetworkSettings networkSettings)
        {
            // The model comes from the network settings, not from the connection, and the type
            // needs a constructor taking (ConString, uint, CameraNetworkSettings).
            var type = GetDeviceType(networkSettings.CameraModel);
            if (type == null)
                throw new ModelAssemblyNotFoundException(networkSettings.CameraModel);

            return Activator.CreateInstance(type, new object[] { conString, channelNum, networkSettings }) as IAMNVR;
        }

        /// <summary>
        /// Регистрация событии обнаружения устройства при выполнении поиска
        /// </summary>
        public static event DeviceFoundDelegate DeviceFound;

        /// <summary>
        /// Регистрация события окончания поиска устройства
        /// </summary>
        public static event Action SearchCompleted;

        /// <summary>
        /// Определение поддержки модели как устройства NVR
        /// </summary>
        /// <param name="model">Модель для проверки</param>
        /// <returns>Признак того, что модель может эксплуатироваться NVR</returns>
        public static bool IsNVRModel(string model)
        {
            // Returns true only when the model is listed in GetDeviceType and its family type was
            // loaded.
            return (GetDeviceType(model)) != null;
        }

        /// <summary>
        /// Определение модели устройства NVR по подключению
        /// </summary>
        /// <param name="conString">Подключение к устройству</param>
        /// <returns>Модель устройства NVR</returns>
        public static string GetDeviceModel(ConString conString)
        {
            string model = "";

            // Creates a throwaway instance of each family type and asks it to identify the device.
            // The first non-empty answer wins. Dictionary order is not defined, so the order of
            // probing is not fixed.
            foreach (var deviceType in deviceTypes.Values)
            {
                try
                {

                    using (var device = Activator.CreateInstance(deviceType) as IAMNVR)
                    {
                        // An exception from construction or probing is swallowed, and the next
                        // type is tried. If every type fails or answers empty, the method returns
                        // an empty string.
                        model = device.GetDeviceModel(conString);

                        if (!String.IsNullOrEmpty(model))
                            break;
                    }

                }
                catch (Exception) { }
            }

            return model;
        }

        /// <summary>
        /// Определение типа устройства NVR по модели, который обеспечить обслуживание оборудования модели
        /// </summary>
        /// <param name="model">Модель оборудования для определения типа устройства</param>
        private static Type GetDeviceType(string model)
        {
            if (string.IsNullOrEmpty(model))
                return null;

            // Matching is case-insensitive. For example, "BDR24VP8" lowers to "bdr24vp8", which
            // selects deviceTypes["BDR"] if that family is loaded. A listed model whose family is
            // absent falls through to the final null.
            switch (model.ToLower())
            {
                case "bdr16v":
                case "bdr24v":
                case "bdr16vp":
                case "bdr24vp8":
                case "bdr24vp16":
                    {
                        if (deviceTypes.ContainsKey("BDR"))
                            return deviceTypes["BDR"];
                        break;
                    }

                case "bs1112":
                case "bs1232":
                    {
                        if (deviceTypes.ContainsKey("BSVK"))
                            return deviceTypes["BSVK"];
                        break;
                    }

                case "bk1216":
                case "bk0104s":
                case "bk0108s":
                case "bk0104-p4":
                case "bk0108-p8":
                case "bk1216-p8":
                case "bk0104s-p4":
                    {
                        if (deviceTypes.ContainsKey("BK"))
                            return deviceTypes["BK"];
                        break;
                    }
            }

            return null;
        }

        /// <summary>
        /// Регистрация каналов устройства NVR в для совместного использования в многоканальных устройствах
        /// </summary>
        /// <param name="channel">Добавляемый канал</param>
        /// <param name="commonDeviceComponentType">Тип реализующий функционал работы с устройством для 
        /// добавляемого канала. Если не указан будет создан экземпляр типа CommonDeviceContext</param>
        /// <returns>Объект общего доступа, если на устройтсве нет активных каналов то возвращается null</returns>
        public static ICommonDeviceContext RegisterChannel(IAMNVR channel, Type commonDeviceComponentType = null)
        {
            ICommonDeviceContext result = null;
            // A channel without connection parameters is not registered, and the method returns
            // null.
            if (channel.conString != null)
            {
                var key = new CommonDeviceContextKey(channel.conString);

                bool isNewContext = false;
                bool activeChannel = false;
                // The lookup, creation and AddChannel run under one lock, so two channels of the
                // same device registering at once cannot create two contexts for one key.
                lock (commonDevicesContexts)
                {
                    isNewContext = !commonDevicesContexts.ContainsKey(key);
                    if (isNewContext)
                    {
                        if (commonDeviceComponentType == null)
                            commonDeviceComponentType = typeof(CommonDeviceContext);
                        // The context type must have a constructor taking a ConString. It is built
                        // from the connection of the first channel registered for the key.
                        result = Activator.CreateInstance(commonDeviceComponentType, new object[] { channel.conString }) as ICommonDeviceContext;
                        commonDevicesContexts.Add(key, result);
                    }
                    else
                        result = commonDevicesContexts[key];
                    // AddChannel returns false for a channel that is already registered. The
                    // existing context is still returned in that case, but nothing is logged.
                    activeChannel = result.AddChannel(channel);
                }

                // Logging happens after the lock is released, so it does not hold other
                // registrations back.
                if (activeChannel && log.IsDebugEnabled)
                {
                    if (isNewContext)
                        log.DebugFormat(LogMessages.Log_ChannelRegisterInNewContext, channel.conString.channel, key.IP, key.Port);
                    else
                        log.DebugFormat(LogMessages.Log_ChannelRegisterInExistingContext, channel.conString.channel, key.IP, key.Port);
                }
            }

            return result;
        }

        /// <summary>
        /// Отмена регистрации канала
        /// </summary>
        /// <param name="channel">Канал для отмены регистрации</param>
        /// <returns>Количество активных каналов устройства после снятия регистрации канала</returns>
        public static int UnregisterChannel(IAMNVR channel)
        {
            // The method returns -1 when no context exists for the channel's key.
            int channelsRemain = -1;
            var key = new CommonDeviceContextKey(channel.conString);

            lock (commonDevicesContexts)
            {
                if (commonDevicesContexts.ContainsKey(key))
                {
                    channelsRemain = commonDevicesContexts[key].RemoveChannel(channel);
                    if (log.IsDebugEnabled) log.Debug($"Регистрация канала {channel.conString.channel} исключена из общего контекста устройства {key.IP}({key.Port}).");

                    // When the last channel leaves, the context is dropped from the registry, so
                    // the next RegisterChannel for that key builds a new one.
                    if (channelsRemain == 0)
                    {
                        commonDevicesContexts.Remove(key);
                        if (log.IsDebugEnabled) log.Debug($"Неиспользуемый общий контекст устройства {key.IP}({key.Port}) ликвидирован.");
                    }
                }

            }

            return channelsRemain;
        }

        /// <summary>
        /// Изменение регистрационного контекста каналов устройства при изменении параметров подключения каналов
        /// </summary>
        /// <param name="oldConString">Прежние параметры подключения</param>
        /// <param name="newConString">Новые параметры подключения</param>
        /// <returns>Возвращает истину, если общий контекст обслуживает только устройство под старыми параметрами подключения  
        /// и каналы подключения должны быть отработаны</returns>
        public static bool ResetChannelConnectParams(ConString oldConString, ConString newConString)
        {
            // Identical connection parameters need no re-keying.
            if (oldConString != newConString)
            {
                lock (commonDevicesContexts)
                {
                    // Finds the stored key that compares equal to a key built from the old
                    // parameters. A miss is logged as a warning, and the registry stays unchanged.
                    var key = commonDevicesContexts.Keys.FirstOrDefault(k => k == new CommonDeviceContextKey(oldConString));
                    if (key == null)
                    {
                        log.Warn($"Общий контекст устройства {oldConString.ip}({oldConString.port}) не зарегистрирован, замена на {newConString.ip}({newConString.port}) не может быть выполнена.");
                        return false;
                    }

                    var newKey = new CommonDeviceContextKey(newConString);
                    // When the new parameters produce an equal key, the context is already filed
                    // correctly and is left alone.
                    if (newKey != key)
                    {
                        // The same context object moves to the new key. Add runs before Remove, so
                        // if the new key is already taken, Add throws and the old entry stays in
                        // place.
                        commonDevicesContexts.Add(newKey, commonDevicesContexts[key]);
                        commonDevicesContexts.Remove(key);
                        if (log.IsInfoEnabled) log.Info($"Регистрация общего контекста устройства {key} изменена на {newKey}.");
                    }
                }
            }

            return false;
        }

        private static object isSearchInProgress = false;
        private static readonly object searchLock = new object();
        /// <summary>
        /// Выполнение асинхронного поиска устройств Peldatro
        /// </summary>
        /// <param name="searchTimeOut">Таймаут поиска в мс</param>
        public static void AsyncFind(uint searchTimeOut)
        {
            // The test and set happen under one lock, so only one search runs at a time. A second
            // call made while a search is running returns silently without raising any event.
            lock (searchLock)
            {
                if ((bool)isSearchInProgress)
                    return;

                isSearchInProgress = true;
            }

            // Without a DeviceFound subscriber a search would be pointless. The flag is cleared
            // before throwing so that a later call can still start.
            if (DeviceFound == null)
            {
                isSearchInProgress = false;
                throw new MissingSearchEventSubcriberException("DeviceFound");
            }

            ThreadPool.QueueUserWorkItem((x) =>
            {
                try
                {
                    // The pool thread takes the application culture, so messages formatted during
                    // the search follow the application's language.
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                    SyncFind(searchTimeOut);
                }
                catch (Exception ex)
                {
                    // Exceptions are published here instead of escaping the pool thread, because
                    // an unhandled exception on a pool thread ends the process.
                    ExceptionManager.Publish(ex);
                }
            });
        }

        /// <summary>
        /// Выполнение синхронного поиска устройств Peldatro
        /// </summary>
        /// <param name="searchTimeOut">Таймаут поиска в мс</param>
        private static void SyncFind(uint searchTimeOut)
        {
            // One reset event and one found-device counter per finder type. Both are keyed by type
            // and filled before the parallel loop starts.
            Dictionary<Type, ManualResetEvent> completeSearchEvents;
            Dictionary<Type, int> foundDevicesCount;
            try
            {
                if (deviceFinderTypes != null)
                {
                    completeSearchEvents = new Dictionary<Type, ManualResetEvent>(deviceFinderTypes.Count);
                    foundDevicesCount = new Dictionary<Type, int>(deviceFinderTypes.Count);

                    foreach (var finderType in deviceFinderTypes)
                    {
                        completeSearchEvents[finderType] = new ManualResetEvent(false);
                        foundDevicesCount[finderType] = 0;
                    }

                    // Each finder gets its own parallel body. The body starts that finder's search
                    // and blocks until the finder raises SearchCompleted. The search timeout is
                    // handed to every finder, and this method sets no overall limit of its own.
                    Parallel.ForEach(deviceFinderTypes, (type) =>
                        {
                            //Создаём очередной класс поиска устройств
                            var finder = Activator.CreateInstance(type) as IDeviceFinder;
                            // A subscriber exception is swallowed, so a failing handler cannot
                            // stop the finder that reported the device.
                            finder.DeviceFound += (deviceInfo) =>
                            {
                                foundDevicesCount[type]++;
                                if (DeviceFound != null)
                                {
                                    try { DeviceFound(deviceInfo); }
                                    catch { }
                                }
                            };

                            finder.SearchCompleted += () =>
                            {
                                completeSearchEvents[type].Set();
                                if (log.IsDebugEnabled) log.DebugFormat(LogMessages.Log_FinishDevicesSearch, type, foundDevicesCount[type]);
                            };

                            if (log.IsDebugEnabled) log.DebugFormat(LogMessages.Log_StartDevicesSearch, type);
                            finder.AsyncFind(searchTimeOut);
                            // The body returns only after this finder's completion event is set.
                            completeSearchEvents[type].WaitOne();
                        }
                     );

                    // Parallel.ForEach returns only after every body has finished. By then every
                    // event has been set, so WaitAll passes at once, and the handles can be
                    // disposed.
                    if (completeSearchEvents.Count > 0)
                    {
                        var doneEvents = completeSearchEvents.Values.ToArray();
                        WaitHandle.WaitAll(doneEvents);
                        foreach (var type in completeSearchEvents.Keys)
                            completeSearchEvents[type].Dispose();
                    }

                }
            }
            catch (ThreadAbortException)
            {
                // The finally block still runs on abort, so SearchCompleted is raised and the flag
                // is cleared.
                return;
            }
            catch (Exception ex)
            {
                // The wrapped exception leaves the thread-pool work item, and AsyncFind's catch
                // publishes it.
                throw new NVRSyncFindException(ex);
            }
            finally
            {
                // SearchCompleted is raised on success, failure and abort alike. Its exceptions
                // are swallowed so that the flag below is always cleared.
                var handler = SearchCompleted;
                if (handler != null)
                {
                    try { handler(); }
                    catch { }
                }

                // The flag is cleared only after the handler has run. An AsyncFind call made from
                // inside a SearchCompleted handler therefore still sees a search in progress and
                // returns without searching.
                isSearchInProgress = false;
            }
        }
    }
}
