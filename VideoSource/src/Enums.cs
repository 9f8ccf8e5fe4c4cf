using System;
using System.ComponentModel;
using Peldatro.AudioVideoFormats;

namespace VideoSource
{
    #region Delegate types

    /// <summary>
    /// Raised if application expected window state is changed to Maximized.
    /// </summary>
    public delegate void AppMaximize();

    /// <summary>
    /// Raised if application expected window state is changed to Minimized.
    /// </summary>
    public delegate void AppMinimize();

    /// <summary>
    /// Raised if the settings of the camera are changed.
    /// </summary>
    public delegate void AppSettingsChanged(object settings);

    #endregion

    #region Classes OptionsType, ServiceOptionsType can define from PeldatroSDK  

    /// <summary>
    /// Audio sources for Peldatro cameras.
    /// </summary>
    public enum AudioSource
    {
        /// <summary>
        /// No sources.
        /// </summary>
        [Browsable(false)]
        [Name("None")] Unknown = 0,

        /// <summary>
        /// Microphone source.
        /// </summary>
        [Name("Mic")] Microphone,

        /// <summary>
        /// Line in source.
        /// </summary>
        [Name("LineIn")] LineIn
    } ;

    #endregion

    #region Enums for DGVMessageBox

    /// <summary>
    /// Connection status.
    /// </summary>
    public enum ConStatus
    {
        /// <summary>
        /// The resource key for each member is taken from its Name attribute through GetName.
        /// </summary>
        [Name("Connected")] Connected = 0,

        [Name("Connecting")] Connecting,

        [Name("VideoLost")] VideoLost,

        [Name("Disconnected")] Disconnected,

        [Name("ConnectionErr")] ConnectionError,

        [Name("Reconnect")] Reconnect,

        [Name("CamDisposed")] Kill,

        [Name("CamRebooting")] Rebooting,

        [Name("GetVideoStreamErr")] Error,

        [Name("Maintenance")] Maintenance,

        [Name("None")] Undefined,

        [Name("NoDevice")] NoDevice,

        [Name("StreamNotFound")] No_StreamON,

        /// <summary>
        /// The camera asked for digest authentication; connecting is not retried.
        /// </summary>
        [Name("DigestAuthenticationRequired")] DigestAuthenticationRequired,

        /// <summary>
        /// The device is being searched for on the network.
        /// </summary>
        [Name("Searching")] Searching
    }

    #region hhplaysdk

    #region Enum HHERR_CODE
    /// <summary>
    /// The numbers must match the codes returned by the native SDK, so do not renumber them.
    /// </summary>
    public enum HHERR_CODE
    {
        HHERR_NOERROR = 0,
        HHNET_COM_ERROR = 1,
        HHERR_NOACCESSRIGHTS = 2,
        HHERR_USER_FULL = 3,
        HHERR_PREVIEW_FULL = 4,
        HHERR_TASK_FULL = 5,
        WRONG_CHANNEL = 6,
        HHERR_DEVICE_NAME = 7,
        HHNETERR_TALK_OTHER_TALK_EXIST = 8,
        HHERR_QUEUE_FAILUE = 9,
        HHERR_SDK_ERR_VERIFYNOPASS = 10,
        HHERR_SHARE_SOCKET = 11,
        HHERR_RELAY_NOT_OPEN = 12,
        HHERR_RELAY_MULTI_PORT = 13,
        HHERR_VIEWPUSH_CHANNEL_USING = 14,
        HHERR_VIEWPUSH_DECODE_TYPE = 15,
        HHERR_AUTO_LINK_FAILURE = 16,
        HHERR_NOT_LOGON = 17,
        HHERR_IS_SETTING = 18,
        NOT_EXIST = 19,
        HHERR_RESTRICT_ID = 20,
        ERR_SDK_PARAM = 100,
        HHERR_LOGON_FAILURE = 101,
        HHERR_TIME_OUT = 102,
        HHERR_SocketWriteErr = 103,
        HHERR_NOT_LINKSERVER = 104,
        HHERR_BUFFER_EXTCEED_LIMIT = 105,
        HHERR_LOW_PRIORITY = 106,
        HHERR_BUFFER_SMALL = 107,
        hherr_code_needpolling = 108,
        HHERR_UPDATE_FILE = 109,
        HHERR_UPDATE_UNMATCH = 110,
        HHERR_PORT_INUSE = 111,
        HHERR_RELAY_DEVICE_EXIST = 112,
        HHERR_CONNECT_REFUSED = 113,
        ERR_NOT_IMPL = 114,
        HHSDK_ERR_MEMORY_CAN_NOT_FOUND = 115,
        HHERR_FILE_SEEK_ERR = 116,
        HHERR_FILE_WRITE_ERR = 117,
        HHERR_FILE_READ_ERR = 118,
        HHERR_FILE_CLOSING = 119,
        /// <summary>
        /// Codes from 996 to 999 are separate from the SDK's codes below 200.
        /// </summary>
        ERROR_NOT_INITILIZATION = 996,

        HHNETERR_OPEN_SUBCENTERFAIL = 997,
        HHNETERR_CONNECTFAIL = 998,
        HHERR_DISPOSEDOBJECT = 999,
    };
    #endregion


    #region Enum ExternalEventType
    /// <summary>
    /// Each member is a separate bit, so several events can be combined in one value. Unknown is 0
    /// and cannot be tested with HasFlag.
    /// </summary>
    [Flags]
    public enum ExternalEventType : short
    {
        /// <summary>
        /// Event type is unknown.
        /// </summary>
        Unknown = 0x0000,     

        /// <summary>
        /// Motion detector triggering was set on.
        /// </summary>
        MotionDetectorTriggeringOn = 0x0001,  

        /// <summary>
        /// Motion detector triggering was set off.
        /// </summary>
        MotionDetectorTriggeringOff = 0x0002, 

        /// <summary>
        /// Sensor triggering was set on.
        /// </summary>
        SensorTriggeringOn = 0x0004, 

        /// <summary>
        /// Sensor triggering was set off.
        /// </summary>
        SensorTriggeringOff = 0x0008,   

        /// <summary>
        /// Duplex audio was set on.
        /// </summary>
        DuplexAudioOn = 0x0010,       

        /// <summary>
        /// Duplex audio was set off.
        /// </summary>
        DuplexAudioOff = 0x0020, 

        /// <summary>
        /// Hot key was pressed.
        /// </summary>
        PinOut = 0x0040,

        /// <summary>
        /// Audio and door events use the next bits, up to 0x0400, which leaves room in the short
        /// type.
        /// </summary>
        AUDIO_RECORD = 0x0080,

        AudioDetectorTriggeringOn = 0x0100,

        AudioDetectorTriggeringOff = 0x0200,

        OpenDoor = 0x0400
    } ;
    #endregion

    #region Enum FlowControl
    /// <summary>
    /// Serial port flow control modes. None is 0.
    /// </summary>
    public enum FlowControl
    {
        NONE = 0,
        HardFlowControl,
        SoftFlowControl
    } 
    #endregion

    #region Enum CheckType
    /// <summary>
    /// Serial port parity modes. None is 0.
    /// </summary>
    public enum CheckType
    {
        NONE = 0,
        ODD,
        EVEN,
        MARK,
        SPACE
    } 
    #endregion

    #endregion

    #endregion

    /// <summary>
    /// The numeric values are explicit and should stay fixed for any stored setting.
    /// </summary>
    public enum DeviceNameDisplayFormat
    {
        IpOnly = 0,
        DeviceNameOnly = 1,
        DeviceWithIpAndName = 2
    }
}
