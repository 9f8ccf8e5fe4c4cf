// Stands in for the factory settings of a B series device: the CGI settings (keys as the Peldatro.BSeries parsers read them)
// that a device starts with and returns to on a reset to defaults.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BSeriesCamera
{
    public static class FactorySettings
    {
        /// <summary>CGIs whose keys a plain reset keeps (factorydefault_cgi keeps the network, hardfactorydefault_cgi does not).</summary>
        public static readonly string[] NetworkCgis = { "network_cgi", "wifi_cgi", "lte_cgi", "vpn_cgi", "ddns_cgi", "rtsp_cgi" };

        public static Dictionary<string, SettingsStore> Create(DeviceOptions o)
        {
            string ip = o.ReportedIp;
            string gateway = ip.Substring(0, ip.LastIndexOf('.')) + ".1";
            string Port(int port) => port.ToString(CultureInfo.InvariantCulture);

            var s = new Dictionary<string, SettingsStore>(StringComparer.OrdinalIgnoreCase)
            {
                ["network_cgi"] = new SettingsStore(
                    "IPAddress=" + ip, "SubnetMask=255.255.255.0", "DefaultRouter=" + gateway,
                    "DNSServer1=" + gateway, "DNSServer2=8.8.8.8", "Port=" + Port(o.HttpPort), "WebPort=" + Port(o.HttpPort),
                    "DataPort=" + Port(o.DataPort), "BootProto=none", "MACAddress=" + o.Mac, "HostName=" + o.Name),
                ["wifi_cgi"] = new SettingsStore("WifiSwitch=close", "WifiExists=close", "BootProto=dhcp", "IPAddress=0.0.0.0",
                    "SubnetMask=0.0.0.0", "Gateway=0.0.0.0", "MACAddress=" + o.Mac, "SSID=", "Password=", "AuthType=none", "EncType=opensystem"),
                ["lte_cgi"] = new SettingsStore("LteSwitch=close", "LteExists=close", "AccessPointName=", "UserName=", "Password=",
                    "IPAddress=0.0.0.0", "SubnetMask=0.0.0.0", "DefaultRouter=0.0.0.0", "MACAddress=" + o.Mac,
                    "DNSServer1=0.0.0.0", "DNSServer2=0.0.0.0"),
                ["vpn_cgi"] = new SettingsStore("VpnSwitch=close", "VpnServer=", "VpnName=", "VpnPwd=", "VpnIP=0.0.0.0", "VpnStatus=close"),
                ["ddns_cgi"] = new SettingsStore("Provider=NULL", "DdnsName=", "DdnsPass=", "Domain=", "ServerUrl=", "ServerPort=0",
                    "DdnsMapDataPort=" + Port(o.DataPort), "DdnsMapWebPort=" + Port(o.HttpPort)),
                ["rtsp_cgi"] = new SettingsStore("RtspSwitch=open", "RtspPort=" + Port(o.RtspPort), "RtspAuth=close"),
                ["videocoding_cgi"] = new SettingsStore(
                    "EncType1=H.264", "Resolution1=1280*720", "ResolutionList1=1920*1080,1280*720", "FrameRate1=25",
                    "BitflowType1=CBR", "Priority1=0", "KeyInterval1=50", "NormalBitrate1=2048", "ImageQuality1=3",
                    "EncType2=H.264", "Resolution2=640*360", "ResolutionList2=640*360,352*288", "ResolutionListAlt1=640*360,352*288",
                    "ResolutionListAlt2=640*360,352*288", "FrameRate2=25", "BitflowType2=CBR", "Priority2=0", "KeyInterval2=50",
                    "NormalBitrate2=512", "ImageQuality2=3"),
                ["textoverlay_cgi"] = new SettingsStore("Title=" + o.Name, "TitleValue=1", "DateValue=1", "TimeValue=1",
                    "WeekValue=0", "BitrateValue=0", "Color=0"),
                ["videoparameter_cgi"] = new SettingsStore("Brightness=50", "Contrast=50", "Saturation=50", "Acutance=50",
                    "Chroma=50", "Gamma=50", "Red=50", "Green=50", "Blue=50"),
                ["videoformat_cgi"] = new SettingsStore("VideoFormat=PAL"),
                ["videoother_cgi"] = new SettingsStore("PowerFrequency=50", "Mirror=close", "Flip=close", "IrCut=auto"),
                // date_cgi: Year..Second are the device clock and are answered from it (see CgiHandler)
                ["date_cgi"] = new SettingsStore("TimeZone=21", "NtpEnable=close", "NtpHost=pool.ntp.org"),
                ["motion_cgi"] = new SettingsStore("MotionSwitch=open", "Sensitivity=50", "Sensitivity0=50", "Threshold=50",
                    "Time1Switch=close", "Time1_BgnHour=0", "Time1_BgnMinute=0", "Time1_EndHour=23", "Time1_EndMinute=59",
                    "DetectArea0_x=0", "DetectArea0_y=0", "DetectArea0_w=1280", "DetectArea0_h=720",
                    "PreRecordTime=5", "PostRecordTime=10", "RecordSwitch=close"),
                ["sensor_cgi"] = new SettingsStore("DetectSwitch=open", "SensorType=NormalOpen", "OutputSwitch=close",
                    "OutputDuration=5", "Time1Switch=close", "Time1_BgnHour=0", "Time1_BgnMinute=0", "Time1_EndHour=23",
                    "Time1_EndMinute=59", "PreRecordTime=5", "PostRecordTime=10", "MaxRecordTime=60", "MaxRecordSize=10485760",
                    "RecordLimitType=duration"),
                ["multisensor_cgi"] = new SettingsStore("SensorNum=1"),
                ["audio_cgi"] = new SettingsStore("AudioSwitch=open", "AudioType=G.711A", "AudioInput=Mic", "AudioSamplingRate=8k",
                    "AudioBitrate=64", "AudioInVol=50", "AudioOutVol=50", "AudioInVolTalk=50", "AudioOutVolTalk=50"),
                ["ptzsetting_cgi"] = new SettingsStore("Protocol=PELCO-D", "Address=1", "Baudrate=9600", "HSpeed=5", "VSpeed=5"),
                ["com_cgi"] = new SettingsStore("Baudrate1=9600", "DataBits1=8", "CheckType1=0", "StopBits1=1", "FlowCtrl1=None"),
                ["controller_cgi"] = new SettingsStore("Type=3n", "Delay1=3", "Delay2=3", "Delay3=3", "PlaySound=open", "AlwaysOpenDoor=close"),
                ["storagedevices_cgi"] = new SettingsStore("DiskExists=open", "DiskTotalSizeMB=30436", "DiskFreeSizeMB=28100",
                    "CleanDiskEnable=open", "CleanDiskThreshold=10"),
                ["record_cgi"] = new SettingsStore("RecordSwitch=close", "StreamType=main", "PackageTime=10", "PackageSize=100",
                    "SchedMon=open", "SchedTue=open", "SchedWed=open", "SchedThu=open", "SchedFri=open", "SchedSat=open", "SchedSun=open"),
                ["zenrorel_cgi"] = new SettingsStore("Enable=close", "Type=Other", "ConfServer1=", "ConfServer2=", "MediaServer="),
            };

            if (o.IsIntercom)
            {
                s["intercom_cgi"] = new SettingsStore("DoorOpenTime=3", "DoorOpenMode=0", "CallTimeout=30", "TalkTimeout=90",
                    "SosDelay=3", "ConciergeApartment=0", "AutoCollectKeys=close", "DoorCode=12345", "DoorCodeActive=close");
                s["intercom_alarm_cgi"] = new SettingsStore("SosCallActive=close", "SosCallNumber=0");
                s["apartments_cgi"] = new SettingsStore("BlockKmnHandset=close", "PhonesActive=close");
                s["cipher_cgi"] = new SettingsStore();
                s["rfid_cgi"] = new SettingsStore("RegModeActive=close", "RegCodeActive=close", "RegCode=0", "RegKeyValue=");
            }
            return s;
        }

        /// <summary>The param.cgi tree ("root." keys) the device starts with.</summary>
        public static SettingsStore CreateParams()
        {
            return new SettingsStore("root.Time.SyncSource=manual", "root.Time.TypeNTP=manual", "root.Time.ServerNTP=pool.ntp.org:123",
                "root.Time.Update=60", "root.Time.Timezone=21", "root.Audio.ReceiverTimeout=5000", "root.PIR.Enable=no");
        }

        /// <summary>Users as "name" → (password, level); level 1 is the administrator.</summary>
        public static List<DeviceUser> CreateUsers(DeviceOptions o)
        {
            var users = new List<DeviceUser> { new DeviceUser(o.Login, o.Password, 1) };
            if (o.Login != "user")
                users.Add(new DeviceUser("user", "user", 3));
            return users;
        }
    }

    public class DeviceUser
    {
        public string Name;
        public string Password;
        public int Level;

        public DeviceUser(string name, string password, int level)
        {
            Name = name;
            Password = password;
            Level = level;
        }
    }
}
