/*
 * Defines sequential-layout records for marshalling a file header, a fixed per-frame header and
 * extended video and audio frame headers from raw bytes. The extended headers carry start and end
 * markers that CheckExtFlag compares against b900Constant.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class MP6_FILE_HEAD
{
    public UInt32 magicFlag;
    public Byte majorVideoType;
    public Byte minorVideoType;
    public Byte majorAudioType;
    public Byte minorAudioType;

    /// <summary>
    /// The reserved field is marshalled inline as exactly 8 bytes, so MP6_FILE_HEAD occupies 16
    /// bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public byte[] reserved;
};

/// <summary>
/// Pack = 1 removes padding, so this header marshals to 12 contiguous bytes: 2, 1, 1, 4 and 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class HV_FRAME_HEAD
{
    public UInt16 zeroFlag;
    public byte oneFlag;
    public byte streamFlag;
    public UInt32 nByteNum;
    public UInt32 nTimestamp;
};


public struct EXT_FRAME_VIDEO_HEAD
{
    public UInt32 nStartFlag;
    public UInt16 nVer;
    public UInt16 nLength;
    public EXT_FRAME_VIDEO szFrameInfo;
    public UInt32 nTimestamp;
    public UInt32 nEndFlag;
    /// <summary>
    /// Both start and end markers must match before the header is trusted.
    /// </summary>
    public bool CheckExtFlag() { return (nStartFlag == b900Constant.HH_EXT_HEAD_FLAG) && (nEndFlag == b900Constant.HH_EXT_TAIL_FLAG); }
}
/// <summary>
/// This struct mirrors the video extended header field for field, differing only in its payload
/// type.
/// </summary>
public struct EXT_FRAME_AUDIO_HEAD
{
    public UInt32 nStartFlag;
    public UInt16 nVer;
    public UInt16 nLength;
    public EXT_FRAME_AUDIO szFrameInfo;
    public UInt32 nTimestamp;
    public UInt32 nEndFlag;
    public bool CheckExtFlag() { return (nStartFlag == b900Constant.HH_EXT_HEAD_FLAG) && (nEndFlag == b900Constant.HH_EXT_TAIL_FLAG); }
}
