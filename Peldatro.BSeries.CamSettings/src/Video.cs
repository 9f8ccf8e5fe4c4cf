/*
 * Describes motion-detection and video-signal settings as sequential structures for native
 * marshaling.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Конфигурация движений видео
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIDEO_MOTION_CONFIG
    {
        public byte DetectLevel;
        public byte DetectOpen;
        public Int16 AutoClearTime;
        public byte Output;
        public byte Record;
        public byte DetectTest;
        /// <summary>
        /// Starts at offset 8 because the five bytes and the Int16 above fill offsets 0 to 6, and
        /// one padding byte aligns this 18-int, 72-byte inline array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public int[] DetectArea;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT[] tSchTable;
    } 
    
    /// <summary>
    /// Конфигурация видео
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIDEO_SIGNAL_CONFIG
    {
        /// <summary>
        /// Six single-byte fields, so this structure is six bytes with no padding.
        /// </summary>
        public byte ChannelNo;
        public byte ChannelNum;
        public byte Brightness;
        public byte Hue;
        public byte Saturation;
        public byte Contrast;
    } 
}
