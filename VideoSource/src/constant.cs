/*
 * Holds shared numeric constants for the video side: device capacity limits, fixed string and
 * buffer lengths, pan-tilt (YT) command codes with their stop codes, frame-type flags, decoder
 * output formats and a pair of extension head and tail markers. All are compile-time constants, so
 * other assemblies that use them keep the values they were built with until they are rebuilt.
 */
namespace VideoSource
{
    /// <summary>
    /// Abstract and made up only of const members, so it is never instantiated and its values are
    /// read as constant.NAME.
    /// </summary>
    public abstract class constant
    {
        //表示的帧大小
        public const int NET_PACKET_VIDEO_SIZE = 1024;
        //缺省最大路径长度
        public const int MAX_PATH = 260;
        
        //视频输入数
        public const int MAX_VIDEO_NUM = 4;
        //音频输入数
        public const int MAX_AUDIO_NUM = 4;
        //本地输入数
        public const int MAX_SENSOR_NUM = 4;
        //无线输入数
        public const int MAX_RF_SENSOR_NUM = 8;
        //报警输出数
        public const int MAX_OUTPUT_NUM = 4;
        //串口数
        public const int MAX_COM_NUM = 2;
        //最大用户数
        public const int MAX_USER_NUM = 5;
        //最大登录数
        public const int MAX_LOGON_NUM = 10;
        //最大监控路数
        public const int MAX_LINKVIEW_NUM = 16;
        //最大舆图设备数
        public const int MAX_MULTIVIEW_NUM = 60;
        //CMS名字长度
        public const int DVS_NAME_LEN = 32;
        //摄像机名称长度
        public const int CAM_TITLE_LEN = 16;
        //摄像机名称长度
        public const int CAM_TITLE_LEN_NEW = 64;
        //用户名字长度
        public const int USER_NAME_LEN = 16;
        //用户口令长度
        public const int USER_PASSWD_LEN = 16;
        //DDNS名字长度
        public const int DDNS_NAME_LEN = 32;
        //DDNS口令长度
        public const int DDNS_PASS_LEN = 16;
        //DDNS服务器域名长度
        public const int DDNS_SERVER_NAME_LEN = 32;
        //PPPOE名字长度
        public const int PPPPOE_NAME_LEN = 32;
        //PPPOE口令长度
        public const int PPPPOE_PASSWD_LEN = 16;
        //VPN服务器地址长度
        public const int VPN_SERVER_NAME_LEN = 32;
        //VPN名字长度
        public const int VPN_NAME_LEN = 32;
        //VPN口令长度
        public const int VPN_PASSWD_LEN = 32;
        //云台协议名字长度
        public const int YUNTAI_NAME_LEN = 32;
        //最大云台协议数
        public const int MAX_YUNTAI_PROTOCOL_NUM = 36;
        //最大PTZ协议数
        public const int MAX_PTZ_PROTOCOL_NUM = 4;
        //最大IP名字长度
        public const int MAX_IP_NAME_LEN = 128;
        //IP地址的长度
        public const int IP_STR_LEN = 16;
        //域名长度
        public const int DOMAIN_NAME_LEN = 32;
        //Email
        public const int EMAIL_TITLE_LEN = 32;
        //动态域名URL地址长度
        public const int DD_URL_ADDR_LEN = 32;
        //动态域名最大邮件地址数
        public const int DD_MAX_ADDR_NUM = 32;
        //动态域名报警信息
        public const int DD_MAX_ALARMINFO_NUM = 64;
        //控制云台命令
        public const int YT_UP = 1;
        /// <summary>
        /// Movement, focus, iris and zoom commands take codes 1 to 10, each adjusting in one
        /// direction.
        /// </summary>
        public const int YT_DOWN = 2;
        public const int YT_LEFT = 3;
        public  const int YT_RIGHT = 4;
        public  const int YT_FOCUSADD = 5;
        public  const int YT_FOCUSSUB = 6;
        public  const int YT_IRISADD = 7;
        public  const int YT_IRISSUB = 8;
        public  const int YT_ZOOMADD = 9;
        public  const int YT_ZOOMSUB = 10;
        /// <summary>
        /// Codes 11 to 18 come in open/close pairs, with the open code always odd and the close
        /// code the even number after it.
        /// </summary>
        public  const int YT_AUTOOPEN = 11;
        public  const int YT_AUTOCLOSE = 12;
        public  const int YT_LAMPOPEN = 13;
        public  const int YT_LAMPCLOSE = 14;
        public  const int YT_BRUSHOPEN = 15;
        public  const int YT_BRUSHCLOSE = 16;
        public  const int YT_WATEROPEN = 17;
        public  const int YT_WATERCLOSE = 18;
        /// <summary>
        /// Preset and call are the paired codes 19 and 20, and neither has a stop variant.
        /// </summary>
        public  const int YT_PRESET = 19;
        public  const int YT_CALL = 20;
        /// <summary>
        /// YT_STOP (21) is a single general stop, separate from the per-command stop codes 30 to
        /// 39.
        /// </summary>
        public  const int YT_STOP = 21;

        /// <summary>
        /// Each stop code is its start command plus 29, e.g. YT_UP 1 gives YT_UP_STOP 30 and
        /// YT_ZOOMSUB 10 gives YT_ZOOMSUB_STOP 39; only commands 1 to 10 have one.
        /// </summary>
        public  const int YT_UP_STOP = 30;
        public  const int YT_DOWN_STOP = 31;
        public  const int YT_LEFT_STOP = 32;
        public  const int YT_RIGHT_STOP = 33;
        public  const int YT_FOCUSADD_STOP = 34;
        public  const int YT_FOCUSSUB_STOP = 35;
        public  const int YT_IRISADD_STOP = 36;
        public  const int YT_IRISSUB_STOP = 37;
        public  const int YT_ZOOMADD_STOP = 38;
        public  const int YT_ZOOMSUB_STOP = 39;


        //解码标识
        public  const int FRAME_FLAG_VP = 11;	 //纯视频
        /// <summary>
        /// The four frame flags are distinct values from 11 to 14, declared out of numeric order.
        /// </summary>
        public  const int FRAME_FLAG_VI = 14;    //带IP的视频
        public  const int FRAME_FLAG_A = 13;     //纯音频
        public  const int FRAME_FLAG_VIA = 12;	 //视频-音频混合帧

        //Decoder
        public const int HH5KDECODER_YUV_422 = 1;
        /// <summary>
        /// Decoder output formats are numbered 1 to 3.
        /// </summary>
        public const int HH5KDECODER_YUV_420 = 2;
        public const int HH5KDECODER_RGB_024 = 3;

        /// <summary>
        /// The head and tail markers are distinct 32-bit values, so neither can be taken for the
        /// other.
        /// </summary>
        public const int HH_EXT_HEAD_FLAG = 0x06070809;
        public const int HH_EXT_TAIL_FLAG = 0x0A0B0C0D;

    }
}
