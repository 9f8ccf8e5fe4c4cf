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
        [Name("None")] none = 0,

        /// <summary>
        /// Microphone source.
        /// </summary>
        [Name("Mic")] mic,

        /// <summary>
        /// Line in source.
        /// </summary>
        [Name("LineIn")] linein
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

        [Name("ConnectionErr")] ConnectionErr,

        [Name("Reconnect")] Reconnect,

        [Name("CamDisposed")] CamDisposed,

        [Name("CamRebooting")] CamRebooting,

        [Name("GetVideoStreamErr")] GetVideoStreamErr,

        [Name("Maintenance")] Maintenance,

        [Name("None")] None,

        [Name("NoDevice")] NoDevice,

        [Name("StreamNotFound")] StreamNotFound
    }

    #region hhplaysdk

    #region Enum HHERR_CODE
    /// <summary>
    /// The numbers must match the codes returned by the native SDK, so do not renumber them.
    /// </summary>
    public enum HHERR_CODE
    {
        HHERR_SUCCESS = 0,
        HHERR_FAILURE = 1,
        HHERR_REFUSE_REQ = 2,
        HHERR_USER_FULL = 3,
        HHERR_PREVIEW_FULL = 4,
        HHERR_TASK_FULL = 5,
        HHERR_CHANNEL_NOT_EXIST = 6,
        HHERR_DEVICE_NAME = 7,
        HHERR_IS_TALKING = 8,
        HHERR_QUEUE_FAILUE = 9,
        HHERR_USER_PASSWORD = 10,
        HHERR_SHARE_SOCKET = 11,
        HHERR_RELAY_NOT_OPEN = 12,
        HHERR_RELAY_MULTI_PORT = 13,
        HHERR_VIEWPUSH_CHANNEL_USING = 14,
        HHERR_VIEWPUSH_DECODE_TYPE = 15,
        HHERR_AUTO_LINK_FAILURE = 16,
        HHERR_NOT_LOGON = 17,
        HHERR_IS_SETTING = 18,
        HHERR_COMMAND_FAILURE = 19,
        HHERR_RESTRICT_ID = 20,
        HHERR_INVALID_PARAMETER = 100,
        HHERR_LOGON_FAILURE = 101,
        HHERR_TIME_OUT = 102,
        HHERR_SOCKET_ERR = 103,
        HHERR_NOT_LINKSERVER = 104,
        HHERR_BUFFER_EXTCEED_LIMIT = 105,
        HHERR_LOW_PRIORITY = 106,
        HHERR_BUFFER_SMALL = 107,
        HHERR_IS_BUSY = 108,
        HHERR_UPDATE_FILE = 109,
        HHERR_UPDATE_UNMATCH = 110,
        HHERR_PORT_INUSE = 111,
        HHERR_RELAY_DEVICE_EXIST = 112,
        HHERR_CONNECT_REFUSED = 113,
        HHERR_PROT_NOT_SURPPORT = 114,
        HHERR_FILE_OPEN_ERR = 115,
        HHERR_FILE_SEEK_ERR = 116,
        HHERR_FILE_WRITE_ERR = 117,
        HHERR_FILE_READ_ERR = 118,
        HHERR_FILE_CLOSING = 119,
        /// <summary>
        /// Codes from 996 to 999 are separate from the SDK's codes below 200.
        /// </summary>
        HHERR_DISCONNECT = 996,

        HHERR_UNDER_CENTRAL_CONNECTION_FAILED = 997,
        HHERR_CONNECTION_FAILED = 998,
        HHERR_ABNORMAL = 999,
    };
    #endregion

    #region Enum NET_PROTOCOL_TYPE
    /// <summary>
    /// The members are numbered 0, 1 and 2 by position, so their order must not change.
    /// </summary>
    public enum NET_PROTOCOL_TYPE
    {
        PROTOCOL_TCP,
        PROTOCOL_UDP,
        PROTOCOL_RELAY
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
        HotKeyPressed = 0x0040,

        /// <summary>
        /// Audio and door events use the next bits, up to 0x0400, which leaves room in the short
        /// type.
        /// </summary>
        AudioFrameCaptured = 0x0080,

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
        None = 0,
        Hardware,
        Software
    } 
    #endregion

    #region Enum CheckType
    /// <summary>
    /// Serial port parity modes. None is 0.
    /// </summary>
    public enum CheckType
    {
        None = 0,
        Odd,
        Even,
        Mark,
        Space
    } 
    #endregion

    #endregion

    #endregion

    /// <summary>
    /// The numeric values are explicit and should stay fixed for any stored setting.
    /// </summary>
    public enum DeviceNameDisplayFormat
    {
        IpPort = 0,
        NameOnly = 1,
        IpPortName = 2
    }

    /// <summary>
    /// These have no Name attributes, so GetName falls back to the member names.
    /// </summary>
    public enum RateControl
    {
        CBR,
        VBR,
        CQP
    }
}
