/*
 * Plain structures describing per-frame audio encoding and video format fields. The reserved
 * arrays are marshalled inline at fixed lengths of 2 and 7 bytes, so the layout stays fixed.
 */
using System.Runtime.InteropServices;

public struct EXT_FRAME_AUDIO
{
	public ushort nAudioEncodeType;
	public ushort nAudioChannels;
	public ushort nAudioBits;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
	public byte[] szReserve;
	public int nAudioSamples;
	public int nAudioBitrate;
}

public struct EXT_FRAME_VIDEO
{
	public ushort nVideoEncodeType;
	public ushort nVideoWidth;
	public ushort nVideoHeight;
	public byte cPal;
	public byte cTwoFeild;
	public byte nFrameRate;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
	public byte[] szReserve;
}
