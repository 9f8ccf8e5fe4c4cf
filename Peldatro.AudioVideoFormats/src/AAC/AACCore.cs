/*
 * Reads and writes the AAC structures that sit around the audio payload. AudioSpecificConfig extra
 * data is decoded bit by bit into AudioSpecificConfig, and a minimal one can be encoded back. Raw
 * data blocks are walked element by element until an ID_END element. Every reader and writer moves
 * a bit position through ByteController, passed by ref from call to call, so each parser consumes
 * its own fields and hands the next one the following bit; most values read are discarded, so the
 * walk mainly advances the position. FillEmptyFrame works the other way: it overwrites a frame's
 * ID_END with fill elements that pad the frame to a given byte length, then writes a new ID_END at
 * the end.
 */
using System;
using System.Linq;

namespace Peldatro.AudioVideoFormats.AAC
{
	using MPEG_4_AudioObjectType = Audio.MPEG_4_AudioObjectType;

	/// <summary>
	/// Holds only static helpers and nested types; the protected constructor allows derivation, but
	/// no member keeps instance state.
	/// </summary>
	public abstract class AACCore
	{
		/// <summary>
		/// Upper bound on the number of long-window LTP used flags that ltp_data reads, whatever
		/// max_sfb says.
		/// </summary>
		public const ushort MAX_LTP_LONG_SFB = 40;
		/// <summary>
		/// Sample count that both GetUnitSamples overloads report for every frame.
		/// </summary>
		public const int SAMPLES_PER_FRAME = 1024;

		/// <summary>
		/// Counts each frame as SAMPLES_PER_FRAME samples; the pointer, length and extra data have
		/// no effect on the result.
		/// </summary>
		public static int GetUnitSamples(IntPtr framePtr, int frameLength = 0, byte[] extraData = null)
		{
			return SAMPLES_PER_FRAME;
		}

		/// <summary>
		/// Same result as the pointer overload: SAMPLES_PER_FRAME for any input.
		/// </summary>
		public static int GetUnitSamples(byte[] frameContent, int frameLength = 0, int offset = 0, byte[] extraData = null)
		{
			return SAMPLES_PER_FRAME;
		}

		private static uint adif_id_pattern = (uint)FourCC.MmioStringToFOURCC("FIDA", 0);

		/// <summary>
		/// Pads buffer to byteTotal bytes with fill elements and ends it with ID_END. With
		/// byteOffset -1, writing starts at bit 0; otherwise the existing ID_END is searched for
		/// near byteOffset and writing restarts at its first bit, so the frame's earlier elements
		/// are kept. Example: byteOffset -1 and byteTotal 10 give 77 bits to fill, one 71-bit fill
		/// element, ID_END at bit 71, six zero bits, and a result of 80 / 8 - 1 = 9.
		/// </summary>
		public static int FillEmptyFrame(byte[] buffer, int byteTotal, int byteOffset = -1)
		{
			int bitOffset = 0;
			int restBitsCount;
			if (byteOffset == -1)
			{
				byteOffset = 0;
			}
			else
			{
				if (byteOffset > 0)
				{
					bitOffset = byteOffset * 8;
				}
				// Tests each 3-bit window of this byte, starting with its last three bits (pos 5)
				// and moving toward the top bit, so the rightmost ID_END pattern in the byte wins.
				var chr = buffer[byteOffset];
				var pos = 5;
				for (; pos >= 0; pos--)
				{
					if ((byte)((byte)(chr << pos) >> 5) == (byte)SyntacticElementsIds.ID_END)
						break;
				}
				// When the byte holds no ID_END, the pattern may straddle the byte boundary. chr
				// is rebuilt from the low 6 bits of the previous byte and the top 2 bits of this
				// one, so a match at pos lies pos + 2 bits into the previous byte; hence the 8-bit
				// step back and the +2.
				if (pos == -1 && byteOffset > 0)
				{
					chr = (byte)((byte)(buffer[byteOffset - 1] << 2) | (byte)(buffer[byteOffset] >> 6));
					pos = 5;
					for (; pos >= 0; pos--)
					{
						if ((byte)((byte)(chr << pos) >> 5) == (byte)SyntacticElementsIds.ID_END)
							break;
					}
					bitOffset -= 8;
					pos += 2;
				}
				// pos stays -1 here only when byteOffset is 0 and nothing matched; the fill then
				// starts from bit 0.
				if (pos == -1)
				{
					bitOffset = 0;
				}
				else
				{
					// The located ID_END is masked out so the fill elements can be written over
					// its three bits.
					bitOffset += pos;
					ClearBits(buffer, bitOffset, 3);
				}
			}

			// Three bits are held back for the closing ID_END; restBitsCount stays equal to
			// byteTotal * 8 - bitOffset - 3 through the loop.
			restBitsCount = byteTotal * 8 - bitOffset - 3;
			// Each pass writes one fill element sized to the remaining bits. The loop stops once
			// 16 or fewer bits remain, or when create_fill_element reports that fewer than 24 bits
			// were left in the buffer.
			while (restBitsCount > 16)
			{
				var filledBitsCount = create_fill_element(buffer, ref bitOffset, restBitsCount);
				if (filledBitsCount == 0)
					break;

				restBitsCount -= filledBitsCount;
			}

			// The last byte is zeroed before ID_END and the trailing zero bits are written, so the
			// padding ends in zero bits.
			buffer[byteTotal - 1] = 0;
			ByteController.WriteBits((byte)SyntacticElementsIds.ID_END, buffer, ref bitOffset, 3);
			if (restBitsCount > 0)
			{
				ByteController.WriteBits(0, buffer, ref bitOffset, restBitsCount);
			}
			// Since restBitsCount tracks the distance to the end, bitOffset finishes at byteTotal
			// * 8 whenever that count started non-negative, making the result byteTotal - 1, the
			// index of the last byte.
			return (bitOffset / 8 - 1);
		}

