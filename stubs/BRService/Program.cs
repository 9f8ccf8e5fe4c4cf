// Stands in for the record service (BRService, a Windows service outside this repository): serves ControlInterface's
// IControlInterface over .NET Remoting at the URL of appSettings BRServiceTCPRemotingChannelUrl and writes each
// call it is sent to standard output. The members the clients here call (the status probe, external events, duplex
// audio frames) keep the recordings the events open and close; the others throw NotSupportedException.
// Ends on "quit" or Ctrl+C; with standard input closed it runs on.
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
        // The "off" event that ends each recording an "on" event starts (alarm recordings, duplex-audio recording).
        private static readonly Dictionary<ExternalEventType, ExternalEventType> onOf = new Dictionary<ExternalEventType, ExternalEventType>
        {
            [ExternalEventType.MotionDetectorTriggeringOff] = ExternalEventType.MotionDetectorTriggeringOn,
            [ExternalEventType.SensorTriggeringOff] = ExternalEventType.SensorTriggeringOn,
            [ExternalEventType.AudioDetectorTriggeringOff] = ExternalEventType.AudioDetectorTriggeringOn,
            [ExternalEventType.DuplexAudioOff] = ExternalEventType.DuplexAudioOn,
        };

        // The recordings the clients' events opened and have not closed, by camera MAC; the audio frames sent for a
        // camera's duplex-audio recording.
        private readonly Dictionary<string, HashSet<ExternalEventType>> recordings = new Dictionary<string, HashSet<ExternalEventType>>();
        private readonly Dictionary<string, int> audioFrames = new Dictionary<string, int>();

        public override object InitializeLifetimeService() => null;

        private static T Log<T>(T result, string call, params object[] args)
        {
            Console.WriteLine("{0:HH:mm:ss.fff} {1}({2})", DateTime.Now, call, string.Join(", ", args.Select(a => a is Array x ? string.Join(" ", x.Cast<object>()) : Convert.ToString(a))));
            return result;
        }

        private HashSet<ExternalEventType> Recordings(string camMacAddressString)
        {
            if (!recordings.TryGetValue(camMacAddressString, out HashSet<ExternalEventType> open))
                recordings[camMacAddressString] = open = new HashSet<ExternalEventType>();
            return open;
        }

        public void OnExternalEventRaise(ExternalEventArgs args)
        {
            lock (recordings)
            {
                Log(0, "OnExternalEventRaise", args.camMacAddressString, args.eventType, args.param, args.conString?.ip);
                HashSet<ExternalEventType> open = Recordings(args.camMacAddressString);
                if (onOf.TryGetValue(args.eventType, out ExternalEventType on))
                    open.Remove(on);
                else if (onOf.ContainsValue(args.eventType))
                    open.Add(args.eventType);
                if (args.eventType == ExternalEventType.DuplexAudioOff)
                {
                    audioFrames.TryGetValue(args.camMacAddressString, out int count);
                    audioFrames.Remove(args.camMacAddressString);
                    Console.WriteLine("  duplex-audio recording of {0} ended: {1} audio frames", args.camMacAddressString, count);
                }
                Console.WriteLine("  recording {0}: {1}", args.camMacAddressString, open.Count == 0 ? "none" : string.Join(" ", open));
            }
        }

        public void SendAudioFrame(string camMacAddressString, object audioFrame)
        {
            lock (recordings)
            {
                if (!Recordings(camMacAddressString).Contains(ExternalEventType.DuplexAudioOn))
                {
                    Log(0, "SendAudioFrame", camMacAddressString, "no duplex-audio recording");
                    return;
                }
                audioFrames.TryGetValue(camMacAddressString, out int count);
                audioFrames[camMacAddressString] = ++count;
                if (count % 100 == 1)
                    Log(0, "SendAudioFrame", camMacAddressString, count);
            }
        }

        public bool GetStatusRecording()
        {
            lock (recordings)
                return recordings.Values.Any(open => open.Count > 0);
        }

        // Members of IControlInterface that no client here calls.
        public void OnExternalEventRaise(string camMacAddressString, ExternalEventType eventType, object[] param) => throw new NotSupportedException();
        public void StartAllRecord() => throw new NotSupportedException();
        public void StopAllRecord() => throw new NotSupportedException();
        public void SubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel) => throw new NotSupportedException();
        public void UnsubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel) => throw new NotSupportedException();
        public void AudioDetectorPacketSend(ConString deviceConString, double signal) => throw new NotSupportedException();
        public void SetSearchEnabled(bool enabled) => throw new NotSupportedException();
        public bool GetSearchEnabled() => throw new NotSupportedException();
        public List<Peldatro.NetworkDeviceInfo.DeviceInfo> ReceiveNewPortionDevices() => throw new NotSupportedException();
        public List<Configuration> GetConfigurations() => throw new NotSupportedException();
        public FailedObjects SetConfigurations(ICollection<Configuration> configurations) => throw new NotSupportedException();
        public DeviceProfiles UpdateCamProfiles(string ip, ushort port) => throw new NotSupportedException();
        public DeviceProfiles GetCamProfiles(IAMCamera cam) => throw new NotSupportedException();
        public IAMCamera CamQuery(IAMCamera target) => throw new NotSupportedException();
        public UserMessage CheckConnectionString(ConString value) => throw new NotSupportedException();
        public IAMCamera CreateDevice(ConString conString) => throw new NotSupportedException();
        public void SetAppSettings(AppSettings appSettings) => throw new NotSupportedException();
        public AppSettings GetAppSettings() => throw new NotSupportedException();
        public void SetLogKillInterval(int newInterval) => throw new NotSupportedException();
        public ContainerFormat GetContainerFormatDefault() => throw new NotSupportedException();
        public List<ContainerFormat> GetContainerFormatAvailable() => throw new NotSupportedException();
        public DataTable GetVideoArchive() => throw new NotSupportedException();
        public DataTable GetVideoArchive(IAMCamera camera) => throw new NotSupportedException();
        public DataTable GetVideoArchive(IAMCamera camera, string dir) => throw new NotSupportedException();
        public DataTable GetDateListForCameraFromVideoArchive(IAMCamera camera) => throw new NotSupportedException();
        public DataTable GetDestinationListForDateCameraFromVideoArchive(IAMCamera camera, DateTime date) => throw new NotSupportedException();
        public DataTable GetVideoArchive(IAMCamera camera, string dir, DateTime date) => throw new NotSupportedException();
        public string GetEventsLogName() => throw new NotSupportedException();
        public TemporaryFileReader GetErrorLogReader() => throw new NotSupportedException();
        public UserMessage GetNextUserMessage() => throw new NotSupportedException();
        public List<RuntimeCamStatus> GetRuntimeStatus() => throw new NotSupportedException();
        public HardDriveInfo GetDriveInfo(string path) => throw new NotSupportedException();
        public CleaningResult ErrorLogCleanUp(DateTime dtBegin, DateTime dtEnd) => throw new NotSupportedException();
        public bool CheckFolder(BRCRecordDirectorySettings rd) => throw new NotSupportedException();
        public void SetAudioDetectorSettings(string configurationID, AudioDetectorSettings settings) => throw new NotSupportedException();
        public AudioDetectorSettings GetAudioDetectorSettings(string configurationID) => throw new NotSupportedException();
        public void ConnectAudioDetector(string configurationID) => throw new NotSupportedException();
        public void DisconnectAudioDetector(string configurationID) => throw new NotSupportedException();
        public bool IsDeviceSupportAudio(string configurationID) => throw new NotSupportedException();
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
