using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Head of each B-series frame (12 bytes): 00 00 01, the stream flag (0x0E I, 0x0B P,
    /// 0x0C SPS/PPS + I, 0x0D audio), the byte count and the time stamp.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HV_FRAME_HEAD
    {
        public ushort zeroFlag;
        public byte oneFlag;
        public byte streamFlag;
        public uint nByteNum;
        public uint nTimestamp;
    }

    /// <summary>
    /// Extension head that may follow HV_FRAME_HEAD of a video frame.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _EXT_FRAME_VIDEO_HEAD
    {
        public uint nStartFlag;
        public ushort nVer;
        public ushort nLength;
        public EXT_FRAME_VIDEO szFrameInfo;
        public uint nTimestamp;
        public uint nEndFlag;

        public bool CheckExtFlag()
        {
            return nStartFlag == 0x06070809 && nEndFlag == 0x0A0B0C0D;
        }
    }
}
