using System;

namespace Peldatro.AudioVideoFormats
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

		/// <summary>
		/// Samples in one frame of the format; 0 when the format does not say.
		/// </summary>
		public static int UnitSamples(StreamFormat format, IntPtr framePtr, int frameLength = 0, byte[] extraData = null)
		{
			switch (format)
			{
				case StreamFormat.AAC: return AAC.AACCore.GetUnitSamples(framePtr, frameLength, extraData);
				case StreamFormat.PCMA:
				case StreamFormat.PCMU: return G711.G711Core.GetUnitSamples(framePtr, frameLength, extraData);
				default: return 0;
			}
		}

		/// <summary>
		/// Samples in one frame of the format; 0 when the format does not say.
		/// </summary>
		public static int UnitSamples(StreamFormat format, byte[] frameContent, int frameLength = 0, int offset = 0, byte[] extraData = null)
		{
			switch (format)
			{
				case StreamFormat.AAC: return AAC.AACCore.GetUnitSamples(frameContent, frameLength, offset, extraData);
				case StreamFormat.PCMA:
				case StreamFormat.PCMU: return G711.G711Core.GetUnitSamples(frameContent, frameLength, offset, extraData);
				default: return 0;
			}
		}

		/// <summary>
		/// Fills the buffer up to length with silence of the format from offset on and returns the
		/// last byte written; formats without a silent frame leave the buffer and return offset.
		/// </summary>
		public static int FillEmptyFrame(StreamFormat format, byte[] buffer, int length, int offset = -1)
		{
			switch (format)
			{
				case StreamFormat.AAC: return AAC.AACCore.FillEmptyFrame(buffer, length, offset);
				default: return G711.G711Core.FillEmptyFrame(format, buffer, length, offset);
			}
		}
	}
}
