/*
 * Managed mirrors of the device's audio, network, alarm-input and whole-device parameter blocks,
 * marshaled in declaration order with Sequential layout so each field lands at a fixed byte
 * offset. DVS_Parameter and DVS_Parameter_New nest the smaller structs, mostly as inline
 * fixed-length arrays through ByValArray. Their native sizes are the sum of the nested sizes plus
 * any alignment padding. The old and new variants differ in field widths and array lengths, so one
 * cannot be read as the other. Reordering, resizing or retyping any field shifts every later
 * offset.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Параметры звука канала (HHCMD_GET/SET_AUDIO_CONFIG), 16 байт.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AUDIO_CONFIG
    {
        /// <summary>
        /// U1 marshals the bool as one byte, while default bool marshaling takes four. One byte
        /// keeps the struct at 16 bytes: 1+1+1+1+4+4+1+1+2 = 16.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] public bool AudioOn;
        public byte MicOrLine;              // 0 микрофон, 1 линейный вход
        public byte Type;                   // 0 G.711U, 1 MP3, 3 G.711A, 7 G.726, 8 AAC
        public byte reserve;
        public int Bitrate;
        public int SampleBitrate;
        public byte InVolume;
        public byte OutVolume;
        /// <summary>
        /// Pads the struct to its 16-byte total; SizeConst fixes it at 2 bytes in native form.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] reserve2;
    }

    /// <summary>
    /// Сетевые параметры устройства. IP-адреса - 32-битные значения, первый октет в младшем байте.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CONFIG
    {
        public uint IPAddr;
        public uint SubNetMask;
        public uint GateWay;
        public ushort ComPortNo;
        public ushort WebPortNo;
        public uint MultiCastIPAddr;
        public ushort MultiCastPortNo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] RT8139MAC;
        public byte DHCP;
        public byte PppoeOpen;
        /// <summary>
        /// ByValTStr stores the text inline in a fixed 33-byte field, so the string does not point
        /// to separate memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)] public string PppoeName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string PppoePass;
        /// <summary>
        /// No Pack is set, so default alignment applies. The bytes before this field end at offset
        /// 80 (30 + 33 + 17), so this uint needs no padding; resizing the strings above would add
        /// padding here.
        /// </summary>
        public uint PppoeTimes;
        public uint PppoeIPAddr;
        public uint DdnsOpen;               // 0 выкл., 1 ручное, 2 автоматическое отображение портов
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)] public string DdnsName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string DdnsPass;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)] public string DdnsIP;
        public ushort DdnsPortNo;
        public ushort DdnsMapWebPort;
        public ushort DdnsMapDataPort;
        public uint DNSHostIP;
        /// <summary>
        /// UnmanagedType.Bool is a four-byte value, unlike the one-byte AudioOn in AUDIO_CONFIG.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)] public bool ConnectCenter;
        /// <summary>
        /// The center address is kept as 33 raw bytes rather than as a string like DdnsIP, so
        /// callers must encode and decode it themselves.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)] public byte[] ConnectCenterIP;
        public ushort ConnectCenterPort;
        public ushort appFunction;
        public byte tcpSendInterval;
        public byte udpSendInterval;
        public ushort PacketMTU;
        public byte CaptureMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] CapturePort;
        public uint DNSHostIP2;
        public ushort DdnsPortNo2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)] public string sysByname;
        public byte domainSetState;
    }

    /// <summary>
    /// Вход тревоги (старые устройства).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SENSOR_CONFIG
    {
        public byte DetectOpen;
        public byte SensorType;             // 0 нормально разомкнут, 1 нормально замкнут
        public byte Output;                 // битовая маска выходов тревоги
        public byte reserve;
        public short AutoClearTime;         // с
        /// <summary>
        /// Eight TIME_SEGMENT entries are stored inline right after AutoClearTime.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT[] tSchTable;
    }

    /// <summary>
    /// Вход тревоги (новые устройства), 220 байт (dwSize).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SENSOR_CONFIG_NEW
    {
        public int dwSize;
        public int SensorType;              // 0 нормально разомкнут, 1 нормально замкнут
        public int DetectOpen;
        /// <summary>
        /// There are two separate eight-entry schedule tables here, using TIME_SEGMENT_NEW instead
        /// of the older TIME_SEGMENT.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT_NEW[] tSchTable1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT_NEW[] tSchTable2;
        public ALARM_LINKAGE stAlarmLink;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] reseved;
    }

    /// <summary>
    /// Все параметры устройства (HHCMD_GET_ALL_PARAMETER, старые устройства).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DVS_Parameter
    {
        /// <summary>
        /// The name is kept as 33 raw bytes, while DVS_Parameter_New uses 36, so names cannot be
        /// copied between the two without adjusting the length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)] public byte[] sysName;
        public byte sysInputNum;
        public byte sysType;
        public byte sysVideoFormat;
        public byte sysLanguage;
        /// <summary>
        /// This is one byte here but a four-byte int in DVS_Parameter_New, which is one reason the
        /// two layouts diverge early.
        /// </summary>
        public byte sysStandard;            // 0 PAL, 1 NTSC
        public uint sysID;
        /// <summary>
        /// For example, 0x01020304 reads as levels 1, 2, 3, 4, with the most significant byte
        /// first.
        /// </summary>
        public uint sysVer;                 // версия прошивки: по байту на уровень, старший - первый
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEO_CONFIG[] sysVideo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEO_MOTION_CONFIG[] sysVideoMotion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEOMASK_CONFIG[] sysVideoMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEOLOSE_CONFIG[] sysVideoLose;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public AUDIO_CONFIG[] sysAudio;
        public NET_CONFIG sysNet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public COM_CONFIG[] sysCom;
        /// <summary>
        /// Old devices use SENSOR_CONFIG here; the new struct uses SENSOR_CONFIG_NEW instead.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public SENSOR_CONFIG[] sysSensor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)] public USER_CONFIG[] sysUser;
        public byte YunTaiProtocolNum;
        /// <summary>
        /// There are 36 YUNTAI_INFO entries here against 4 in DVS_Parameter_New, and the count
        /// fixes the native size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)] public YUNTAI_INFO[] YunTaiInfo;

        /// <summary>
        /// Версия прошивки "a.b.c.d" из <see cref="sysVer"/>.
        /// </summary>
        public string GetDecodedFirmwareVersion() => SDKUtils.VersionToString(sysVer);
    }

    /// <summary>
    /// Все параметры устройства (HHCMD_GET_ALL_PARAMETER_NEW, новые устройства).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DVS_Parameter_New
    {
        public int dwSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)] public byte[] sysName;
        public byte sysInputNum;
        public byte sysType;
        public byte sysVideoFormat;
        public byte sysLanguage;
        public int sysStandard;             // 0 PAL, 1 NTSC
        public int sysID;
        /// <summary>
        /// It is stored as int, so GetDecodedFirmwareVersion casts it unchecked to uint, keeping
        /// the bit pattern. For example, -1 becomes 0xFFFFFFFF (4294967295) instead of failing.
        /// </summary>
        public int sysVer;                  // версия прошивки: по байту на уровень, старший - первый
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEO_CONFIG_NEW[] sysVideo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEOMOTION_CONFIG_NEW[] sysVideoMotion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEOMASK_CONFIG_NEW[] sysVideoMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public VIDEOLOSE_CONFIG_NEW[] sysVideoLose;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public AUDIO_CONFIG[] sysAudio;
        public NET_CONFIG sysNet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public COM_CONFIG[] sysCom;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public SENSOR_CONFIG_NEW[] sysSensor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)] public USER_CONFIG[] sysUser;
        public EXTINFO_CONFIG sysExtConfig;
        public DISK_INFO DiskInfo;
        public TIMER_RECORD_CONFIG TimerRecordCfg;
        public TIMER_SHOOT_CONFIG TimerShootCfg;
        /// <summary>
        /// Eight RF_ALARM_CONFIG entries are held inline; they have no counterpart in
        /// DVS_Parameter.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public RF_ALARM_CONFIG[] rfAlarmCfg;
        public NET_ALARM_CONFIG netAlarmCfg;
        public USERDATA_CONFIG userData;
        public int YunTaiProtocolNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public YUNTAI_INFO[] YunTaiInfo;
        /// <summary>
        /// These 256 trailing bytes count toward the native size and must stay for the layout to
        /// match.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] reserved;

        /// <summary>
        /// Версия прошивки "a.b.c.d" из <see cref="sysVer"/>.
        /// </summary>
        public string GetDecodedFirmwareVersion() => SDKUtils.VersionToString(unchecked((uint)sysVer));
    }
}
