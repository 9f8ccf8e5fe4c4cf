/*
 * Marshalled structs and enums for recording, alarm, output, update, mail, network, user, video,
 * motion, mask and VPN settings, plus movement and lens command codes. None carries a StructLayout
 * attribute, so default sequential layout with natural alignment applies. Each field's order, type
 * and fixed array size therefore sets the byte image exchanged with native code, and changing one
 * shifts every later offset. Nested types such as ALARM_LINKAGE and TIME_SEGMENT_NEW add their own
 * sizes. A ByValArray field holding fewer elements than its SizeConst fails to marshal.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// The two flag bytes plus 22 reserved bytes make a 24-byte header before the per-channel
    /// entries.
    /// </summary>
    public struct RECORD_CONFIG
	{
        public byte PackageTime;		// 录像文件大小时间
        public byte OverWrite;			// 录像覆盖标志 0:禁止; 1:允许
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] public byte[] reserve;
        /// <summary>
        /// Four entries, the same count as MAX_VIDEO_NUM.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public CH_RECORD_CONFIG[] ChRecordCfg;
    }
    /// <summary>
    /// Two bytes: the channel to switch and its new output state.
    /// </summary>
    public struct OUTPUT_CTRL
	{
        public byte ChannelNo;			// 通道编号
        public byte Status;				// 状态:0 断开; 1 吸合
    }
    public struct RF_ALARM_CONFIG
	{
        public int dwSize;							///<结构体大小
        public int SensorType;						///<输入端传感器类型 = 0:常开, = 1:常闭
        public int DetectOpen;						///<是否有报警输入
        // DayOfWeek:0 - 星期天; 1 - 星期一;2 - 星期二; 3 – 星期三; 4 – 星期四; 5 – 星期五; 6 - 星期六。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT_NEW[] tSchTable1;		///<布防时段  24*8
        /// <summary>
        /// The disarm table has the same eight-entry shape as the arm table declared just before
        /// it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT_NEW[] tSchTable2;		///<撤防时段  24*8
        public ALARM_LINKAGE stAlarmLink;			///<报警联动功能
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] reseved; 			///<保留
    }
    /// <summary>
    /// Four flag bytes plus 28 reserved bytes make a 32-byte header before the per-channel entries,
    /// unlike the 24-byte header in RECORD_CONFIG.
    /// </summary>
    public struct TIMER_RECORD_CONFIG
	{
        public byte PackageTime;		// 录像文件大小时间
        public byte OverWrite;			// 录像覆盖标志 0:禁止; 1:允许
        public byte MainVEnc;			//主码流不录像
        public byte CheckDisk;			//是否检查磁盘空间
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)] public byte[] reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public CH_TIMER_RECORD_CONFIG[] ChRecordCfg;
    }
    /// <summary>
    /// One flag byte plus 31 reserved bytes also give a 32-byte header before the four per-channel
    /// shoot entries.
    /// </summary>
    public struct TIMER_SHOOT_CONFIG
	{
        public byte OverWrite;			// 抓拍图片覆盖标志 0 禁止; 1 允许
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)] public byte[] reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public CH_TIMER_SHOOT_CONFIG[] ChShootCfg;
    }
    /// <summary>
    /// The four single-byte fields fill exactly four bytes, so nReserved starts at offset 4 with no
    /// padding.
    /// </summary>
    public struct TW2824_CTRL
	{
        public byte Page;
        public byte RegNo;	// 2824 控制寄存器地址
        public byte Data;	// 读/写的数据
        public byte Unknown;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public uint[] nReserved;
    }
    /// <summary>
    /// Values run from 0 through 9 in declaration order, so UPDATE_OCX is 7 and UPDATE_PATHFILE is
    /// 9. UPDATE_UDX jumps to 16, leaving 10 to 15 unnamed here.
    /// </summary>
    public enum UPDATE_TYPE
	{
        UPDATE_KERNEL = 0,	// 下载应用程序
        UPDATE_YUNTAI1,		// 下载云台 1
        UPDATE_YUNTAI2,		// 下载云台 2
        UPDATE_YUNTAI3,		// 下载云台 3
        UPDATE_YUNTAI4,		// 下载云台 4
        UPDATE_YUNTAI5,		// 下载云台 5
        UPDATE_YUNTAI6,		// 下载云台 6
        UPDATE_OCX,			// 下载客户端 OCX
        UPDATE_WEBPAGE,		// 下载网页文件
        UPDATE_PATHFILE,	//下载到指定路径
        UPDATE_UDX = 16
    }
    /// <summary>
    /// The total size is 256 bytes: a four-byte length followed by a fixed 252-byte data area.
    /// </summary>
    public struct USERDATA_CONFIG
	{
        public int nDataLen;	// 大小
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 252)] public byte[] userData; // 用户数据
    }
    /// <summary>
    /// Two flag bytes, two ushort ports and a reserved short give eight bytes with no padding; the
    /// port fields cover 0 to 65535.
    /// </summary>
    public struct MEDIA_SERVER
	{
        public byte bRtspOpen;		// 媒体服务是否开启rtsp默认在535
        public byte bMmsOpen;		// 媒体服务是否开启mms默认在554
        public ushort rtspPort;
        public ushort mmsPort;
        public short res;			// 保留
    }
    /// <summary>
    /// ntpHost is a fixed 32-byte buffer, the same size as DOMAIN_NAME_LEN, so a host name must fit
    /// in 32 bytes once converted to bytes.
    /// </summary>
    public struct NTP_CONFIG
    {
        public int ntpOpen;
        public int ntpTimeZone;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] ntpHost;
    }
    /// <summary>
    /// The nine 32-byte text buffers take up 288 bytes before the mail switches. The motion, sensor
    /// and time switches each pair an open flag with a four-int array, while viloseMailOpen has no
    /// array.
    /// </summary>
    public struct MAIL_CONFIG
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] smtpServer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] pop3Server;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] fromMailAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] toMailAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] ccMailAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] smtpUser;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] smtpPassword;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] pop3User;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] pop3Password;
        public int motionMailOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] motionMail;
        public int sensorMailOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] sensorMail;
        public int viloseMailOpen;
        public int timeMailOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] timeVideoMail;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] subjectMail;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] textMail;
        public int sendMailCount;
        public int sendNow;
        public ushort smtpPort;
        public ushort popPort;
        public short protocolType;	// 0 smtp, 1 pop3 before smtp, 2 ssl smtp
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] res;
    }
    /// <summary>
    /// Each of the four arrays holds four ints. Following the bit rule on dwSet, a value of 3 marks
    /// both the main and sub streams, and 7 adds the JPEG stream.
    /// </summary>
    public struct SEND_DEST
	{
        //按位置标志bit0=1为主码流，bit1=1为子码流, bit2=1为抓拍JPEG流，以及相应的自建IP地址, 端口包括数据和命令端口
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] dwSet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] dwStreamSend;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] dwStreamDestIP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] dwStreamDestPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] res;
    }
    /// <summary>
    /// Values are implicit, 0 to 5 in declaration order, so SOCK_PIC is 5.
    /// </summary>
    public enum SOCK_TYPE
	{
        SOCK_LOGON,		// 登录端口
        SOCK_DATA,		// 视频流端口
        SOCK_TALK,		// 对讲端口
        SOCK_FILE,		// 文件端口
        SOCK_QUERY,		//查询通讯端口1719,暂不支持以后版本再支持
        SOCK_PIC		// 图片流端口
    }
    /// <summary>
    /// Name has 17 bytes, one more than USER_NAME_LEN, while Password has exactly USER_PASSWD_LEN,
    /// which is 16.
    /// </summary>
    public struct USER_CONFIG
    {
        public int Level;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)] public byte[] Name;		//用户名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] Password;	//用户口令
    }
    /// <summary>
    /// The ports are stored as short, so values above 32767 read back as negative; cast through
    /// ushort to get the real port number.
    /// </summary>
    public struct UPNP_CONFIG
    {
        public short upnpOpen;		// 是否开启
        public byte upnpEthNo;		// 绑定网口 0 有线  1 wifi eth0 for wired network device ; eth1 for wireless network device
        public byte upnpMode;		// 0: 自动, 1: 手动
        public short upnpPortWeb;		// upnp映射的web端口
        public short upnpPortData;		// upnp映射的数据端口
        /// <summary>
        /// The router's IPv4 address, packed into 32 bits.
        /// </summary>
        public uint upnpHost;			// 路由器IP
        public short upnpStatusWeb;	// 端口WEB映射状态 0 成功  非0 错误
        public short upnpStatusData;  // port映射状态值同上
    }
    /// <summary>
    /// Under default sequential layout, FrameRate is a float that follows the one-byte Qulity, so
    /// it is aligned to a four-byte boundary with three padding bytes between them. Reordering or
    /// retyping any field changes the native image.
    /// </summary>
    public struct VIDEO_CONFIG
    {
        public uint KeyInterval;													// 帧率，0 1/2 1 1/4 2 1帧/2秒 3 1帧/4秒
        public uint Bitrate;													// Bite-stream
        public byte Qulity;														// 0 1 2 3 4
        public float FrameRate;													//maretsi 1~30 
        public byte BitflowType;   //码流控制方式0:恒定1:动态
        public byte DateOSD;														// 显示日期
        public byte TimeOSD;														// 显示时间
        public byte WeekOSD;														// 显示星期
        public byte TitleOSD;														// 显示标题
        public byte BitrateOSD;
        /// <summary>
        /// 17 bytes, one more than CAM_TITLE_LEN; VIDEO_CONFIG_NEW widens this buffer to 64.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)] public byte[] Title;
        public byte Brightness;													// 亮度
        public byte Hue;															// 色调
        public byte Saturation;													// 饱和度
        public byte Contrast;													// 对比度
        public byte Protocol;													// 云台协议
        public byte YTAddr;														// 云台地址
    }
    /// <summary>
    /// Embeds two encoder controls, a picture config and five overlay controls. Each overlay
    /// control is an 8-byte HH_OSD_CTRL_ST of one int and two shorts, so the nested layouts decide
    /// every offset after dwSize. Protocol and YTAddr are short here but byte in VIDEO_CONFIG.
    /// </summary>
    public struct VIDEO_CONFIG_NEW
    {
        public int dwSize;						///<结构体大小        
        public HH_VENC_CTRL_ST stMainVEncCtrl;	///<主码流参数
        public HH_VENC_CTRL_ST stMinVEncCtrl;	///<辅码流参数
        public PICTURE_CONFIG stPictureCfg;		///<图像参数
        public HH_OSD_CTRL_ST stDateOSD;		///<日期叠加显示的控制
        public HH_OSD_CTRL_ST stTimeOSD;		///<时间叠加显示的控制
        public HH_OSD_CTRL_ST stWeekOSD;		///<星期叠加显示的控制
        public HH_OSD_CTRL_ST stTitleOSD;		///<标题叠加显示的控制
        public HH_OSD_CTRL_ST stBitrateOSD;		///<数据流控在叠加显示的控制
        /// <summary>
        /// 64 bytes, matching CAM_TITLE_LEN_NEW.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] Title;			///<标题
        public byte Brightness;					///<亮度
        public byte Hue;							///<色调
        public byte Saturation;					///<饱和度
        public byte Contrast;						///<对比度
        public short Protocol;					///<云台协议
        public short YTAddr;						///<云台地址
        public byte mtClear;						///<清晰度
        public byte mtRed;							///<红色是
        public byte mtBlue;						///<蓝色度
        public byte mtGamma;						///<伽玛度
        public byte nOsdPrefer;					///<叠加内容优先等级,0:视频区域优先显示 1:叠加优先显示
        public byte nOsdColor;					///<叠加内容颜色,0:白色基本色优先,1:黑色基本色优先
        public byte nScene;						///<光照场景0:正常1:明亮偏暗2:晴天3:阴暗光线4:弱光5:亮光
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)] public byte[] reseved; ///<保留
    }
    /// <summary>
    /// Each adjustable setting appears as three bytes: a value, a default and a step. To query or
    /// set only brightness and contrast, eValidSetting would be VCT_BRIGHTNESS | VCT_CONTRAST,
    /// which is 0x5, while eValidSupport reports the bits the device supports.
    /// </summary>
    public struct VIDEO_IN_SENSOR_S
    {
        public VIDEO_IN_SENSOR_E eValidSupport;	//返回设备支持的参数项目mask
        public VIDEO_IN_SENSOR_E eValidSetting;	//查询和设置有支持参数项目的mask
        public byte byBrightness;		//亮度
        public byte byBrightnessDefault;//亮度默认值：80
        public byte byBrightnessStep;	//亮度步长：1
        public byte byHue;				//色调
        public byte byHueDefault;		//色调默认值：128
        public byte byHueStep;			//色调步长：1
        public byte byContrast;		//对比度
        public byte byContrastDefault;	//对比度默认值：94
        public byte byContrastStep;	//对比度步长：1
        public byte bySaturation;		//饱和度
        public byte bySaturationDefault;//饱和度默认值：128
        public byte bySaturationStep;	//饱和度步长：1

        public byte bySharpness;		//锐度
        public byte bySharpnessDefault;//锐度默认值：111
        public byte bySharpnessStep;	//锐度步长：1

        public byte byRed;		//红色值
        public byte byRedDefault;//红色值默认:0
        public byte byRedStep;	//红色值步长:1
        public byte byGreen;		//绿色值
        public byte byGreenDefault;//绿色值默认:127
        public byte byGreenStep;	//绿色值：1
        public byte byBlue;		//蓝色值
        public byte byBlueDefault;//蓝色值默认:255
        public byte byBlueStep;	//蓝色值步长:1
        public byte byGamma;		//伽玛(白平衡)
        public byte byGammaDefault;	//伽玛(白平衡)默认:55
        public byte byGammaStep;	//伽玛(白平衡)步长:1
        public byte byAutoAwb;			//是否使用自动白平衡
        public byte byAwbRed;			//自动白平衡红色值
        public byte byAwbRedDefault;	//自动白平衡红色值默认:79
        public byte byAwbRedStep;		//自动白平衡红色值步长:1

        public byte byAwbGreen;		//自动白平衡绿色值
        public byte byAwbGreenDefault;	//自动白平衡绿色值默认:80
        public byte byAwbGreenStep;	//自动白平衡绿色值步长:1
        public byte byAwBblue;			//自动白平衡蓝色值
        public byte byAwBblueDefault;	//自动白平衡蓝色值默认:100
        public byte byAwBblueStep;		//自动白平衡蓝色值步长:1
        public byte byAutoAgc;			//是否使用自动增益控制
        public byte byAgcLevel;		//增益允许填写范围:0~11,最大增益
        public byte byAgcLevelDefault;	//增益默认值:4
        public byte byAgcLevelStep;	//增益步长:1

        public byte byAutoBlc;				//是否使用自动背光
        public byte byBlcLevel;			//背光级别，数值越大，补偿越大，亮度越高，0为关闭
        public byte byBlcLevelDefault;		//背光默认值
        public byte byBlcLevelStep;		//背光步长:1
        public byte byAutoExposure;		//是否使用自动曝光
        /// <summary>
        /// An int declared after a byte field, so default layout places it on a four-byte boundary
        /// with padding before it.
        /// </summary>
        public int wExpoSuretime;		//曝光时间50,100,200,400
        public byte byShutterFirst;		//快门模式:true优先(可使用快门1~10000)
        public byte byAutoShutter;		//true:自动快门false:手动快门
        /// <summary>
        /// Also an int following two byte fields, so it is aligned to four bytes in the same way.
        /// </summary>
        public int wShutterSpeed;		//手动快门的值(78~1000000us)
        public byte bySlowShutter;		//是否开启慢快门功能
        public byte bySlowShutterLevel;	//夜间慢快门级别0~80
        public byte bySlowShutterLevelDefault;//夜间慢快门级别默认值0
        public byte bySlowShutterLevelStep;	//夜间慢快门级别步长:1
        public byte byAwbAutoMode;          //自动白平衡模式
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] byRes;			//保留
    }
    public struct VIDEO_MOTION_CONFIG
    {
        public byte DetectLevel;						// 灵敏度:0, 1, 2
        public byte DetectOpen;						// 是否开启:0开启 1关闭
        public short AutoClearTime;					// 自动结束时间
        /// <summary>
        /// Output values combine as bits: 3 is 1 | 2, which drives both outputs.
        /// </summary>
        public byte Output;							// 输出联动 0 关 1 输出1 2 输出2 3 输出1、输出2
        public byte Record;							// 录像文件联动
        public byte DetectTest;                       // 侦测测试开启1；关闭0
        /// <summary>
        /// Eighteen ints describe the area here, whereas VIDEOMOTION_CONFIG_NEW uses nine AREA_RECT
        /// entries instead.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)] public int[] DetectArea; 		// 对应于布放区域
        /// <summary>
        /// Uses the TIME_SEGMENT type, not the TIME_SEGMENT_NEW type used by the newer configs.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT[] tSchTable;	//布防时段
    }
    /// <summary>
    /// Six consecutive bytes with no padding.
    /// </summary>
    public struct VIDEO_SIGNAL_CONFIG
    {
        public byte ChannelNo;
        public byte ChannelNum;
        public byte Brightness;
        public byte Hue;
        public byte Saturation;
        public byte Contrast;
    }
    /// <summary>
    /// Three bytes followed by a short: default layout adds one padding byte so AutoClearTime sits
    /// at offset 4, for six bytes in all.
    /// </summary>
    public struct VIDEOLOSE_CONFIG
    {
        public byte DetectOpen;						// 是否开启:0开启 1关闭
        public byte Output;							// 输出联动 0 关 1 输出1 2 输出2 3 输出1、输出2
        public byte Record;							// 录像文件联动
        public short AutoClearTime;					// "自动结束时间",
    }
    public struct VIDEOLOSE_CONFIG_NEW
    {
        public int dwSize;						//结构体大小
        public int DetectOpen;					//视频丢失是否开启
        public ALARM_LINKAGE stAlarmLink;		//报警联动功能
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] reseved; 			//保留
    }
    /// <summary>
    /// MaskOpen is a single byte before an int array, so default layout pads three bytes to place
    /// MaskArea at offset 4.
    /// </summary>
    public struct VIDEOMASK_CONFIG
    {
        public byte MaskOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)] public int[] MaskArea;
    }
    /// <summary>
    /// AA explicitly takes the three bytes after MaskOpen, so MaskArea begins at offset 4.
    /// </summary>
    public struct VIDEOMASK_CONFIG_NEW
    {
        public byte MaskOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] AA; //3bytes
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)] public AREA_RECT[] MaskArea;	//AREA_RECT 对应于布防区域
    }
    /// <summary>
    /// A motion config built from 32-bit fields, with nine rectangles, separate arm and disarm
    /// tables, an alarm linkage block and 128 reserved bytes.
    /// </summary>
    public struct VIDEOMOTION_CONFIG_NEW
    {
        public int dwSize;							///<结构体大小
        public int DetectLevel;						///<移动侦测所控制的灵敏度0高,1中,2低
        public int DetectOpen;						///<移动侦测是否开启
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)] public AREA_RECT[] DetectArea; 			///<对应于布防区域
        //DayOfWeek:0 - 星期天; 1 - 星期一; 2 - 星期二; 3 – 星期三; 4 – 星期四; 5 – 星期五; 6 - 星期六。否则为无效设置
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT_NEW[] tSchTable1;	///<布防时段  24*8
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public TIME_SEGMENT_NEW[] tSchTable2;	///<撤防时段  24*8
        public ALARM_LINKAGE stAlarmLink;				///<报警联动功能
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public byte[] reseved; ///<保留
    }
    /// <summary>
    /// nSize, nVpnOpen and res1 together occupy four bytes before the three 32-byte text buffers.
    /// Those buffer sizes match VPN_SERVER_NAME_LEN, VPN_NAME_LEN and VPN_PASSWD_LEN.
    /// </summary>
    public struct VPN_CONFIG
    {
        public ushort nSize;
        public byte nVpnOpen;
        public byte res1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] szVpnSvr;	// VPN 服务器
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] szUsr;		// VPN 名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] szPsw;		// VPN 密码
        public uint nVpnIp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)] public byte[] res;
    }
    /// <summary>
    /// ssidLen and pswLen are single-byte lengths paired with the 34-byte ssidName and pswText
    /// buffers.
    /// </summary>
    public struct WF_NET_CONFIG
    {
        public int dwSize;
        public short wfOpen;
        public short dhcpOpen;
        public uint ipAddress;
        public uint subMask;
        public uint gateWay;
        public uint dnsIP1;
        public uint dnsIP2;
        /// <summary>
        /// Six bytes, the size of an Ethernet MAC address.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] macAddress;
        public byte ssidLen;
        public byte pswLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 34)] public byte[] ssidName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 34)] public byte[] pswText;
        public int channel;
        public int bps;
        public int type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public byte[] reserve;
    }
    /// <summary>
    /// Backed by byte. Movement and lens commands run from 1 to 21, and for UP through ZOOMSUB each
    /// stop code is its start code plus 29. So YT_UP (1) pairs with YT_UP_STOP (30), and YT_ZOOMSUB
    /// (10) pairs with YT_ZOOMSUB_STOP (39).
    /// </summary>
    public enum YT : byte
    {
        YT_UP = 1,
        YT_DOWN = 2,
        YT_LEFT = 3,
        YT_RIGHT = 4,
        YT_FOCUSADD = 5,
        YT_FOCUSSUB = 6,
        YT_IRISADD = 7,
        YT_IRISSUB = 8,
        YT_ZOOMADD = 9,
        YT_ZOOMSUB = 10,
        YT_AUTOOPEN = 11,
        YT_AUTOCLOSE = 12,
        YT_LAMPOPEN = 13,
        YT_LAMPCLOSE = 14,
        YT_BRUSHOPEN = 15,
        YT_BRUSHCLOSE = 16,
        YT_WATEROPEN = 17,
        YT_WATERCLOSE = 18,
        YT_PRESET = 19,
        YT_CALL = 20,
        YT_STOP = 21,
        YT_UP_STOP = 30,
        YT_DOWN_STOP = 31,
        YT_LEFT_STOP = 32,
        YT_RIGHT_STOP = 33,
        YT_FOCUSADD_STOP = 34,
        YT_FOCUSSUB_STOP = 35,
        YT_IRISADD_STOP = 36,
        YT_IRISSUB_STOP = 37,
        YT_ZOOMADD_STOP = 38,
        YT_ZOOMSUB_STOP = 39
    }
}
