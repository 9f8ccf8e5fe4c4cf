/*
 * Defines the bit mask that names video-input sensor settings, plus the shared constants for
 * protocol flags, packet and frame sizes, channel counts and text lengths. Several lengths match
 * fixed array sizes in the config structs; for example, CAM_TITLE_LEN_NEW equals the 64-byte title
 * buffer in VIDEO_CONFIG_NEW.
 */
namespace Peldatro.BSeries.SDK.Definitions
{
    #region 自定义结构体
    /// <summary>
    /// Each member is a distinct bit, combined with | to build the support and setting masks in
    /// VIDEO_IN_SENSOR_S; brightness plus contrast gives 0x5. The enum has no [Flags] attribute, so
    /// ToString shows combined values as plain numbers.
    /// </summary>
    public enum VIDEO_IN_SENSOR_E
    {
        VCT_BRIGHTNESS      = 0x00000001,  //亮度
        VCT_HUE             = 0x00000002,  //色调
        VCT_CONTRAST        = 0x00000004,  //对比度
        VCT_SATURATION      = 0x00000008,  //饱和度
        VCT_SHARPNESS       = 0x00000010 , //锐度
        VCT_RED             = 0x00000020,  //红色偏度
        VCT_GREEN           = 0x00000040,  //绿色偏度
        VCT_BLUE            = 0x00000080,  //蓝色偏度
        VCT_GAMMA           = 0x00000100,  //伽玛(白平衡)
        VCT_AUTOAWB         = 0x00000200,  //自动白平衡
        VCT_AWBRED          = 0x00000400,  //自动白平衡红色值
        VCT_AWBGREEN        = 0x00000800,  //自动白平衡绿色值
        VCT_AWBBLUE         = 0x00001000,  //自动白平衡蓝色值
        VCT_AUTOAGC         = 0x00002000,  //自动增益控制
        VCT_AGCLEVEL        = 0x00004000,  //自动增益控制值
        VCT_AUTOBLC         = 0x00008000,  //自动背光
        VCT_BLCLEVEL        = 0x00010000,  //自动背光级别
        VCT_AUTOEXPOSURE    = 0x00020000,  //自动曝光
        VCT_EXPOSURETIME    = 0x00040000,  //固定曝光时间
        VCT_SHUTTERFIRST    = 0x00080000,  //快门优先
        VCT_AUTOSHUTTER     = 0x00100000,  //自动快门
        VCT_SHUTTERSPEED    = 0x00200000,  //手动快门的值
        VCT_SLOWSHUTTER     = 0x00400000,  //慢快门
        VCT_SLOWSHUTTERLEVEL= 0x00800000,   //慢快门值
        VCT_AUTOAWBMODE     = 0x01000000,   //自动白平衡模式
    }
    # endregion

    # region 自定义常量
    public static class SDKConstants
    {
        public const int HH_MAGIC_FLAG		        = 0x4567;  //协议中用到的协议标识
        public const int HH_EXT_HEAD_FLAG			= 0x6070809; //协议中用到的协议标识
        public const int HH_EXT_TAIL_FLAG			= 0xA0B0C0D; //协议中用到的协议标识
        public const string MP6_MAGIC_FLAG_HHDV     = "HHDV";	//文件头中的标识
        public const string MP6_MAGIC_FLAG_MYAV     = "MYAV";	//文件头中的标识

        public const int COMM_BUFFER_SIZE	    = 12270;
        public const int NET_PACKET_VIDEO_SIZE  = 1024;    //数据码流的每包长度
        public const int NET_PACKET_AUDIO_SIZE  = 1400;    //数据码流的每包长度
        /// <summary>
        /// Equals 1230 times NET_PACKET_VIDEO_SIZE, so a frame of this maximum length spans 1230
        /// packets of 1024 bytes.
        /// </summary>
        public const int HH_MAX_FRAME_LEN	    = 1259520;	//视频帧的最大长度(收发)
        public const int NET_PACKET_UPDATE_SIZE = 1024;		//下载码流的每包长度
        /// <summary>
        /// 65535 is 0xFFFF, the largest ushort value.
        /// </summary>
        public const int SEND_FILE_END_FLAG     = 65536-1;	//向服务器发送文件结束标志　
        public const int DVS_NAME_LEN	= 32;	//视频服务器名称长度
        public const int MAX_PATH		= 260;	//支持全路径长度
        /// <summary>
        /// Matches the four-entry per-channel arrays such as ChRecordCfg in RECORD_CONFIG.
        /// </summary>
        public const int MAX_VIDEO_NUM	= 4;	//支持最大视频通道数
        public const int MAX_AUDIO_NUM  = 4;	//支持最大音频数
        public const int MAX_SENSOR_NUM = 4;	//支持最大传感器通道数
        public const int MAX_RF_SENSOR_NUM = 8;	//支持最大无线传感器通道数
        public const int MAX_OUTPUT_NUM = 4;	//支持最大输出通道数
        public const int MAX_COM_NUM    = 2;	//支持最大COM数
        public const int MAX_USER_NUM   = 5;	//支持最大用户数
        /// <summary>
        /// The title buffer in VIDEO_CONFIG and the name buffer in USER_CONFIG are both 17 bytes,
        /// one more than this and USER_NAME_LEN.
        /// </summary>
        public const int CAM_TITLE_LEN  = 16;	//摄像头标题长度
        public const int CAM_TITLE_LEN_NEW = 64;  //摄像头标题新长度
        public const int USER_NAME_LEN	 = 16;//用户名长度
        public const int USER_PASSWD_LEN = 16;//用户口令长度
        public const int DDNS_NAME_LEN   = 32;//DDNS网址长度
        public const int DDNS_PASS_LEN   = 16;//DDNS密码长度

        public const int DDNS_SERVER_NAME_LEN = 32;//DDNS服务器名称长度
        public const int PPPPOE_NAME_LEN = 32;	//支持PPPoE用户名长度
        public const int PPPPOE_PASSWD_LEN = 16;//支持PPPoE用户密码长度
        public const int VPN_NAME_LEN   = 32;//支持VPN名称长度
        public const int VPN_PASSWD_LEN = 32;//支持VPN密码长度
        public const int VPN_SERVER_NAME_LEN = 32;	//支持VPN服务器名称长度
        public const int YUNTAI_NAME_LEN = 32;			//云台产品名称长度
        public const int MAX_YUNTAI_PROTOCOL_NUM = 36;	//支持最大云台协议数
        public const int MAX_PTZ_PROTOCOL_NUM    = 4;	//支持最大ptz协议数
        public const int MAX_IP_NAME_LEN  = 128;	//IP地址的名字长度
        public const int DOMAIN_NAME_LEN  = 32;	//域名的名字长度
        public const int EMAIL_TITLE_LEN = 32;			//邮件标题名称
    }
    #endregion
}
