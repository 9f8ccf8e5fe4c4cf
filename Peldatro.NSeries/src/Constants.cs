/*
 * Declares enums and a native-layout struct shared by the NSeries camera code. Peldatro.Camera
 * also gets constants for the extensions of firmware update files.
 */
using Peldatro.Camera;
using System;
using System.Runtime.InteropServices;

namespace Peldatro.NSeries
{
    public enum BoolFormat
    {
        YesNo,
        OnOff
    }

    public enum CameraSubtype
    {
        Normal,
        Megapixel,
    }

    /// <summary>
    /// Each member has an explicit number, so reordering the members does not change their values.
    /// </summary>
    public enum ScheduleTypes
    {
        FTPAlarmSend = 0,
        FTPAlarmPeriod = 1,
        SMTPAlarmSend = 2,
        SMTPAlarmPeriod = 3,
        AlarmOutSend = 4,
        AlarmOutTimer = 5,
        HTTPEventAlarmSend = 6,
        RecordAlarmSend = 7,
        RecordRecordSend = 8,
        MemoryAlarmSend = 9,
        MemoryPeriodicalSend = 10,
        LEDAlarmSend = 11,
    }

    internal enum PTZCommandType
    {
        StartMoveCommand,
        StopMoveCommand,        
        ZoomFocusCommand,
        SpeedChangeCommand,
        None
    }

    /// <summary>
    /// Sequential layout with Pack = 1 puts no padding between fields. The struct therefore
    /// occupies 23 bytes: ten single bytes, three arrays of four bytes, and one trailing byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALARM_STATUS_OUTPUT
    {
        public byte year;
        public byte month;
        public byte day;
        public byte week;
        public byte hour;
        public byte minute;
        public byte second;
        public byte statusSensorAlarm;
        public byte statusMotionAlarm;
        public byte statusViLoseAlarm;
        /// <summary>
        /// ByValArray with SizeConst = 4 marshals each array inline as exactly four bytes rather
        /// than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] SensorAlarmRec;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] MotionAlarmRec;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ViLoseAlarmRec;
        public byte statusAlarmOutput;
    }

    /// <summary>
    /// The values are powers of two, so groups combine bitwise. For example, IsN13102Group |
    /// IsNormal gives 17, and None (0) means no group is set.
    /// </summary>
    [Flags]
    internal enum GroupCamera
    {
        None = 0,
        IsN13102Group = 1,
        IsN35110Group = 2,
        IsN37210Group = 4,
        IsN6603Group = 8,
        IsNormal = 16
    }
}

namespace Peldatro.Camera
{
    /// <summary>
    /// Extensions of the files a device is updated from (Camera.UpdateFirmware, CheckFirmwareModel).
    /// </summary>
    public static class Constants
    {
        public const string bin = ".bin";
        public const string img = ".img";
        public const string lang = ".lang";
        public const string bst = ".bst";
    }
}
