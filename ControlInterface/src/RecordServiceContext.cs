/*
 * Finds the record service, configures .NET Remoting from the executable's config file, and hands
 * out an IControlInterface proxy. When the service is stopped or a call fails, it substitutes a
 * ControlInterfaceDummy. The work runs lazily from the ServiceConfig and IsContextEnabled getters
 * through RefreshServiceConfig. Service search is throttled to once per 60 seconds and status
 * checks to once per second. The steps share serviceController, withoutServiceManager,
 * serviceConfigInit and serviceConfig, with errors recorded in LastException.
 */
using System;
using System.Configuration;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.ServiceProcess;
using OEMResources;

namespace ControlInterface{
    public class RecordServiceContext : Peldatro.Singleton<RecordServiceContext>, IDisposable{
        DateTime lastAccessTime;
        /// <summary>
        /// Starts at DateTime.MinValue, so the constructor's first search always runs.
        /// </summary>
        DateTime lastServiceSearchTime;
        /// <summary>
        /// Becomes true only once a proxy exists and its probe call has not thrown; any failure or
        /// a non-running service resets it.
        /// </summary>
        bool serviceConfigInit;
        /// <summary>
        /// Once set, this flag is never cleared. The context then skips the service controller and
        /// relies on the config file's remoting URL.
        /// </summary>
        bool withoutServiceManager;
        ServiceController serviceController;
        IControlInterface serviceConfig;

        /// <summary>
        /// Each read may refresh state and can return a ControlInterfaceDummy rather than a live
        /// proxy.
        /// </summary>
        public IControlInterface ServiceConfig{
            get{
                RefreshServiceConfig();
                return serviceConfig;
            }
        }

        public bool IsContextEnabled{
            get{
                RefreshServiceConfig();
                return serviceConfigInit;
            }
        }

        /// <summary>
        /// Holds the latest error swallowed by searching or refreshing. Callers read it here
        /// because the getters never throw.
        /// </summary>
        public Exception LastException{
            get;
            private set;
        }

        public DateTime LastExceptionTime{
            get;
            private set;
        }

