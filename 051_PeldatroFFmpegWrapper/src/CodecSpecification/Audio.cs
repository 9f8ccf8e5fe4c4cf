namespace Peldatro.FFmpegWrapper.CodecSpecification
{
	/// <summary>
	/// Values are the MPEG-4 audio object type numbers; explicit assignments skip unassigned codes,
	/// so members after each jump continue from the new base.
	/// </summary>
	public abstract class Audio
	{
		public enum MPEG_4_AudioObjectType
		{
			NULL,
			AAC_MAIN,
			AAC_LC,
			AAC_SSR,
			AAC_LTP,
			SBR,
			AAC_SCALABLE,
			TWINVQ,
			CELP=8,
			HVXC,
			TTSI=12,
			MAINSYNTH,
			WAVESYNTH,
			MIDI,
			SAFX,
			ER_AAC_LC,
			ER_AAC_LTP=19,
			ER_AAC_SCALABLE,
			ER_TWINVQ,
			ER_BSAC,
			ER_AAC_LD,
			ER_CELP,
			ER_HVXC,
			ER_HILN,
			ER_PARAM,
			SSC,
			PS,
			SURROUND,
			ESCAPE,
			L1,
			L2,
			L3,
			DST,
			ALS,
			SLS,
			SLS_NON_CORE,
			ER_AAC_ELD,
			SMR_SIMPLE,
			SMR_MAIN,
			USAC_NOSBR,
			SAOC,
			LD_SURROUND,
			USAC,
		};
	}
}
