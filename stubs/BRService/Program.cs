// Stands in for the record service (BRService, a Windows service outside this repository): serves 047's
// IControlInterface over .NET Remoting at the URL of appSettings BRServiceTCPRemotingChannelUrl and writes each
// call it is sent to standard output. Ends on "quit" or Ctrl+C; with standard input closed it runs on.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using ControlInterface;
using Peldatro.AudioFilter;
using Peldatro.Camera;
using Peldatro.ErrorHandling;
using VideoSource;

namespace BRService
{
    public class RecordService : MarshalByRefObject, IControlInterface
    {
        private bool recording = true;
        private int audioFrames;

        public override object InitializeLifetimeService() => null;

        private static T Log<T>(T result, string call, params object[] args)
        {
            Console.WriteLine("{0:HH:mm:ss.fff} {1}({2})", DateTime.Now, call, string.Join(", ", args.Select(a => a is Array x ? string.Join(" ", x.Cast<object>()) : Convert.ToString(a))));
            return result;
        }

        public void OnExternalEventRaise(ExternalEventArgs args) =>
            Log(0, "OnExternalEventRaise", args.camMacAddressString, args.eventType, args.param, args.conString?.ip);
        public void OnExternalEventRaise(string camMacAddressString, ExternalEventType eventType, object[] param) =>
            Log(0, "OnExternalEventRaise", camMacAddressString, eventType, param);
        public void SendAudioFrame(string camMacAddressString, object audioFrame)
        {
            if (audioFrames++ % 100 == 0)
                Log(0, "SendAudioFrame", camMacAddressString, audioFrames);
        }
        public bool GetStatusRecording() => recording;
        public void StartAllRecord() => recording = Log(true, "StartAllRecord");
        public void StopAllRecord() => recording = Log(false, "StopAllRecord");

        public void SubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel) => Log(0, "SubscribeAudioPacketReceiveClient");
        public void UnsubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel) => Log(0, "UnsubscribeAudioPacketReceiveClient");
        public void AudioDetectorPacketSend(ConString deviceConString, double signal) => Log(0, "AudioDetectorPacketSend", deviceConString?.ip, signal);
        public void SetSearchEnabled(bool enabled) => Log(0, "SetSearchEnabled", enabled);
        public bool GetSearchEnabled() => Log(false, "GetSearchEnabled");
        public List<Peldatro.NetworkDeviceInfo.DeviceInfo> ReceiveNewPortionDevices() => Log(new List<Peldatro.NetworkDeviceInfo.DeviceInfo>(), "ReceiveNewPortionDevices");
        public List<Configuration> GetConfigurations() => Log(new List<Configuration>(), "GetConfigurations");
        public FailedObjects SetConfigurations(ICollection<Configuration> configurations) => Log<FailedObjects>(null, "SetConfigurations", configurations?.Count);
        public DeviceProfiles UpdateCamProfiles(string ip, ushort port) => Log<DeviceProfiles>(null, "UpdateCamProfiles", ip, port);
        public DeviceProfiles GetCamProfiles(IAMCamera cam) => Log<DeviceProfiles>(null, "GetCamProfiles");
        public IAMCamera CamQuery(IAMCamera target) => Log<IAMCamera>(null, "CamQuery");
        public UserMessage CheckConnectionString(ConString value) => Log<UserMessage>(null, "CheckConnectionString", value?.ip);
        public IAMCamera CreateDevice(ConString conString) => Log<IAMCamera>(null, "CreateDevice", conString?.ip);
        public void SetAppSettings(AppSettings appSettings) => Log(0, "SetAppSettings");
        public AppSettings GetAppSettings() => Log<AppSettings>(null, "GetAppSettings");
        public void SetLogKillInterval(int newInterval) => Log(0, "SetLogKillInterval", newInterval);
        public ContainerFormat GetContainerFormatDefault() => Log(default(ContainerFormat), "GetContainerFormatDefault");
        public List<ContainerFormat> GetContainerFormatAvailable() => Log(new List<ContainerFormat>(), "GetContainerFormatAvailable");
        public DataTable GetVideoArchive() => Log<DataTable>(null, "GetVideoArchive");
        public DataTable GetVideoArchive(IAMCamera camera) => Log<DataTable>(null, "GetVideoArchive");
        public DataTable GetVideoArchive(IAMCamera camera, string dir) => Log<DataTable>(null, "GetVideoArchive", dir);
        public DataTable GetDateListForCameraFromVideoArchive(IAMCamera camera) => Log<DataTable>(null, "GetDateListForCameraFromVideoArchive");
        public DataTable GetDestinationListForDateCameraFromVideoArchive(IAMCamera camera, DateTime date) => Log<DataTable>(null, "GetDestinationListForDateCameraFromVideoArchive", date);
        public DataTable GetVideoArchive(IAMCamera camera, string dir, DateTime date) => Log<DataTable>(null, "GetVideoArchive", dir, date);
        public string GetEventsLogName() => Log<string>(null, "GetEventsLogName");
        public TemporaryFileReader GetErrorLogReader() => Log<TemporaryFileReader>(null, "GetErrorLogReader");
        public UserMessage GetNextUserMessage() => null;
        public List<RuntimeCamStatus> GetRuntimeStatus() => Log(new List<RuntimeCamStatus>(), "GetRuntimeStatus");
        public HardDriveInfo GetDriveInfo(string path) => Log<HardDriveInfo>(null, "GetDriveInfo", path);
        public CleaningResult ErrorLogCleanUp(DateTime dtBegin, DateTime dtEnd) => Log(default(CleaningResult), "ErrorLogCleanUp", dtBegin, dtEnd);
        public bool CheckFolder(BRCRecordDirectorySettings rd) => Log(true, "CheckFolder");
        public void SetAudioDetectorSettings(string configurationID, AudioDetectorSettings settings) => Log(0, "SetAudioDetectorSettings", configurationID);
        public AudioDetectorSettings GetAudioDetectorSettings(string configurationID) => Log<AudioDetectorSettings>(null, "GetAudioDetectorSettings", configurationID);
        public void ConnectAudioDetector(string configurationID) => Log(0, "ConnectAudioDetector", configurationID);
        public void DisconnectAudioDetector(string configurationID) => Log(0, "DisconnectAudioDetector", configurationID);
        public bool IsDeviceSupportAudio(string configurationID) => Log(false, "IsDeviceSupportAudio", configurationID);
    }

    internal static class Program
    {
        private static void Main()
        {
            var url = new Uri(System.Configuration.ConfigurationManager.AppSettings["BRServiceTCPRemotingChannelUrl"] ?? OEMResources.Items.TCPConnectString);
            ChannelServices.RegisterChannel(new TcpChannel(new System.Collections.Hashtable { ["port"] = url.Port, ["bindTo"] = url.Host }, null, null), false);
            RemotingServices.Marshal(new RecordService(), url.AbsolutePath.TrimStart('/'), typeof(IControlInterface));
            Console.WriteLine("BRService listening on " + url);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") { }
            if (line == null)
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
