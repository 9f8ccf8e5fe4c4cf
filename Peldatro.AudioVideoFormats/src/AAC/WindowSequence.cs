/*
 * Byte-backed enum listing four window sequence codes, valued zero to three.
 */
namespace Peldatro.AudioVideoFormats.AAC
{
	internal enum WindowSequence : byte
	{
		ONLY_LONG_SEQUENCE = 0x00,
		LONG_START_SEQUENCE = 0x01,
		EIGHT_SHORT_SEQUENCE = 0x02,
		LONG_STOP_SEQUENCE = 0x03
	};
}
