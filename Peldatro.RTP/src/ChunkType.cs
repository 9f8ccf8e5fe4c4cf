namespace Peldatro.RTP
{
	/// <summary>Type of the SDES chunk.</summary>
	internal enum ChunkType
	{
		SDES_CNAME = 1,
		SDES_NAME = 2,
		SDES_EMAIL = 3,
		SDES_PHONE = 4,
		SDES_LOC = 5,
		SDES_TOOL = 6,
		SDES_NOTE = 7,
		SDES_PRIV = 8
	}
}
