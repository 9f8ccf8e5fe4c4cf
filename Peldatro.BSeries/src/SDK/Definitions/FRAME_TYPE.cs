namespace Peldatro.BSeries.SDK.Definitions
{
	public enum FRAME_TYPE : byte
	{
		FRAME_FLAG_A = 0x0D, // A data
		FRAME_FLAG_VI = 0x0E, // I frame
		FRAME_FLAG_VP = 0x0B, 	// P frame
		FRAME_FLAG_VIA = 0x0C	// SPS PPS VI
	}
}