		/// <summary>
		/// Masks indexed by [bit position within the byte, number of bits]; only ClearBits reads
		/// them.
		/// </summary>
		private static readonly byte[,] operand = new byte[,] 
		{
			{ 0x00, 0x7F, 0x3F, 0x1F, 0x0F, 0x07, 0x03, 0x01, 0x00 },       // 00
			{ 0x00, 0xBF, 0x9F, 0x8F, 0x87, 0x83, 0x81, 0x80, 0x00 },       // 10
			{ 0x00, 0xDF, 0xCF, 0xC7, 0xC3, 0xC1, 0xC0, 0x00, 0x00 },       // 20
			{ 0x00, 0xEF, 0xE7, 0xE3, 0xE1, 0xE0, 0x00, 0x00, 0x00 },       // 30
			{ 0x00, 0xF7, 0xF3, 0xF1, 0xF0, 0x00, 0x00, 0x00, 0x00 },       // 40
			{ 0x00, 0xFB, 0xF9, 0xF8, 0x00, 0x00, 0x00, 0x00, 0x00 },       // 50		
			{ 0x00, 0xFD, 0xFC, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 },       // 60
			{ 0x00, 0xFE, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 },       // 70
		};

		/// <summary>
		/// ANDs each touched byte with the operand mask for the start position inside that byte and
		/// the bits handled there, each step covering at most the bits left in the current byte.
		/// Example: offset 13 with totalCount 5 handles 3 bits at position 5 of byte 1, then 2 bits
		/// at position 0 of byte 2. For non-negative offsets, both branches of bytePos give offset
		/// / 8.
		/// </summary>
		private static void ClearBits(byte[] buffer, int offset, int totalCount)
		{
			while (totalCount > 0)
			{
				var subPos = offset % 8;
				var bytePos = subPos == 0 ? offset / 8 : ((int)Math.Ceiling(offset / 8.0) - 1);
				var bitCount = Math.Min(totalCount, 8 - subPos);
				buffer[bytePos] &= operand[subPos, bitCount];

				totalCount -= bitCount;
				offset += bitCount;
			}
		}

		protected AACCore()
		{

		}

		/// <summary>
		/// http://wiki.multimedia.cx/index.php?title=MPEG-4_Audio
		/// http://www.hydrogenaud.io/forums/index.php?showtopic=85125&st=0&p=710637
		/// http://www.hydrogenaud.io/forums/index.php?showtopic=85125&st=40
		/// </summary>
		public class AudioSpecificConfig
		{
			/// <summary>
			/// Тип аудиообъекта.
			/// </summary>
			public MPEG_4_AudioObjectType AudioObjectType { get; set; }
			/// <summary>
			/// Частота дискретизации.
			/// </summary>
			public int SamplingFrequency { get; set; }
			/// <summary>
			/// Индекс частоты дискретизации.
			/// </summary>
			public int SamplingFrequencyIndex { get; set; }
			/// <summary>
			/// Код конфигурации канала.
			/// </summary>
			public short ChannelConfiguration { get; set; }
			/// <summary>
			/// SBR present flag.
			/// </summary>
			public int SbrPresentFlag { get; set; }
			/// <summary>
			/// Индекс частоты дискретизации в расширении.
			/// </summary>
			public int ExtensionSamplingFrequencyIndex { get; set; }
			/// <summary>
			/// Частота дискретизации в расширении.
			/// </summary>
			public int ExtensionSamplingFrequency { get; set; }
			/// <summary>
			/// Тип аудиообъекта в расширении.
			/// </summary>
			public MPEG_4_AudioObjectType ExtensionAudioObjectType { get; set; }
			/// <summary>
			/// An indicator to support variable frame length. When frameLengthFlag = 0 the core codec uses a framelength of 1024 spectral coefficients and a window length of 2048 coefficients with 50% overlap. When frameLengthFlag = 1 the core codec uses a framelength of 960 coefficients and a window length of 1920 coefficients (also with 50% overlap).
			/// </summary>
			public bool FrameLengthFlag { get; set; }
			/// <summary>
			/// When dependsOnCoder = 1 this element indicates the delay time complement to the core codec signal.
			/// </summary>
			public int CoreCoderDelay { get; set; }
			/// <summary>
			/// An indicator whether this is a codec or non-codec based audio object type.
			/// </summary>
			public int DependsOnCoreCoder { get; set; }
			/// <summary>
			/// Indicates what kind of extension is present. For AOT 1..17 or 19..23 the flag shall be false (0).
			/// </summary>
			public bool ExtensionFlag { get; set; }
			/// <summary>
			/// Номер слоя.
			/// </summary>
			public int LayerNr { get; set; }
			/// <summary>
			/// Кол-во under-frames on each AAC core coder frame.
			/// </summary>
			public int NumOfSubFrame { get; set; }
			/// <summary>
			/// Длина AAC frame
			/// </summary>
			public int LayerLength { get; set; }
			public bool AacSectionDataResilienceFlag { get; set; }
			public bool AacScalefactorDataResilienceFlag { get; set; }
			public bool AacSpectralDataResilienceFlag { get; set; }
			public bool ExtensionFlag3 { get; set; }



			/// <summary>
			/// Both object types start as NULL. Parse replaces AudioObjectType, and
			/// ExtensionAudioObjectType stays NULL unless an SBR object type is read.
			/// </summary>
			public AudioSpecificConfig() 
			{
				AudioObjectType = ExtensionAudioObjectType = MPEG_4_AudioObjectType.NULL;
			}



