using System;

namespace Peldatro.AudioVideoFormats.AAC
{
	/// <summary>
	/// Заголовок ADTS (7 байт, без CRC), который ставится перед кадром AAC при передаче потока без
	/// отдельного описания кодека (ISO/IEC 13818-7 / 14496-3).
	/// </summary>
	public class ADTSHeader
	{
		/// <summary>
		/// Длина заголовка без CRC.
		/// </summary>
		public const int HeaderLength = 7;

		private readonly AACCore.AudioSpecificConfig config;

		public ADTSHeader(AACCore.AudioSpecificConfig config)
		{
			if (config == null)
				throw new ArgumentNullException(nameof(config));
			this.config = config;
		}

		/// <summary>
		/// Длина кадра AAC, следующего за заголовком (поле frame_length заголовка учитывает и сам заголовок).
		/// </summary>
		public int FrameLength { get; set; }

		public byte[] ToByteArray()
		{
			int profile = (int)config.AudioObjectType - 1;
			int frequencyIndex = AACCore.GetSamplingFrequencyIndexBySamplingFrequency(config.SamplingFrequency);
			int channels = config.ChannelConfiguration;
			int frameLength = FrameLength + HeaderLength;
			if (profile < 0 || profile > 3)
				throw new ArgumentOutOfRangeException(nameof(config.AudioObjectType));
			if (frameLength > 0x1FFF)
				throw new ArgumentOutOfRangeException(nameof(FrameLength));

			byte[] header = new byte[HeaderLength];
			header[0] = 0xFF;                                   // syncword 0xFFF
			header[1] = 0xF1;                                   // MPEG-4, layer 0, без CRC
			header[2] = (byte)((profile << 6) | ((frequencyIndex & 0x0F) << 2) | ((channels >> 2) & 0x01));
			header[3] = (byte)(((channels & 0x03) << 6) | ((frameLength >> 11) & 0x03));
			header[4] = (byte)((frameLength >> 3) & 0xFF);
			header[5] = (byte)(((frameLength & 0x07) << 5) | 0x1F);  // buffer fullness 0x7FF (переменный битрейт)
			header[6] = 0xFC;                                   // один блок raw_data_block
			return header;
		}
	}
}
