/*
 * Audio codec ids, stored as ushort and numbered 0 (NONE) to 8 (AAC).
 */
namespace Peldatro.BSeries.SDK.Definitions
{
	public enum HH_AUDIO_ENCODER : ushort
	{
		HH_AENC_NONE,
		HH_AENC_G726,
		HH_AENC_G722,
		HH_AENC_G711A,
		HH_AENC_ADPCM,
		HH_AENC_MP3,
		HH_AENC_PCM,   //RAW
		HH_AENC_G711U,
		HH_AENC_AAC
	}
}