			/// <summary>
			/// Reads an AudioSpecificConfig starting at bit offset and leaves offset on the first
			/// bit after the fields it understood. Example: bytes 0x12 0x10 give object type 2,
			/// frequency index 4 (44100), channel configuration 2 and three zero GA flags,
			/// consuming all 16 bits.
			/// </summary>
			public void Parse(byte[] data, ref int offset)
			{
				AudioObjectType = AACCore.GetAudioObjectType(data, ref offset);
				SamplingFrequencyIndex = (int)ByteController.ReadBits(data, ref offset, 4);
				// Index 15 means the rate follows as a 24-bit value; indexes 13 and 14 map to -1
				// through the lookup.
				if (SamplingFrequencyIndex == 0x0F)
				{
					SamplingFrequency = (int)ByteController.ReadBits(data, ref offset, 24);
				}
				else
				{
					SamplingFrequency = AACCore.GetSamplingFrequencyBySamplingFrequencyIndex(SamplingFrequencyIndex);
				}
				ChannelConfiguration = (short)ByteController.ReadBits(data, ref offset, 4);
				// -1 records that the SBR flag was not signalled; only an SBR object type sets it
				// to 1 here.
				SbrPresentFlag = -1;
				// With SBR as the outer type, the extension rate is read and a second object type
				// follows. That second type becomes AudioObjectType and drives the GA-specific
				// parsing below.
				if (AudioObjectType == MPEG_4_AudioObjectType.SBR)
				{
					ExtensionAudioObjectType = AudioObjectType;
					SbrPresentFlag = 1;
					ExtensionSamplingFrequencyIndex = (int)ByteController.ReadBits(data, ref offset, 4);
					if (ExtensionSamplingFrequencyIndex == 0x0f)
					{
						ExtensionSamplingFrequency = (int)ByteController.ReadBits(data, ref offset, 24);
					}
					else
					{
						ExtensionSamplingFrequency = AACCore.GetSamplingFrequencyBySamplingFrequencyIndex(ExtensionSamplingFrequencyIndex);
					}
					AudioObjectType = AACCore.GetAudioObjectType(data, ref offset);
				}
				// Only the listed object types carry a GASpecificConfig; for any other type,
				// parsing stops after the channel configuration.
				switch (AudioObjectType)
				{
					case MPEG_4_AudioObjectType.AAC_MAIN:
					case MPEG_4_AudioObjectType.AAC_LC:
					case MPEG_4_AudioObjectType.AAC_SSR:
					case MPEG_4_AudioObjectType.AAC_LTP:
					case MPEG_4_AudioObjectType.AAC_SCALABLE:
					case MPEG_4_AudioObjectType.TWINVQ:
					case MPEG_4_AudioObjectType.ER_AAC_LC:
					case MPEG_4_AudioObjectType.ER_AAC_LTP:
					case MPEG_4_AudioObjectType.ER_AAC_SCALABLE:
					case MPEG_4_AudioObjectType.ER_TWINVQ:
					case MPEG_4_AudioObjectType.ER_BSAC:
					case MPEG_4_AudioObjectType.ER_AAC_LD:
					GASpecificConfigParse(data, ref offset);
					break;
				}

			}

			/// <summary>
			/// Reads the GASpecificConfig fields in stream order. Which optional fields are present
			/// depends on AudioObjectType, so this must run after the final object type is known.
			/// </summary>
			private void GASpecificConfigParse(byte[] data, ref int offset)
			{
				FrameLengthFlag = (byte)ByteController.ReadBits(data, ref offset, 1) == 1;
				DependsOnCoreCoder = (int)ByteController.ReadBits(data, ref offset, 1);
				// The 14-bit delay is present only when the core coder flag is set; otherwise
				// CoreCoderDelay keeps the value it already had.
				if (DependsOnCoreCoder > 0)
				{
					CoreCoderDelay = (int)ByteController.ReadBits(data, ref offset, 14);
				}
				ExtensionFlag = (byte)ByteController.ReadBits(data, ref offset, 1) == 1;
				if ((AudioObjectType == MPEG_4_AudioObjectType.AAC_SCALABLE) || (AudioObjectType == MPEG_4_AudioObjectType.ER_AAC_SCALABLE))
				{
					LayerNr = (int)ByteController.ReadBits(data, ref offset, 3);
				}
				// ER_BSAC and the ER AAC types read different extension fields; other types go
				// straight to ExtensionFlag3.
				if (ExtensionFlag)
				{
					switch (AudioObjectType)
					{
						case MPEG_4_AudioObjectType.ER_BSAC:
							NumOfSubFrame = (int)ByteController.ReadBits(data, ref offset, 5);
							LayerLength = (int)ByteController.ReadBits(data, ref offset, 11);
							break;
						case MPEG_4_AudioObjectType.ER_AAC_LC:
						case MPEG_4_AudioObjectType.ER_AAC_LTP:
						case MPEG_4_AudioObjectType.ER_AAC_SCALABLE:
						case MPEG_4_AudioObjectType.ER_AAC_LD:
							AacSectionDataResilienceFlag = (byte)ByteController.ReadBits(data, ref offset, 1) == 1;
							AacScalefactorDataResilienceFlag = (byte)ByteController.ReadBits(data, ref offset, 1) == 1;
							AacSpectralDataResilienceFlag = (byte)ByteController.ReadBits(data, ref offset, 1) == 1;
							break;
					}
					ExtensionFlag3 = (byte)ByteController.ReadBits(data, ref offset, 1) == 1;
				}
			}
		}

		/// <summary>
		/// Extension payload types; among them, only EXT_FILL and EXT_FILL_DATA get distinct
		/// handling from the payload parser and writer.
		/// </summary>
		private enum ExtensionPayloadType : byte
		{
			EXT_FILL = 0x00,
			EXT_FILL_DATA = 0x01,
			EXT_DATA_ELEMENT = 0x02,
			EXT_DYNAMIC_RANGE = 0x0B,
			EXT_SBR_DATA = 0x0D,
			EXT_SBR_DATA_CRC = 0x0E,
		}