        public static System.Configuration.Configuration GetConfiguration(){
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        /// <summary>
        /// A type of 0 selects TCP and 1 selects IPC. A byte cannot be negative, so only values
        /// above 1 are rejected. An app setting with the matching name overrides the built-in
        /// default URL.
        /// </summary>
        public static string GetRemotingConStringByStartupConfig(byte type = 0)
        {
            if (type > 1)
            {
                throw new ArgumentOutOfRangeException("type");
            }
            string defaultUrl = (type == 0) ? Items.TCPConnectString : Items.IPCConnectString;
            System.Collections.Specialized.NameValueCollection appSettings = ConfigurationManager.AppSettings;
            string settingName = (type == 0) ? "BRServiceTCPRemotingChannelUrl" : "BRServiceIPCRemotingChannelUrl";
            return appSettings[settingName] ?? defaultUrl;
        }

        public static string GetRemotingChannelNameByStartupConfig(){
            string defaultName = Items.ConnectName;
            System.Collections.Specialized.NameValueCollection appSettings = ConfigurationManager.AppSettings;
            return appSettings["BRServiceRemotingChannelName"] ?? defaultName;
        }

        /// <summary>
        /// Any failure while reading the registered channels yields an empty array instead of an
        /// exception.
        /// </summary>
        public static IChannel[] GetRegisteredChannels()
        {
            try{
                return ChannelServices.RegisteredChannels;
            }
            catch { }
            return new IChannel[0];
        }

        /// <summary>
        /// A null array is ignored. Each unregister failure is swallowed so the remaining channels
        /// are still released.
        /// </summary>
        public static void ReleaseRegisteredChannels(IChannel[] channels)
        {
            if (channels == null)
            {
                return;
            }
            foreach (IChannel channel in channels)
            {
                try
                {
                    ChannelServices.UnregisterChannel(channel);
                }
                catch { }
            }
        }

        public static  void ReleaseRegisteredChannels(){
            IChannel[] channels = GetRegisteredChannels();
            ReleaseRegisteredChannels(channels);
        }

        public static void FillRemotingConfigurationByStartupConfig()
        {
            FillRemotingConfigurationByStartupConfig(GetConfiguration().FilePath);
        }

        /// <summary>
        /// Existing channels are released first so that applying the config again does not collide
        /// with channels registered by an earlier call. Passing false to Configure turns off the
        /// ensureSecurity option.
        /// </summary>
        public static void FillRemotingConfigurationByStartupConfig(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            try
            {
                ReleaseRegisteredChannels();
                RemotingConfiguration.Configure(fileName,false);
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        public static ServiceController FindRecordService(){
            ServiceController result = null;
            try{
                foreach (ServiceController service in ServiceController.GetServices())
                {
                    // Only the installed service's name is lowercased, so Items.RecordServiceName
                    // matches only if it is itself lower case. The method returns null when no
                    // service matches.
                    if (service.ServiceName.ToLower() == Items.RecordServiceName)
                    {
                        result = service;
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return result;
        }

        private void FindAndInitRecordService(){
            // Example: a search at 10:00:00 blocks further searches until 10:01:00; a call at
            // 10:00:30 does nothing.
            if ((DateTime.Now - lastServiceSearchTime).TotalSeconds >= 60){
                lastServiceSearchTime = DateTime.Now;
                try
                {
                    try
                    {
                        serviceController = FindRecordService();
                    }
                    // A host without a service manager (Mono) reaches the service the exe config names.
                    catch (NotImplementedException) when (ConfigurationManager.AppSettings["BRServiceTCPRemotingChannelUrl"] != null)
                    {
                        withoutServiceManager = true;
                    }
                    // With no service found and no config fallback, remoting stays unconfigured
                    // and the context keeps its dummy.
                    if (serviceController == null && !withoutServiceManager)
                    {
                        return;
                    }
                    FillRemotingConfigurationByStartupConfig();
                }
                catch(Exception err)
                {
                    // Clearing the controller makes RefreshServiceConfig try the search again in
                    // the next 60-second window.
                    serviceController = null;
                    LastException = err;
                    LastExceptionTime = DateTime.Now;
                }
            }
        }

        private void RefreshServiceConfig(){
            // The method returns early, leaving serviceConfig untouched, when the throttled search
            // still finds no service.
            if (serviceController == null && !withoutServiceManager)
            {
                FindAndInitRecordService();
                if (serviceController == null && !withoutServiceManager)
                {
                    return;
                }
            }
            // The check is strict, so calls up to one second apart reuse the last result. For
            // example, after a check at t=0, a call at t=0.8 returns at once and one at t=1.2
            // checks again.
            if ((DateTime.Now - lastAccessTime).TotalSeconds > 1)
            {
                lastAccessTime = DateTime.Now;
                try
                {
                    serviceController?.Refresh();
                    // A null controller only occurs in the withoutServiceManager mode, where the
                    // service is assumed to be running.
                    if (serviceController == null || serviceController.Status == ServiceControllerStatus.Running)
                    {
                        // The proxy is created once and reused until a failure or a stopped
                        // service resets serviceConfigInit.
                        if (serviceConfigInit == false)
                        {
                            serviceConfig = GetServiceConfig();
                            serviceConfigInit = true;
                        }
                        // This is a probe call and its result is discarded. If the remote end is
                        // unreachable it throws, and the catch below falls back to the dummy.
                        serviceConfig.GetStatusRecording();
                    }
                    else
                    {
                        serviceConfigInit = false;
                        // An existing dummy is kept rather than replaced on every check.
                        if (serviceConfig == null || !(serviceConfig is ControlInterfaceDummy))
                        {
                            serviceConfig = new ControlInterfaceDummy();
                        }
                    }
                }
                catch (System.Threading.ThreadAbortException) { }
                catch (Exception err)
                {
                    serviceConfigInit = false;
                    if (serviceConfig == null || !(serviceConfig is ControlInterfaceDummy))
                    {
                        serviceConfig = new ControlInterfaceDummy();
                    }
                    LastException = err;
                    LastExceptionTime = DateTime.Now;
                }
            }
        }

        public IControlInterface GetServiceConfig(){
            string remotingChannel = GetRemotingConStringByStartupConfig();
            // Activator.GetObject only builds a proxy for the URL and does not contact the server,
            // so reachability is first tested by the probe in RefreshServiceConfig.
            return (IControlInterface)Activator.GetObject(typeof(IControlInterface), remotingChannel);
        }

        public RecordServiceContext(){
            FindAndInitRecordService();
            // The context starts with a dummy even when a service was found. Because
            // lastAccessTime is MinValue, the first getter call checks the service at once.
            serviceConfig = new ControlInterfaceDummy();
            lastAccessTime = DateTime.MinValue;
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            // Managed state is released only on explicit disposal, but remoting channels are
            // released on both the dispose and finalizer paths.
            if (disposing)
            {
                try
                {
                    if (serviceController != null)
                    {
                        serviceController.Dispose();
                        serviceController = null;
                    }
                }
                catch { }
                serviceConfig = null;
                LastException = null;
            }
            try
            {
                ReleaseRegisteredChannels();
            }
            catch { }
        }

        ~RecordServiceContext(){
            Dispose(false);
        }
    }
}