		/// <summary>
		/// Parses a whole AudioSpecificConfig from bit 0 of extradata; any bits after the parsed
		/// fields are ignored.
		/// </summary>
		public static AudioSpecificConfig ParseExtraData(byte[] extradata)
		{
			AudioSpecificConfig extradataConfig = new AudioSpecificConfig();
			int offset = 0;
			extradataConfig.Parse(extradata, ref offset);
			return extradataConfig;
		}

		/// <summary>
		/// Encodes config as a minimal AudioSpecificConfig: object type, rate, channel
		/// configuration and three zero GA flags, with no SBR or extension fields for any type. The
		/// worst case is 5 + 6 + 4 + 24 + 4 + 3 = 46 bits, so the 10-byte scratch buffer suffices
		/// before trimming. Example: type 2, 44100 Hz and configuration 2 give 16 bits with index
		/// 4, the bytes 0x12 0x10.
		/// </summary>
		public static byte[] CreateExtraData(AudioSpecificConfig config)
		{
			byte[] buffer = new byte[10];
			int bitOffset = 0;
			int profile = (int)config.AudioObjectType;
			int objectTypeExtension = 0;
			// Types above 31 use the escape: 31 in five bits, then the type minus 32 in six bits,
			// mirroring GetAudioObjectType.
			if (profile > 0x1F)
			{
				objectTypeExtension = profile - 0x20;
				profile = 0x1f;
			}
			ByteController.WriteBits(profile, buffer, ref bitOffset, 5);
			if (profile == 0x1f)
			{
				ByteController.WriteBits(objectTypeExtension, buffer, ref bitOffset, 6);
			}
			int samplingFrequency = config.SamplingFrequency;
			int samplingFrequencyIndex = GetSamplingFrequencyIndexBySamplingFrequency(samplingFrequency);
			// A rate with no table index is written explicitly after the escape index 15.
			if (samplingFrequencyIndex != -1)
			{
				ByteController.WriteBits(samplingFrequencyIndex, buffer, ref bitOffset, 4);
			}
			else
			{
				ByteController.WriteBits(0xF, buffer, ref bitOffset, 4);
				ByteController.WriteBits(samplingFrequency, buffer, ref bitOffset, 24);
			}
			ByteController.WriteBits(config.ChannelConfiguration, buffer, ref bitOffset, 4);
			ByteController.WriteBits(0, buffer, ref bitOffset, 1);  //ga_specific_config FrameLengthFlag
			ByteController.WriteBits(0, buffer, ref bitOffset, 1);  //ga_specific_config dependsOnCoreCoder 
			ByteController.WriteBits(0, buffer, ref bitOffset, 1);  //ga_specific_config extensionFlag
			// Trims the buffer to the bits written, rounded up to whole bytes: 16 bits keep 2
			// bytes, 46 keep 6.
			Array.Resize(ref buffer, (int)Math.Ceiling(bitOffset / 8.0));

			return buffer;
		}

		/// <summary>
		/// Five-bit object type with escape: the value 31 means the real type is 32 plus the next
		/// six bits, so 31 followed by 3 gives 35.
		/// </summary>
		private static MPEG_4_AudioObjectType GetAudioObjectType(byte[] buffer, ref int offset)
		{
			int type = (int)ByteController.ReadBits(buffer, ref offset, 5);
			if (type == 0x1F)
			{
				type = 0x20 + (int)ByteController.ReadBits(buffer, ref offset, 6);
			}
			return (MPEG_4_AudioObjectType)type;
		}

		/// <summary>
		/// Maps the 4-bit sampling frequency index to Hz; indexes 13 and up, including the escape
		/// 15, give -1.
		/// </summary>
		public static int GetSamplingFrequencyBySamplingFrequencyIndex( int samplingFrequencyIndex)
		{
			switch (samplingFrequencyIndex)
			{
				case 0:
					return 96000;
				case 1:
					return 88200;
				case 2:
					return 64000;
				case 3:
					return 48000;
				case 4:
					return 44100;
				case 5:
					return 32000;
				case 6:
					return 24000;
				case 7:
					return 22050;
				case 8:
					return 16000;
				case 9:
					return 12000;
				case 10:
					return 11025;
				case 11:
					return 8000;
				case 12:
					return 7350;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Inverse of the index lookup; any rate not in the table gives -1, which CreateExtraData
		/// turns into an explicit 24-bit rate.
		/// </summary>
		public static int GetSamplingFrequencyIndexBySamplingFrequency(int samplingFrequency)
		{
			switch (samplingFrequency)
			{
				case 96000:
					return 0;
				case 88200:
					return 1;
				case 64000:
					return 2;
				case 48000:
					return 3;
				case 44100:
					return 4;
				case 32000:
					return 5;
				case 24000:
					return 6;
				case 22050:
					return 7;
				case 16000:
					return 8;
				case 12000:
					return 9;
				case 11025:
					return 10;
				case 8000:
					return 11;
				case 7350:
					return 12;
			}
			return -1;
		}

		/// <summary>
		/// ISO/IEC 14496-3-2005: 1.6.2.1
		/// </summary>
		public static void ParseFrame(byte[] frame, int frameLength, object codecSpecific, int startIndex = 0)
		{
			// codecSpecific may be a parsed config or raw extra data bytes. Anything else leaves
			// the config null, and ics_info reads its AudioObjectType once a predictor or LTP flag
			// bit is set.
			AudioSpecificConfig extradataConfig = null;
			if (codecSpecific is AudioSpecificConfig)
			{
				extradataConfig = codecSpecific as AudioSpecificConfig;
			}
			else if (codecSpecific is byte[])
			{
				extradataConfig = ParseExtraData((byte[])codecSpecific);
			}
			int bitCount = 0;
			// Walks raw data blocks back to back, counting bits from startIndex. Each call moves
			// bitCount past one block's ID_END and byte padding, so the loop ends once the frame's
			// bit length is reached.
			while (bitCount < frameLength * 8)
			{
				raw_data_block(frame, startIndex, ref bitCount, extradataConfig);
			}
		}

		/// <summary>
		/// Reads an ADIF header, then pads the bit position to the next byte boundary, measured
		/// from where the header began.
		/// </summary>
		private static void adif_sequence(byte[] buffer, ref int byteOffset, ref int bitOffset)
		{
			int prevPos = bitOffset;

			adif_header(buffer, ref byteOffset, ref bitOffset);

			bitOffset = byte_alignment(prevPos, bitOffset);
		}

		/// <summary>
		/// Steps over the ADIF header fields, keeping only the bitstream type and the program
		/// config element count, which control what follows. The 4-byte identifier goes through
		/// ReadBytes with byteOffset by ref, and the later fields are read through bitOffset.
		/// </summary>
		private static void adif_header(byte[] buffer, ref int byteOffset, ref int bitOffset)
		{
			ByteController.ReadBytes(buffer, ref byteOffset, 4);
			if (ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
			{
				byte[] buf = new byte[9];
				for (int i = 0; i < buf.Length; i++)
				{
					buf[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
				}
			}
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			byte bitrate_type = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 23);
			byte num_program_config_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);

			// The 20-bit field is present only when the bitstream type bit is 0.
			if (bitrate_type == 0)
			{
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 20);
			}
			// The count field holds the number of program config elements minus one, so the loop
			// runs count + 1 times.
			for (int i = 0; i <= num_program_config_elements; i++)
			{
				program_config_element(buffer, byteOffset, ref bitOffset);
			}
		}

		private static void raw_data_stream(byte[] buffer, ref int byteOffset, ref int bitOffset)
		{
			//ISO/IEC 14496-3-2005(E); page 15;
		}

		/// <summary>
		/// Reads 3-bit element ids and hands each one to its element parser until ID_END. It then
		/// pads the position to a byte boundary measured from the block's starting bit, so
		/// consecutive blocks in ParseFrame each begin byte-aligned.
		/// </summary>
		public static void raw_data_block(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
		{
			//ISO/IEC 14496-3-2005(E); page 16;
			int prevOffset = bitOffset;
			while (true)
			{
				// Fewer than 3 bits left, counting the position as byteOffset * 8 + bitOffset,
				// means no ID_END can follow, so a truncated block raises InvalidDataException
				// instead of reading past the buffer.
				if ((long)byteOffset * 8 + bitOffset + 3 > (long)buffer.Length * 8)
				{
					throw new System.IO.InvalidDataException("AAC raw data block ends without ID_END element.");
				}
				byte syn_ele = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3/*3bit*/);
				SyntacticElementsIds id_syn_ele = (SyntacticElementsIds)syn_ele;
				switch (id_syn_ele)
				{
					case SyntacticElementsIds.ID_SCE:
						single_channel_element(buffer, byteOffset, ref bitOffset, coderConfig);
						break;
					case SyntacticElementsIds.ID_CCE:
						coupling_channel_element(buffer, byteOffset, ref bitOffset, coderConfig);
						break;
					case SyntacticElementsIds.ID_LFE:
						lfe_channel_element(buffer, byteOffset, ref bitOffset, coderConfig);
						break;
					case SyntacticElementsIds.ID_DSE:
						data_stream_element(buffer, byteOffset, ref bitOffset);
						break;
					case SyntacticElementsIds.ID_PCE:
						program_config_element(buffer, byteOffset, ref bitOffset);
						break;
					case SyntacticElementsIds.ID_FIL:
						parse_fill_element(buffer, byteOffset, ref bitOffset);
						break;
				}

				// This check comes after the switch, so ID_END has consumed its 3 bits before the
				// loop ends.
				if (syn_ele == (byte)SyntacticElementsIds.ID_END)
					break;
			}
			bitOffset = byte_alignment(prevOffset, bitOffset);
			prevOffset = bitOffset;
		}

		/// <summary>
		/// Reads a program config element field by field: tag, object type and rate index, the
		/// element counts, optional mixdown fields, then one tag entry per counted element. The
		/// count widths cap the front, side, back and coupling lists at 15 entries, LFE at 3 and
		/// associated data at 7.
		/// </summary>
		private static void program_config_element(byte[] buffer, int byteOffset, ref int bitOffset)
		{
			//ISO/IEC 14496-3-2005(E); page 32;
			// выравнивание относительно начала буфера (блоки данных начинаются с границы байта)
			var prevOffset = 0;
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2);
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			byte num_front_channel_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			byte num_side_channel_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			byte num_back_channel_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			byte num_lfe_channel_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2);
			byte num_assoc_data_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3);
			byte num_valid_cc_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			// Each of the three mixdown flags, when set, is followed by its own fields: 4 bits, 4
			// bits, then 2 + 1 bits.
			if (ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
			{
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			if (ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
			{
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			if (ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
			{
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2/*2bit*/);
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			}
			bool[] front_element_is_cpe = new bool[num_front_channel_elements];
			byte[] front_element_tag_select = new byte[num_front_channel_elements];
			for (int i = 0; i < num_front_channel_elements; i++)
			{
				front_element_is_cpe[i] = ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1)) == 1;
				front_element_tag_select[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			bool[] side_element_is_cpe = new bool[num_side_channel_elements];
			byte[] side_element_tag_select = new byte[num_side_channel_elements];
			for (int i = 0; i < num_side_channel_elements; i++)
			{
				side_element_is_cpe[i] = ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1)) == 1;
				side_element_tag_select[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			bool[] back_element_is_cpe = new bool[num_back_channel_elements];
			byte[] back_element_tag_select = new byte[num_back_channel_elements];
			for (int i = 0; i < num_back_channel_elements; i++)
			{
				back_element_is_cpe[i] = ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1)) == 1;
				back_element_tag_select[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			byte[] lfe_element_tag_select = new byte[num_lfe_channel_elements];
			for (int i = 0; i < num_lfe_channel_elements; i++)
			{
				lfe_element_tag_select[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			byte[] assoc_data_element_tag_select = new byte[num_assoc_data_elements];
			for (int i = 0; i < num_assoc_data_elements; i++)
			{
				assoc_data_element_tag_select[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			bool[] cc_element_is_ind_sw = new bool[num_valid_cc_elements];
			byte[] valid_cc_element_tag_select = new byte[num_valid_cc_elements];
			for (int i = 0; i < num_valid_cc_elements; i++)
			{
				cc_element_is_ind_sw[i] = ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1)) == 1;
				valid_cc_element_tag_select[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			}
			// The comment field starts on a byte boundary; with prevOffset 0, bitOffset itself is
			// rounded up to a multiple of 8, for example 45 to 48.
			bitOffset = byte_alignment(prevOffset, bitOffset);
			byte comment_field_bytes = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);

			byte[] comment_field_data = new byte[comment_field_bytes];
			for (int i = 0; i < comment_field_bytes; i++)
			{
				comment_field_data[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
			}
		}

		/// <summary>
		/// Skips the 4-bit element tag and reads one channel stream with no common window and no
		/// scale flag.
		/// </summary>
		private static void single_channel_element(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
		{
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			individual_channel_stream(buffer, byteOffset, ref bitOffset, coderConfig, 0, 0);
		}

		/// <summary>
		/// Result of ics_info; NumWindowGroups starts at 1 because the grouping bits only count the
		/// additional groups.
		/// </summary>
		internal class ICS_INFO
		{
			internal WindowSequence WindowSequence { get; set; }
			public byte WindowShape { get; set; }
			public int NumWindowGroups { get; set; }
			public byte MaxSfb { get; set; }

			public ICS_INFO() 
			{
				NumWindowGroups = 1;
			}
		}

		/// <summary>
		/// Reads window sequence and shape, then either the short-window max_sfb and grouping bits
		/// or the long-window max_sfb and prediction data. For AAC_MAIN the predictor reset fields
		/// are read; other object types read LTP data, and a second LTP block only when
		/// common_window is non-zero.
		/// </summary>
		private static ICS_INFO ics_info(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, int common_window)
		{
			//ISO/IEC 14496-3-2005(E); page 34;
			var info = new ICS_INFO();

			byte ics_reserved_bit = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			info.WindowSequence = (WindowSequence)(byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2);
			info.WindowShape = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			if (info.WindowSequence == WindowSequence.EIGHT_SHORT_SEQUENCE)
			{
				info.MaxSfb = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
				// Seven grouping bits follow for the eight short windows, and each 0 bit starts a
				// new group, so 1101111 gives NumWindowGroups 2.
				for (int i = 0; i < 7; i++)
				{
					//page 57
					if ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 0)
					{
						info.NumWindowGroups++;
					}
				}
			}
			else
			{
				info.MaxSfb = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 6);
				if ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
				{
					if (coderConfig.AudioObjectType == MPEG_4_AudioObjectType.AAC_MAIN)
					{
						if ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
						{
							ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 5);
						}
						// The reset flags cover min(max_sfb, Pread_SFB_MAX) bands; at 44100 Hz the
						// limit is 40, so max_sfb 49 gives 40 flag bits. GetSpectralLimit returns
						// null for rates outside its table, and the result is used here without a
						// check.
						PredictionSpectralLimit predictionSpectralLimit = GetSpectralLimit(coderConfig.SamplingFrequency);
						byte[] predictorResetGroupNumbers = new byte[Math.Min(info.MaxSfb, predictionSpectralLimit.Pread_SFB_MAX)];
						for (int sfb = 0; sfb < predictorResetGroupNumbers.Length; sfb++)
						{
							predictorResetGroupNumbers[sfb] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
						}
					}
					else
					{
						if ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
						{
							ltp_data(buffer, byteOffset, ref bitOffset, coderConfig, info.WindowSequence, info.MaxSfb);
						}
						if (common_window > 0)
						{
							if ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
							{
								ltp_data(buffer, byteOffset, ref bitOffset, coderConfig, info.WindowSequence, info.MaxSfb);
							}
						}
					}
				}
			}

			return info;
		}

		/// <summary>
		/// Reads a coupling channel element: tag, the independently-switched flag, up to eight
		/// target entries, the domain, sign and scale bits, one channel stream, then the
		/// gain-element flags. gain_element_lists counts one list per target, plus one more for
		/// each target whose two extra bits are both set.
		/// </summary>
		public static void coupling_channel_element(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
		{
			//ISO/IEC 14496-3-2005(E); page 37;
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);//4
			bool ind_sw_cce_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;

			byte num_coupled_elements = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3);
			bool[] cc_lfe = new bool[num_coupled_elements + 1];
			bool[] cc_domain = new bool[num_coupled_elements + 1];
			bool[] cc_target_is_cpe = new bool[num_coupled_elements + 1];
			byte[] cc_target_tag_select = new byte[num_coupled_elements + 1];
			int gain_element_lists = 0;
			// num_coupled_elements stores the count minus one, so 0..7 gives 1..8 targets; the
			// first bit of each entry, kept in cc_lfe, decides whether two more bits follow.
			for (int c = 0; c < num_coupled_elements + 1; c++)
			{
				gain_element_lists += 1;
				cc_lfe[c] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
				cc_target_tag_select[c] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
				if (cc_lfe[c])
				{
					cc_target_is_cpe[c] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
					cc_domain[c] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
					if (cc_target_is_cpe[c] && cc_domain[c])
					{
						gain_element_lists += 1;
					}
				}
			}

			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2);
			individual_channel_stream(buffer, byteOffset, ref bitOffset, coderConfig, 0, 0);
			bool[] cge = new bool[gain_element_lists];
			bool cge_prev = false;
			// List 0 gets no flag. For the rest, independently switched elements imply true
			// without reading; otherwise one bit is read each. Example: 2 targets where the second
			// has both extra bits set give 3 lists and 2 flag bits.
			for (int c = 1; c < gain_element_lists; c++)
			{
				if (ind_sw_cce_flag)
				{
					cge[c] = true;
				}
				else
				{
					cge[c] = ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
				}
				cge_prev = cge[c];
			}
		}

		/// <summary>
		/// Same layout as single_channel_element: a 4-bit tag, then one channel stream.
		/// </summary>
		private static void lfe_channel_element(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
		{
			//ISO/IEC 14496-3-2005(E); page 38;
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			individual_channel_stream(buffer, byteOffset, ref bitOffset, coderConfig, 0, 0);
		}

		/// <summary>
		/// Reads a data stream element: tag, byte-align flag, a count with an 8-bit escape, then
		/// that many bytes. A count of 255 adds the next 8 bits, so counts reach 510.
		/// </summary>
		private static void data_stream_element(byte[] buffer, int byteOffset, ref int bitOffset)
		{
			//ISO/IEC 14496-3-2005(E); page 38;
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			bool data_byte_align_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
			int count = (int)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
			if (count == 255)
			{
				count += (int)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
			}
			if (data_byte_align_flag)
			{
				// blocks start on a byte boundary, as in program_config_element
				bitOffset = byte_alignment(0, bitOffset);
			}
			byte[] data_stream_byte = new byte[count];
			for (int i = 0; i < count; i++)
			{
				data_stream_byte[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
			}
		}

		/// <summary>
		/// A 4-bit count of 15 is escaped: count becomes 15 + the next 8 bits - 1, so an escape of
		/// 9 gives 23. parse_extension_payload returns the count it was given, so the loop body
		/// runs once when count is positive and not at all when it is 0.
		/// </summary>
		private static void parse_fill_element(byte[] buffer, int byteOffset, ref int bitOffset)
		{
			//ISO/IEC 14496-3-2005(E); page 38;

			int count = (int)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4); //4
			if (count == 15)
			{
				count += (int)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8//8
				) - 1;
			}
			while (count > 0)
			{
				count -= parse_extension_payload(buffer, byteOffset, ref bitOffset, count);
			}
		}

		/// <summary>
		/// Writes one fill element at bitOffset, no larger than bitCount bits: a 3-bit ID_FIL, the
		/// count, and an EXT_FILL payload of cnt bytes. It returns the bits used, or 0 without
		/// writing when fewer than 24 bits remain in the buffer. Only the first 24 bits are
		/// cleared; the EXT_FILL payload after them is stepped over, not written.
		/// </summary>
		private static int create_fill_element(byte[] buffer, ref int bitOffset, int bitCount)
		{
			var pos = bitOffset;
			if (bitOffset + 24 > buffer.Length * 8)
				return 0;

			ClearBits(buffer, bitOffset, 24);
			ByteController.WriteBits((byte)SyntacticElementsIds.ID_FIL, buffer, ref bitOffset, 3); // 3bit

			// cnt is the payload byte count that fits after the 3-bit id and the 4-bit count.
			// Example: 77 bits give (77 - 7) / 8 = 8 bytes and a 71-bit element.
			var cnt = (bitCount - 3 - 4) / 8;
			if (cnt < 15)
			{
				ByteController.WriteBits((byte)cnt, buffer, ref bitOffset, 4); //4
			}
			else
			{
				// The escape's extra 8-bit field costs one byte, hence cnt - 1, and the value is
				// capped at 269 so that cnt - 14 fits in 8 bits. The parser's 15 + esc - 1
				// recovers cnt: 200 bits give cnt 24, then 23, and esc 9.
				ByteController.WriteBits((byte)15, buffer, ref bitOffset, 4); //4
				cnt = Math.Min(cnt - 1, 0xFF + 15 - 1);
				ByteController.WriteBits((byte)(cnt - 14), buffer, ref bitOffset, 8);
			}
			create_extension_payload(buffer, ref bitOffset, cnt, ExtensionPayloadType.EXT_FILL);

			return bitOffset - pos;
		}

		/// <summary>
		/// Reads the 8-bit global gain, then ics_info only when common_window and scale_flag are
		/// both 0. Otherwise a default ICS_INFO with one window group goes on to section_data.
		/// </summary>
		private static void individual_channel_stream(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, int common_window, int scale_flag)
		{
			//ISO/IEC 14496-3-2005(E); page 38;
			ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8); //8
			var icsInfo = new ICS_INFO();
			if (common_window == 0)
			{ 
				if (scale_flag == 0)
				{
					icsInfo = ics_info(buffer, byteOffset, ref bitOffset, coderConfig, common_window);
				}
			}
			section_data(buffer, byteOffset, ref bitOffset, coderConfig, icsInfo);
		}

		private static void section_data(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, ICS_INFO icsInfo)
		{
			//ISO/IEC 14496-3-2005(E); page 39;
		}

		/// <summary>
		/// Reads one extension payload of cnt bytes, including its 4-bit type. EXT_FILL_DATA reads
		/// 4 more bits and cnt - 1 bytes; any other type reads 8 * (cnt - 1) + 4 single bits. Both
		/// consume cnt * 8 bits, and the return value is always cnt.
		/// </summary>
		private static int parse_extension_payload(byte[] buffer, int byteOffset, ref int bitOffset, int cnt)
		{
			//ISO/IEC 14496-3-2005(E); page 53;
			int bytesRead = 4;
			var extensionType = (ExtensionPayloadType)(byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
			switch (extensionType)
			{
				case ExtensionPayloadType.EXT_FILL_DATA:
					ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4); //PC(Zero)
					byte[] fill_bytes = new byte[cnt - 1];
					for (int i = 0; i < fill_bytes.Length; i++)
					{
						fill_bytes[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
					}
					return cnt;
				default:
					{
						byte[] other_bits = new byte[8 * (cnt - 1) + bytesRead];
						for (int i = 0; i < other_bits.Length; i++)
						{
							other_bits[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
						}
						return cnt;
					}
			}
		}

		/// <summary>
		/// Writes the 4-bit type, then the payload body; the return value counts only the body
		/// bits. For EXT_FILL, the body of (cnt - 1) * 8 + 4 bits is skipped by advancing bitOffset
		/// without writing, so cnt 8 moves 60 bits. EXT_FILL_DATA writes 4 zero bits and cnt - 1
		/// copies of a fixed byte; other types write only the type and return 0.
		/// </summary>
		private static int create_extension_payload(byte[] buffer, ref int bitOffset, int cnt, ExtensionPayloadType extensionPayloadType)
		{
			ByteController.WriteBits((byte)extensionPayloadType, buffer, ref bitOffset, 4); //4
			switch (extensionPayloadType)
			{
				case ExtensionPayloadType.EXT_FILL:
					{
						var bitsLength = (cnt - 1) * 8 + 4;
						bitOffset = bitOffset + bitsLength;
						return bitsLength;
					}
				case ExtensionPayloadType.EXT_FILL_DATA:
					ByteController.WriteBits((byte)0, buffer, ref bitOffset, 4); //4

					for (int i = 0; i < cnt - 1; i++)
					{	
						ByteController.WriteBits((byte)0xA5, buffer, ref bitOffset, 8);
					}
					return (cnt - 1) * 8 + 4;
				case ExtensionPayloadType.EXT_DYNAMIC_RANGE:
					break;
				case ExtensionPayloadType.EXT_DATA_ELEMENT:
					break;
			}
			return 0;
		}

		/// <summary>
		/// For ER_AAC_LD, reads an optional 10-bit lag behind an update flag; for other types, an
		/// 11-bit lag. Then come the 3-bit coefficient and up to MAX_LTP_LONG_SFB used flags.
		/// ER_AAC_LD reads the flags for any window sequence, other types only for non-short
		/// windows, and max_sfb 49 yields 40 flags.
		/// </summary>
		private static void ltp_data(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, WindowSequence window_sequence, ushort max_sfb)
		{
			//ISO/IEC 14496-3-2005(E); page 55;
			if (coderConfig.AudioObjectType == MPEG_4_AudioObjectType.ER_AAC_LD)
			{
				if ((byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1)
				{
					ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 10);//10
				}
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3); //3
				byte tmp = (byte)Math.Min(max_sfb, MAX_LTP_LONG_SFB);
				bool[] long_used = new bool[tmp];
				for (int i = 0; i < tmp; i++)
				{
					long_used[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
				}
			}
			else
			{
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 11);//	11
				ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3); //3
				if (window_sequence != WindowSequence.EIGHT_SHORT_SEQUENCE)
				{
					byte ltpLongSfbCount = (byte)Math.Min(max_sfb, MAX_LTP_LONG_SFB);
					bool[] used = new bool[ltpLongSfbCount];
					for (int i = 0; i < ltpLongSfbCount; i++)
					{
						used[i] = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
					}
				}
			}
		}

		/// <summary>
		/// Rounds bitOffset up so its distance from bitInit is a multiple of 8. Example: bitInit 3
		/// with bitOffset 13 gives 19; bitInit 0 gives 16.
		/// </summary>
		private static int byte_alignment(int bitInit, int bitOffset)
		{
			var add = (bitOffset - bitInit) % 8;
			return bitOffset + (add == 0 ? 0 : (8 - add));
		}

		private static void section_data(byte[] buffer, ref int bitOffset, WindowSequence window_sequence)
		{

		}

		/// <summary>
		/// One row of the per-rate prediction limits; of its values, only Pread_SFB_MAX is read, by
		/// ics_info.
		/// </summary>
		private class PredictionSpectralLimit
		{
			public int SamplingFrequency { get; set; }
			public int Pread_SFB_MAX { get; set; }
			public int PredictorsNumber { get; set; }
			public double MaximumFrequency { get; set; }

		}

		/// <summary>
		/// Looks up the prediction limits for the exact rates listed; 7350 Hz and any other rate
		/// give null.
		/// </summary>
		private static PredictionSpectralLimit GetSpectralLimit(int samplingFrequence)
		{
			switch (samplingFrequence)
			{
				case 96000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 33,
						PredictorsNumber = 512,
						MaximumFrequency = 24000
					};
				case 88200:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 33,
						PredictorsNumber = 512,
						MaximumFrequency = 22050
					};
				case 64000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 38,
						PredictorsNumber = 664,
						MaximumFrequency = 20750
					};
				case 48000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 40,
						PredictorsNumber = 672,
						MaximumFrequency = 15750
					};
				case 44100:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 40,
						PredictorsNumber = 672,
						MaximumFrequency = 14470.31
					};
				case 32000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 40,
						PredictorsNumber = 672,
						MaximumFrequency = 10500
					};
				case 24000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 41,
						PredictorsNumber = 652,
						MaximumFrequency = 7640.63
					};
				case 22050:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 41,
						PredictorsNumber = 652,
						MaximumFrequency = 7019.82
					};
				case 16000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 37,
						PredictorsNumber = 664,
						MaximumFrequency = 5187.5
					};
				case 12000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 37,
						PredictorsNumber = 664,
						MaximumFrequency = 3890.63
					};
				case 11025:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 37,
						PredictorsNumber = 664,
						MaximumFrequency = 3574.51
					};
				case 8000:
					return new PredictionSpectralLimit
					{
						SamplingFrequency = samplingFrequence,
						Pread_SFB_MAX = 34,
						PredictorsNumber = 664,
						MaximumFrequency = 2593.75
					};
				default:
					return null;
			}
		}
	}
}
