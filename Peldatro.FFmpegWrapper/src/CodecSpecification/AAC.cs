/*
 * Reads and writes the bit-level syntax of MPEG-4 AAC audio. ParseExtraData turns codec extra data
 * into an AudioSpecificConfig, and ParseFrame walks a frame's raw data blocks by sending each
 * 3-bit element id to a reader for that element. Every reader shares one bit cursor passed by ref,
 * so each must consume exactly its element's bits for the next element to line up; most fields are
 * read only to move that cursor forward. The config must exist before frames are parsed, because
 * ics_info branches on its AudioObjectType and SamplingFrequency. On the writing side,
 * FillEmptyFrame clears an existing end id, pads the rest of the buffer with fill elements and
 * writes a new end id. It uses ClearBits and WriteBits, and WriteBits only ORs bits into place, so
 * the target bits must be zeroed first.
 */
using System;
using System.Linq;
using System.Text;
using VideoSource;
using Peldatro.FFmpegWrapper.CodecSpecification;

namespace Peldatro.FFmpegWrapper.CodecSpecification
{
    /// <summary>
    /// Holds only static members and is abstract, so it is never instantiated itself; derived types
    /// can reach the protected helpers GetSamplingFrequencyBySamplingFrequencyIndex and
    /// GASpecificConfig.
    /// </summary>
    public abstract class AAC
    {

        #region private types

        /// <summary>
        /// идентификаторы синтаксических элементов
        /// </summary>
        private enum SyntacticElementsIds : byte
        {
            /// <summary>
            /// одноканальный элемент
            /// </summary>
            ID_SCE = 0x0,

            /// <summary>
            /// парный канал элемента 
            /// </summary>
            ID_CPE = 0x1,

            /// <summary>
            /// канальный элемент связи
            /// </summary>
            ID_CCE = 0x2,

            /// <summary>
            /// элемент для усиления низкочастотных компонентов
            /// </summary>
            ID_LFE = 0x3,

            /// <summary>
            /// вспомогательный элемент
            /// </summary>
            ID_DSE = 0x4,

            /// <summary>
            /// элемент описания программ
            /// </summary>
            ID_PCE = 0x5,

            /// <summary>
            /// заполняющий элемент
            /// </summary>
            ID_FIL = 0x6,

            /// <summary>
            /// конец кадра
            /// </summary>
            ID_END = 0x7
        }

        /// <summary>
        /// идентификаторы типов информационных полей
        /// </summary>
        private enum ExtensionPayloadType : byte
        {
            /// <summary>
            /// These values are read and written as 4-bit fields by parse_extension_payload and
            /// create_extension_payload; any 4-bit value without a name here takes the default
            /// branch in both methods.
            /// </summary>
            EXT_FILL = 0,
            EXT_FILL_DATA = 1,
            EXT_DATA_ELEMENT = 2,
            EXT_DYNAMIC_RANGE = 0xb,
            EXT_SBR_DATA = 0xd,
            EXT_SBR_DATA_CRC = 0xe
        }

        /// <summary>
        /// Carries the window layout read by ics_info on to section_data. A fresh instance means
        /// one window group, and individual_channel_stream passes such a default when it does not
        /// call ics_info.
        /// </summary>
        internal class ICS_INFO
        {
            internal WindowSequence WindowSequence { get; set; }
            public byte WindowShape { get; set; }
            /// <summary>
            /// Starts at 1 from the constructor; ics_info adds one for each zero grouping bit in an
            /// eight-short sequence, so the value ranges from 1 to 8.
            /// </summary>
            public int NumWindowGroups { get; set; }
            /// <summary>
            /// Read as 4 bits (0 to 15) for eight-short windows and 6 bits (0 to 63) otherwise;
            /// ics_info and ltp_data use it to bound how many per-band flags they read.
            /// </summary>
            public byte MaxSfb { get; set; }

            public ICS_INFO() { NumWindowGroups = 1; }
        }

        #endregion

        #region private field

        /// <summary>
        /// максимальное число полос LTP для длинного окна
        /// </summary>
        internal static int MAX_LTP_LONG_SFB = 40;

        /// <summary>
        /// заголовок типа "FIDA"
        /// </summary>
        private static uint adif_id_pattern = (uint)ToolsClass.MmioStringToFOURCC("FIDA", 0);

        /// <summary>
        /// шаблон маски для режима AND
        /// </summary>
        private static byte[,] operand = new byte[8, 9]
        {
            {0x00, 127, 63, 31, 15, 7,   3, 1, 0x00},
            { 0x00, 191,159,143,135,131, 129,128, 0x00 },
            { 0x00, 223,207,199,195, 193,192, 0x00, 0x00 },
            { 0x00, 239,231,227,225,224, 0x00,0x00, 0x00 },
            { 0x00, 247,243,241,240, 0x00,0x00, 0x00, 0x00 },
            { 0x00, 251,249,248,0x00, 0x00, 0x00, 0x00, 0x00 },
            { 0x00, 253,252,0x00, 0x00, 0x00, 0x00, 0x00, 0x00 },
            { 0x00, 254,0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }
        };

        #endregion

        #region private classes
        /// <summary>
        /// контейнер для эеземпляра описания параметров раскодировщика
        /// </summary>
        public class AudioSpecificConfig
        {
            
            /// <summary>
            /// Holds the type after ParseExtraData has resolved any SBR prefix, so GASpecificConfig
            /// and ics_info see the type that follows SBR, not SBR itself.
            /// </summary>
            public Audio.MPEG_4_AudioObjectType AudioObjectType { get; set; }
            /// <summary>
            /// Comes from the 24-bit escape when the index is 15, or from the index table
            /// otherwise; indexes 13 and 14 give -1.
            /// </summary>
            public int SamplingFrequency { get; set; }
            public int SamplingFrequencyIndex { get; set; }
            /// <summary>
            /// количество каналов
            ///     0 - реализован имплицитный способ выбора количества каналов;
            ///     1 - число каналов указано в поле Channel_Configuration;
            ///     2 - число каналов указано в поле Channel_Configuration.
            /// Дополнительный стерео-канал указан в поле AAC_Specific_Extension_Data
            /// </summary>
            public short ChannelConfiguration { get; set; }

            /// <summary>
            /// ParseExtraData sets -1 by default and 1 when the first object type is SBR; a config
            /// built directly with the constructor keeps 0.
            /// </summary>
            public int SbrPresentFlag { get; set; }
            /// <summary>
            /// Filled only on the SBR path, with the same rule as the core rate: index 15 means the
            /// frequency follows as a 24-bit value.
            /// </summary>
            public int ExtensionSamplingFrequencyIndex { get; set; }
            public int ExtensionSamplingFrequency { get; set; }
            public Audio.MPEG_4_AudioObjectType ExtensionAudioObjectType { get; set; }

            /// <summary>
            /// FrameLength=1024 если поле установлено в 0
            /// FrameLength=960 если поле установлено в 1
            /// </summary>
            public bool FrameLengthFlag { get; set; }

            /// <summary>
            /// задержка кодера ядра
            /// </summary>
            public int CoreCoderDelay { get; set; }

            /// <summary>
            /// признак зависимости от кодера ядра
            /// 0 - родительский фрейм содержит только данные самого кодера
            /// 1 - родительский фрейм содержит данные и данные кодера ядра
            /// </summary>
            public int DependsOnCoreCoder { get; set; }

            /// <summary>
            /// When set, GASpecificConfig reads the type-specific extension fields and then
            /// ExtensionFlag3.
            /// </summary>
            public bool ExtensionFlag { get; set; }

            /// <summary>
            /// номер точки расширения
            /// </summary>
            public int LayerNr { get; set; }

            /// <summary>
            /// максимальное количество подфреймов
            /// </summary>
            public int NumOfSubFrame { get; set; }

            /// <summary>
            /// количество битов для передачи подфреймов
            /// </summary>
            public int LayerLength { get; set; }

            /// <summary>
            /// These three flags are read only for ER_AAC_LC, ER_AAC_LTP, ER_AAC_SCALABLE and
            /// ER_AAC_LD with ExtensionFlag set; otherwise they stay false.
            /// </summary>
            public bool AacSectionDataResilienceFlag { get; set; }
            public bool AacScalefactorDataResilienceFlag { get; set; }
            public bool AacSpectralDataResilienceFlag { get; set; }
            public bool ExtensionFlag3 { get; set; }

            /// <summary>
            /// Both object types start as 0. ParseExtraData always overwrites AudioObjectType, and
            /// it sets ExtensionAudioObjectType only on the SBR path.
            /// </summary>
            public AudioSpecificConfig()
            {
                AudioObjectType = 0;
                ExtensionAudioObjectType = 0;
            }

        }

        /// <summary>
        /// Holds the prediction bounds for one sampling rate, as returned by GetSpectralLimit; of
        /// these values, ics_info uses only Pread_SFB_MAX.
        /// </summary>
        private class PredictionSpectralLimit
        {
            public int SamplingFrequency { get; set; }
            public int Pread_SFB_MAX { get; set; }
            public int PredictorsNumber { get; set; }
            public double MaximumFrequency { get; set; }
        }
        #endregion



        /// <summary>
        /// Pads buffer up to byteTotal bytes with fill elements and a closing end id. When
        /// byteOffset is -1 it starts at bit 0; otherwise it starts at an end id found in or just
        /// before buffer[byteOffset], whose 3 bits are first cleared. It returns (bitTotal / 8) - 1
        /// from the final bit position. Example with byteOffset -1 and byteTotal 4: count = 32 - 0
        /// - 3 = 29, one fill element takes 23 bits and leaves 6, the end id goes at bits 23 to 25,
        /// six zero bits follow, bitTotal reaches 32 and the result is 3, the last byte index.
        /// </summary>
        internal static int FillEmptyFrame(byte[] buffer, int byteTotal, int byteOffset = -1)
        {
            int bitTotal = 0;
            // проверяем корректность фрейма
            if (byteOffset == -1)
            {
                byteOffset = 0;
            }
            else
            {
                // For byteOffset 0, bitTotal stays 0, but the end-id search below still runs on
                // buffer[0].
                if (byteOffset > 0)
                {
                    bitTotal = (byteOffset * 8);
                }

                byte initValue = buffer[byteOffset];

                // проверяем наличие флага окончания фрейма в текущих 6-и битах
                int bits = 5;
                // Slides a 3-bit window from bits 5 to 7 (counted from the most significant bit)
                // up toward bits 0 to 2, so the lowest-placed match wins; (byte)(v << bits) >> 5
                // isolates bits bits through bits + 2. Example: v = 0b00011100 gives no match at
                // bits 5 and 4 (values 4 and 6) and matches the end id 7 at bits = 3.
                for (; bits >= 0; bits--)
                {
                    if ((byte)((byte)(initValue << bits) >> 5) == (byte)SyntacticElementsIds.ID_END)
                    {
                        break;
                    }
                }

                // значение отрицательное, значит флаг окончания фрейма в предыдущем байте находится
                if (bits == -1)
                {
                    // добавляем два бита из следующего байта для сравнения
                    initValue = (byte)((byte)(buffer[byteOffset - 1] << 2) | (byte)(buffer[byteOffset]) >> 6);

                    bits = 5;
                    for (; bits >= 0; bits--)
                    {
                        if ((byte)((byte)(initValue << bits) >> 5) == (byte)SyntacticElementsIds.ID_END)
                        {
                            break;
                        }
                    }
                    bitTotal -= 8;
                    bits += 2;
                }

                // запоминаем позицию
                bitTotal += bits;

                // очищаем остаток фрейма
                ClearBits(buffer, bitTotal, 3);
            }

            // Counts the bits left between the current position and the end of byteTotal bytes,
            // holding 3 back for the end id. Fill elements are written while more than 16 bits
            // remain, and each call returns the bits it used.
            int count = (byteTotal * 8) - bitTotal - 3;
            while (count > 16)
            {
                count -= create_fill_element(buffer, ref bitTotal, count);
            }

            // WriteBits only ORs bits in, so the last byte is zeroed before the end id and the
            // trailing zero bits are written into it.
            buffer[byteTotal - 1] = 0;
            WriteBits((byte)SyntacticElementsIds.ID_END, buffer, ref bitTotal, 3);

            // After the loop, the remaining count is 16 or less; it is written as zero bits so the
            // position reaches the end of byteTotal bytes.
            if (count > 0)
                WriteBits(0, buffer, ref bitTotal, count);

            // Integer division; when bitTotal ends on a byte boundary the result is the index of
            // the last byte written, for example 32 bits gives 3.
            return (bitTotal / 8) - 1;
        }


        /// <summary>
        /// парсинг поля AAC Specific Config(MPEG-4 Audio Object Types)
        /// </summary>
        /// <param name="extradata"></param>
        /// <returns></returns>
        public static AudioSpecificConfig ParseExtraData(byte[] extradata)
        {
            // Fields are read in stream order through one running offset shared by every ReadBits
            // call and by GetAudioObjectType and GASpecificConfig, so the order of the reads below
            // defines the layout being parsed.
            var result = new AudioSpecificConfig();

            // смещение в байтах
            int offset = 0;

            // MPEG-4 Audio Object Type
            result.AudioObjectType = GetAudioObjectType(extradata, ref offset);

            // Sampling Frequency Index
            result.SamplingFrequencyIndex = (int)ToolsClass.ReadBits(extradata, ref offset, 4);
            // Index 15 is an escape, and the frequency follows as a 24-bit value. Any other index
            // maps through the table: for example 4 gives 44100, and 13 or 14 give -1.
            result.SamplingFrequency = result.SamplingFrequencyIndex == 15
                                                              ? (int)ToolsClass.ReadBits(extradata, ref offset, 24)
                                                              : GetSamplingFrequencyBySamplingFrequencyIndex(result.SamplingFrequencyIndex);

            // Channel Configuration
            result.ChannelConfiguration = (short)ToolsClass.ReadBits(extradata, ref offset, 4);

            // -1 stays when there is no SBR prefix; only the SBR branch sets 1.
            result.SbrPresentFlag = -1;
            // An SBR object type acts as a prefix. Its extension sampling frequency follows, then
            // a second object type that replaces AudioObjectType, while ExtensionAudioObjectType
            // keeps SBR.
            if (result.AudioObjectType == Audio.MPEG_4_AudioObjectType.SBR)
            {
                result.ExtensionAudioObjectType = result.AudioObjectType;
                result.SbrPresentFlag = 1;
                result.ExtensionSamplingFrequencyIndex = (int)ToolsClass.ReadBits(extradata, ref offset, 4);
                if (result.ExtensionSamplingFrequencyIndex == 0xf)
                {
                    result.ExtensionSamplingFrequency = (int)ToolsClass.ReadBits(extradata, ref offset, 24);
                }
                else
                {
                    result.ExtensionSamplingFrequency = GetSamplingFrequencyBySamplingFrequencyIndex(result.ExtensionSamplingFrequencyIndex);
                }

                result.AudioObjectType = GetAudioObjectType(extradata, ref offset);
            }

            // Only the listed general-audio types carry a GASpecificConfig. For SSR, SBR, the
            // value 18 and any unlisted type, parsing ends after the channel configuration or the
            // SBR fields.
            switch (result.AudioObjectType)
            {
                case Audio.MPEG_4_AudioObjectType.AAC_MAIN:
                case Audio.MPEG_4_AudioObjectType.AAC_LC:
                case Audio.MPEG_4_AudioObjectType.AAC_LTP:
                case Audio.MPEG_4_AudioObjectType.AAC_SCALABLE:
                case Audio.MPEG_4_AudioObjectType.TWINVQ:
                case Audio.MPEG_4_AudioObjectType.ER_AAC_LC:
                case Audio.MPEG_4_AudioObjectType.ER_AAC_LTP:
                case Audio.MPEG_4_AudioObjectType.ER_AAC_SCALABLE:
                case Audio.MPEG_4_AudioObjectType.ER_TWINVQ:
                case Audio.MPEG_4_AudioObjectType.ER_BSAC:
                case Audio.MPEG_4_AudioObjectType.ER_AAC_LD:
                    {
                        GASpecificConfig(extradata, ref offset, result);
                        break;
                    }
                case Audio.MPEG_4_AudioObjectType.AAC_SSR:
                    break;

                case Audio.MPEG_4_AudioObjectType.SBR:
                    break;

                case (Audio.MPEG_4_AudioObjectType)18:
                    break;
            }

            return result;
        }

        /// <summary>
        /// парсинг MPEG-4 Audio Object Types
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        static Audio.MPEG_4_AudioObjectType GetAudioObjectType(byte[] buffer, ref int offset)
        {
            // Five bits give the type directly. The value 31 is an escape: 6 more bits are read
            // and added to 32. Example: 31 followed by 3 yields 35, and the largest possible value
            // is 32 + 63 = 95. The cast accepts any number, even one with no named enum member.
            int result = (int)ToolsClass.ReadBits(buffer, ref offset, 5);
            if (result == 31)
            {
                result = 32 + (int)ToolsClass.ReadBits(buffer, ref offset, 6);
            }

            return (Audio.MPEG_4_AudioObjectType)result;
        }

        /// <summary>
        /// получить частоту оцифровки в герцах
        /// </summary>
        /// <param name="samplingFrequencyIndex"></param>
        /// <returns></returns>
        protected static int GetSamplingFrequencyBySamplingFrequencyIndex(int samplingFrequencyIndex)
        {
            // Indexes 0 to 12 map to fixed rates in Hz. Any other index returns -1, including 15,
            // so callers handle the 15 escape before calling.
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

        #region 4.4 GASpecificConfig

        /// <summary>
        /// парсинг полей
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="config"></param>
        protected static void GASpecificConfig(byte[] buffer, ref int offset, AudioSpecificConfig config)
        {
            // Fields are read in this fixed order. The shortest config is 3 bits (all three flags
            // 0), and the 14-bit delay is present only when DependsOnCoreCoder is 1.
            config.FrameLengthFlag = ((byte)ToolsClass.ReadBits(buffer, ref offset, 1) == 1);

            config.DependsOnCoreCoder = (int)ToolsClass.ReadBits(buffer, ref offset, 1);
            if (config.DependsOnCoreCoder > 0)
            {
                config.CoreCoderDelay = (int)ToolsClass.ReadBits(buffer, ref offset, 14);
            }

            config.ExtensionFlag = ((byte)ToolsClass.ReadBits(buffer, ref offset, 1) == 1);

            // The scalable types carry a 3-bit layer number right after ExtensionFlag, before any
            // extension fields.
            if ((config.AudioObjectType == Audio.MPEG_4_AudioObjectType.AAC_SCALABLE) || (config.AudioObjectType == Audio.MPEG_4_AudioObjectType.ER_AAC_SCALABLE))
            {
                config.LayerNr = (int)ToolsClass.ReadBits(buffer, ref offset, 3);
            }

            // The extension fields depend on the type: BSAC reads 16 bits, the four ER types read
            // three flags, and any other type reads none; ExtensionFlag3 is then read for every
            // type. Example: ER_AAC_SCALABLE with a core coder uses 1 + 1 + 14 + 1 + 3 + 3 + 1 =
            // 24 bits.
            if (config.ExtensionFlag)
            {
                switch (config.AudioObjectType)
                {
                    case Audio.MPEG_4_AudioObjectType.ER_BSAC:
                        config.NumOfSubFrame = (int)ToolsClass.ReadBits(buffer, ref offset, 5);
                        config.LayerLength = (int)ToolsClass.ReadBits(buffer, ref offset, 11);
                        break;
                    case Audio.MPEG_4_AudioObjectType.ER_AAC_LC:
                    case Audio.MPEG_4_AudioObjectType.ER_AAC_LTP:
                    case Audio.MPEG_4_AudioObjectType.ER_AAC_SCALABLE:
                    case Audio.MPEG_4_AudioObjectType.ER_AAC_LD:
                        config.AacSectionDataResilienceFlag = ((byte)ToolsClass.ReadBits(buffer, ref offset, 1) == 1);
                        config.AacScalefactorDataResilienceFlag = ((byte)ToolsClass.ReadBits(buffer, ref offset, 1) == 1);
                        config.AacSpectralDataResilienceFlag = ((byte)ToolsClass.ReadBits(buffer, ref offset, 1) == 1);
                        break;
                }

                // extensionFlag3
                config.ExtensionFlag3 = ((byte)ToolsClass.ReadBits(buffer, ref offset, 1) == 1);
            }
        }

        #endregion

        #region 4.5 Audio Data Interchange Format (ADIF) (для *.ADIF AAC Audio)

        /// <summary>
        /// Parses one frame by calling raw_data_block until the bit offset reaches min(frameLength,
        /// frame.Length) * 8. codecSpecific may be a ready AudioSpecificConfig or raw extra data,
        /// which is parsed here on every call; any other object leaves config null. The frame is
        /// walked only to move through its elements, and nothing is returned.
        /// </summary>
        public static void ParseFrame(byte[] frame, int frameLength, object codecSpecific)
        {
            // удобный класс для работы с полями
            AudioSpecificConfig config = null;

            // параметры кодировщика
            if (codecSpecific is AudioSpecificConfig)
            {
                config = codecSpecific as AudioSpecificConfig;
            }
            else if (codecSpecific is byte[])
            {
                config = ParseExtraData((byte[])codecSpecific);
            }

            // формат ADIF разбит на файлы, длина заголовка определена и позбавляет от парсинга, так как, ADIF может быть только один в элементарном потоке AAC
            int bitOffset = 0;
            // A frameLength larger than the array is clamped to the array length.
            int bitLength = Math.Min(frameLength, frame.Length) * 8;

            // Each raw_data_block pads its end relative to where it started, and the first block
            // starts at bit 0, so every later block also starts on a multiple of 8.
            while (bitOffset < bitLength)
            {
                raw_data_block(frame, 0, ref bitOffset, config);
            }
        }

        /// <summary>
        /// именованный раздел для разбора
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        private static void adif_sequence(byte[] buffer, ref int byteOffset, ref int bitOffset)
        {
            // bitInit records where the sequence starts, so byte_alignment pads relative to that
            // point rather than to the buffer start.
            int bitInit = bitOffset;

            adif_header(buffer, ref byteOffset, ref bitOffset);

            // определяем смещение в битах
            bitOffset = byte_alignment(bitInit, bitOffset);
        }

        /// <summary>
        /// Reads an ADIF header: a 4-byte identifier through the byte offset, then bit fields read
        /// with the advanced byte offset passed alongside bitOffset. Every value is discarded
        /// except bitstreamType and the program count, which decide how many bits follow.
        /// </summary>
        private static void adif_header(byte[] buffer, ref int byteOffset, ref int bitOffset)
        {
            // после идентификатора блока всегда "FIDA"
            ToolsClass.ReadBytes(buffer, ref byteOffset, 4);

            var copyrightIdPresent = ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;

            if (copyrightIdPresent)
            {
                var copyrightStartBuffer = new byte[9];
                for (int i = 0; i < copyrightStartBuffer.Length; i++)
                {
                    copyrightStartBuffer[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);
                }
            }

            // проверка на оригинальность или копию
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            // проверка смены битрейта
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            // проверка контроля скорости потока
            var bitstreamType = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 23);

            // количество элементов описания программ - 1
            var numProgramConfigElements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            // With bitstreamType 0, another 20 bits follow the program count before the program
            // config elements.
            if (bitstreamType == 0)
            {
                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 20);
            }

            // The 4-bit field stores the count minus one, so the loop runs
            // numProgramConfigElements + 1 times, from 1 to 16.
            for (int i = 0; i <= numProgramConfigElements; i++)
            {
                program_config_element(buffer, byteOffset, ref bitOffset);
            }
        }

        /// <summary>
        /// парсинг входных данных
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        private static void raw_data_stream(byte[] buffer, ref int byteOffset, ref int bitOffset)
        {

        }

        /// <summary>
        /// Reads syntactic elements of one block until it meets an end id or fewer than 3 bits are
        /// left. Those bits are measured from byteOffset to the end of the whole buffer, not to the
        /// frame length. Each element reader moves the shared bitOffset past its element.
        /// </summary>
        private static void raw_data_block(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
        {
            SyntacticElementsIds id_syn_ele;
            int bitInit;

            // определяем смещение
            bitInit = bitOffset;

            int bitLength = (buffer.Length - byteOffset) * 8;

            while (bitOffset + 3 <= bitLength)
            {
                // Each element starts with a 3-bit id; the enum's eight values cover every
                // possible 3-bit value.
                id_syn_ele = (SyntacticElementsIds)(byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 3);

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

                // The end id's 3 bits have already been consumed when the loop stops, so the
                // alignment below counts them.
                if (id_syn_ele == SyntacticElementsIds.ID_END)
                {
                    break;
                }
            }

            // определяем смещение
            bitOffset = byte_alignment(bitInit, bitOffset);
            bitInit = bitOffset;
        }

        /// <summary>
        /// описание программ
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        private static void program_config_element(byte[] buffer, int byteOffset, ref int bitOffset)
        {
            // выравнивание относительно начала буфера (блоки данных начинаются с границы байта)
            int bitInit = 0;
            // The first three fields (4, 2 and 4 bits) are read and dropped; only the element
            // counts that size the loops below are kept.
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 2);
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);// индекс частоты дискретизации
            // The counts are 4 bits (0 to 15) for front, side, back and coupling elements, 2 bits
            // (0 to 3) for LFE and 3 bits (0 to 7) for data elements; each one sizes an array read
            // below.
            var NumFrontChannelElements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4); // число эл-тов передних каналов
            var NumSideChannelElements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4); // число эл-тов боковых каналов}
            var NumBackChannelElements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4); // число задних эл-тов
            var NumLfeChannelElements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 2); // число эл-тов низкочаст-ых каналов
            var NumAssocDataElements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 3); // количество ассоциированных элементов данных
            var NumValidCcElements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4); // число эл-тов управляющих каналов
            var MonoMixdownPresent = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1; // монофоническое смешение присутствует
            if (MonoMixdownPresent)
            {
                // если присутствует
                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4); // элемент монофонического смешения
            }
            var StereoMixdownPresent = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1; // стереофоническое смешение присутствует
            if (StereoMixdownPresent)
            {
                // если присутствует
                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4); // элемент стереофонического смешения
            }
            var MatrixMixdownIdxPresent = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1; // присутствует матричный элемент смешения
            if (MatrixMixdownIdxPresent)
            {
                // если присутствует
                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 2); // индекс матрицы смешения
                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1); // индекс псевдо-объёмного звучания
            }

            // Front, side, back and coupling elements each take 5 bits (a flag and a 4-bit tag);
            // LFE and data elements take 4 bits. Example: 2 front elements and 1 LFE element use 2
            // * 5 + 4 = 14 bits.
            var FrontElementIsCpe = new bool[NumFrontChannelElements]; // элемент передних каналов является CPE-элементом
            var FrontElementTagSelect = new byte[NumFrontChannelElements]; // элемент отметки передних каналов
            for (int i = 0; i < NumFrontChannelElements; i++)
            {
                FrontElementIsCpe[i] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                FrontElementTagSelect[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            }
            var SideElementIsCpe = new bool[NumSideChannelElements]; // элемент боковых каналов является CPE-элементом
            var SideElementTagSelect = new byte[NumSideChannelElements]; // элемент отметки боковых каналов

            for (int i = 0; i < NumSideChannelElements; i++)
            {
                SideElementIsCpe[i] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                SideElementTagSelect[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            }
            var BackElementIsCpe = new bool[NumBackChannelElements]; // элемент задних каналов является CPE-элементом
            var BackElementTagSelect = new byte[NumBackChannelElements]; // элемент отметки задних каналов
            for (int i = 0; i < NumBackChannelElements; i++)
            {
                BackElementIsCpe[i] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                BackElementTagSelect[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            }
            var LfeElementTagSelect = new byte[NumLfeChannelElements]; // элемент отметки неречастотных каналов
            for (int i = 0; i < NumLfeChannelElements; i++)
            {
                LfeElementTagSelect[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            }
            var AssocDataElementTagSelect = new byte[NumAssocDataElements]; // элемент отметки ассоциированных элементов данных
            for (int i = 0; i < NumAssocDataElements; i++)
            {
                AssocDataElementTagSelect[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            }
            var CceElementIsIndSw = new bool[NumValidCcElements]; // элемент управляющего канала мультиплексирован независимо
            var ValidCceTagSelect = new byte[NumValidCcElements]; // элемент отметки управляющего канала
            for (int i = 0; i < NumValidCcElements; i++)
            {
                CceElementIsIndSw[i] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                ValidCceTagSelect[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            }

            // Pads bitOffset up to the next multiple of 8 counted from bit 0, for example 45
            // becomes 48, so the comment length starts on a byte boundary.
            bitOffset = byte_alignment(bitInit, bitOffset);

            // An 8-bit length from 0 to 255 is followed by that many bytes; a zero length reads
            // nothing more.
            var CommentFieldBytes = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);
            var CommentFieldData = new byte[CommentFieldBytes];
            for (int i = 0; i < CommentFieldBytes; i++)
            {
                CommentFieldData[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);
            }
        }

        /// <summary>
        /// одноканальный элемент
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        /// <param name="coderConfig"></param>
        private static void single_channel_element(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
        {
            // Skips the 4-bit element tag, then reads one channel stream with common_window and
            // scale_flag both 0, so ics_info is read.
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            individual_channel_stream(buffer, byteOffset, ref bitOffset, coderConfig, 0, 0);
        }



        /// <summary>
        /// Reads the window layout into a new ICS_INFO. Eight-short sequences read a 4-bit MaxSfb
        /// and 7 grouping bits. Other sequences read a 6-bit MaxSfb and prediction data whose form
        /// depends on the object type in coderConfig.
        /// </summary>
        private static ICS_INFO ics_info(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, int common_window)
        {
            ICS_INFO info = new ICS_INFO();

            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            info.WindowSequence = (WindowSequence)(byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 2);
            info.WindowShape = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            if (info.WindowSequence == WindowSequence.EIGHT_SHORT_SEQUENCE)
            {
                info.MaxSfb = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);

                // Each zero grouping bit starts a new group. Example: the bits 1,1,0,1,1,1,0
                // contain two zeros, so NumWindowGroups becomes 3.
                for (int i = 0; i < 7; i++)
                {
                    // bool 0 - значение false
                    if ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 0)
                    {
                        ++info.NumWindowGroups;
                    }
                }
            }
            else
            {
                info.MaxSfb = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 6);

                // bool  true / false
                var predictorDataPresent = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                if (predictorDataPresent)
                {
                    // Only AAC_MAIN reads a predictor reset and per-band prediction flags; other
                    // types read long-term prediction data instead.
                    if (coderConfig.AudioObjectType == Audio.MPEG_4_AudioObjectType.AAC_MAIN)
                    {
                        // bool  true / false
                        var predictorReset = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                        if (predictorReset)
                        {
                            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 5);
                        }

                        // A non-null limit requires SamplingFrequency to match exactly one of the
                        // rates listed in GetSpectralLimit.
                        PredictionSpectralLimit limit = GetSpectralLimit(coderConfig.SamplingFrequency);

                        // Reads one flag per band, up to the smaller of MaxSfb and the rate's
                        // limit. Example: MaxSfb 49 at 48000 Hz reads 40 flags.
                        int max = Math.Min(info.MaxSfb, limit.Pread_SFB_MAX);
                        var predictionUsed = new byte[max];
                        for (int i = 0; i < predictionUsed.Length; i++)
                        {
                            predictionUsed[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                        }
                    }
                    else
                    {
                        // bool  true / false
                        predictorDataPresent = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                        // predictorDataPresent now holds the bit just read, which gates the first
                        // long-term prediction block.
                        if (predictorDataPresent)
                        {

                            ltp_data(buffer, byteOffset, ref bitOffset, coderConfig, info.WindowSequence, info.MaxSfb);
                        }

                        // A second long-term prediction block is read only when common_window is
                        // positive.
                        if (common_window > 0)
                        {
                            // bool  true / false
                            predictorDataPresent = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                            if (predictorDataPresent)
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
        /// Reads a coupling element in this order: tag, switching flag, target list, domain and
        /// gain header, one channel stream, then per-list gain flags. num_gain_element_lists counts
        /// one list per target, plus one more for each CPE target whose left and right flags are
        /// both set.
        /// </summary>
        public static void coupling_channel_element(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
        {
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);

            // bool  true / false
            bool ind_sw_cce_flag = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
            var num_coupled_elements = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 3);
            int num_gain_element_lists = 0;
            // The arrays hold num_coupled_elements + 1 entries because the 3-bit field stores the
            // target count minus one, giving 1 to 8 targets.
            var cc_target_is_cpe = new bool[num_coupled_elements + 1];
            var cc_l = new bool[num_coupled_elements + 1];
            var cc_r = new bool[num_coupled_elements + 1];
            var cc_target_tag_select = new byte[num_coupled_elements + 1];

            for (int c = 0; c < num_coupled_elements + 1; c++)
            {
                num_gain_element_lists++;
                // bool  true / false
                cc_target_is_cpe[c] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                cc_target_tag_select[c] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);

                // cc_l and cc_r are read only for CPE targets; for single-channel targets they
                // stay false. Example: one SCE target and one CPE target with both flags set give
                // 1 + 1 + 1 = 3 gain lists.
                if (cc_target_is_cpe[c])
                {
                    // bool  true / false
                    cc_l[c] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                    // bool  true / false
                    cc_r[c] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);

                    if (cc_l[c] && cc_r[c])
                    {
                        num_gain_element_lists++;
                    }
                }
            }

            var cc_domain = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            var gain_element_sign = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
            var gain_element_scale = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 2);

            individual_channel_stream(buffer, byteOffset, ref bitOffset, coderConfig, 0, 0);

            var cge = new bool[num_gain_element_lists];
            var bool_ind_sw_flag = false;
            // The loop starts at 1, so the first list reads nothing here. Each later list reads
            // one flag, unless ind_sw_cce_flag is set, in which case no flags are read.
            for (int c = 1; c < num_gain_element_lists; c++)
            {
                if (ind_sw_cce_flag)
                {
                    bool_ind_sw_flag = true;
                }
                else
                {
                    // bool  true / false
                    cge[c] = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                    bool_ind_sw_flag = cge[c];
                }
            }
        }

        /// <summary>
        /// Uses the same layout as a single channel element: a 4-bit tag, then one channel stream
        /// with ics_info.
        /// </summary>
        private static void lfe_channel_element(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig)
        {
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            individual_channel_stream(buffer, byteOffset, ref bitOffset, coderConfig, 0, 0);
        }

        /// <summary>
        /// Reads a 4-bit tag, an alignment flag and a byte count, then that many bytes, which are
        /// discarded.
        /// </summary>
        private static void data_stream_element(byte[] buffer, int byteOffset, ref int bitOffset)
        {
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            var dataByteAlignFlag = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
            int count = (int)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);
            // A count of 255 is extended by another 8-bit value, so counts run from 0 to 510.
            if (count == 0xff)
            {
                count += (int)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);
            }

            if (dataByteAlignFlag)
            {
                // blocks start on a byte boundary, as in program_config_element
                bitOffset = byte_alignment(0, bitOffset);
            }

            var dataStreamBytes = new byte[count];
            for (int i = 0; i < count; i++)
            {
                dataStreamBytes[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);
            }
        }

        #endregion

        #region fill element

        /// <summary>
        /// парсинг заполняющего элемента
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        /// <returns></returns>
        private static void parse_fill_element(byte[] buffer, int byteOffset, ref int bitOffset)
        {


            // заполнение начинается с 4-и битового слова, как маркера для заполняющего элемента
            int count = (int)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            // A count of 15 is extended by the next 8 bits minus one. Counts therefore range from
            // 0 to 14 directly, or from 14 to 269 with the escape. Example: 15 followed by 10
            // gives 24.
            if (count == 0xf)
            {
                count += (int)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8) - 1;
            }

            // parse_extension_payload consumes the whole count and returns it, so the loop ends
            // after one payload; a count of 0 reads no payload at all.
            while (count > 0)
            {
                count -= parse_extension_payload(buffer, byteOffset, ref bitOffset, count);
            }
        }

        /// <summary>
        /// Writes one fill element at bitOffset sized from bitCount and returns how far bitOffset
        /// moved. When fewer than 24 bits remain in the buffer, it writes nothing and returns
        /// bitCount unchanged, which also ends FillEmptyFrame's loop.
        /// </summary>
        private static int create_fill_element(byte[] buffer, ref int bitOffset, int bitCount)
        {
            // запоминаем позицию
            int bitInit = bitOffset;

            if ((bitOffset + 24) > (buffer.Length * 8))
            {
                return bitCount;
            }

            // The first 24 bits are zeroed because WriteBits ORs into whatever the buffer already
            // holds.
            ClearBits(buffer, bitOffset, 24);

            // идентификатор SyntacticElementsIds.ID_FIL
            WriteBits((byte)SyntacticElementsIds.ID_FIL, buffer, ref bitOffset, 3);

            // Payload length in bytes, from the bits left after the 3-bit id and the 4-bit count.
            // Example: bitCount 29 gives (29 - 7) / 8 = 2.
            var count = (bitCount - 3 - 4) / 8;
            // Counts below 15 fit in the 4-bit field. Larger ones write 15, cap count with
            // Math.Min, and write an 8-bit extension derived from it.
            if (count < 0xf)
            {
                WriteBits((byte)count, buffer, ref bitOffset, 4);
            }
            else
            {
                WriteBits((byte)0x0f, buffer, ref bitOffset, 4);
                count = Math.Min(count - 1, 269);
                WriteBits((byte)(count - 14), buffer, ref bitOffset, 8);
            }

            // With EXT_FILL the payload writes its 4-bit type, then skips (count - 1) * 8 + 4 bits
            // without writing them. For count 2 that is 12 bits, so the element spans 3 + 4 + 4 +
            // 12 = 23 bits.
            create_extension_payload(buffer, ref bitOffset, count, ExtensionPayloadType.EXT_FILL);

            return bitOffset - bitInit;
        }

        #endregion

        /// <summary>
        /// Individual Channel Stream
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        /// <param name="coderConfig"></param>
        private static void individual_channel_stream(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, int common_window, int scale_flag)
        {
            // An 8-bit field is skipped before the window information.
            ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);

            // A default ICS_INFO with one group is used when common_window or scale_flag is
            // nonzero; every caller in this class passes 0 for both, so ics_info runs.
            ICS_INFO ics = new ICS_INFO();
            if (common_window == 0 && scale_flag == 0)
            {
                ics = ics_info(buffer, byteOffset, ref bitOffset, coderConfig, common_window);
            }

            section_data(buffer, byteOffset, ref bitOffset, coderConfig, ics);
        }

        private static void section_data(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, ICS_INFO icsInfo)
        {
            var window_sequence = icsInfo.WindowSequence;
            for (int g = 0; g < icsInfo.NumWindowGroups; g++)
            {
            }
        }

        /// <summary>
        /// Reads a 4-bit payload type, then enough bits that the payload, type included, spans cnt
        /// bytes. Fill data takes a 4-bit nibble plus cnt - 1 bytes; any other type takes cnt - 1
        /// bytes and 4 bits, read one bit at a time. Both branches return cnt. Example: cnt 3 reads
        /// 4 + 4 + 16 = 24 bits. parse_fill_element calls it only with cnt of at least 1, so
        /// neither array size is negative.
        /// </summary>
        private static int parse_extension_payload(byte[] buffer, int byteOffset, ref int bitOffset, int cnt)
        {
            int cntInit = 4;
            ExtensionPayloadType extensionPayloadType = (ExtensionPayloadType)(byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4);

            switch (extensionPayloadType)
            {
                case ExtensionPayloadType.EXT_FILL_DATA:
                    ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 4); //fill_nibble

                    var filler = new byte[cnt - 1];
                    for (int i = 0; i < filler.Length; i++)
                    {
                        filler[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 8);
                    }
                    return cnt;

                default:
                    var unknownData = new byte[(8 * (cnt - 1)) + cntInit];
                    for (int i = 0; i < unknownData.Length; i++)
                    {
                        unknownData[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                    }
                    return cnt;
            }
        }

        /// <summary>
        /// Writes the 4-bit type and returns the bits used after it. EXT_FILL_DATA writes a zero
        /// nibble and cnt - 1 filler bytes, returning (cnt - 1) * 8 + 4. EXT_FILL advances
        /// bitOffset by the same amount without writing. Any other type writes only the type and
        /// returns 0. create_fill_element ignores this return value and measures the offset
        /// instead.
        /// </summary>
        private static int create_extension_payload(byte[] buffer, ref int bitOffset, int cnt, ExtensionPayloadType extensionPayloadType)
        {
            // одно слово
            WriteBits((byte)extensionPayloadType, buffer, ref bitOffset, 4);

            switch (extensionPayloadType)
            {
                case ExtensionPayloadType.EXT_FILL_DATA:
                    WriteBits((byte)0x00, buffer, ref bitOffset, 4);
                    for (int i = 0; i < cnt - 1; i++)
                    {
                        WriteBits((byte)0xa5, buffer, ref bitOffset, 8);
                    }
                    return ((cnt - 1) * 8) + 4;

                case ExtensionPayloadType.EXT_FILL:
                    int length = (cnt - 1) * 8 + 4;
                    bitOffset += length;
                    return length;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reads long-term prediction data. ER_AAC_LD reads an update flag with an optional 10-bit
        /// field, while other types read an 11-bit field instead. Both then read 3 bits, followed
        /// by one flag per band up to min(max_sfb, MAX_LTP_LONG_SFB). ER_AAC_LD always reads these
        /// flags; other types read them only outside eight-short windows. Example: max_sfb 49 reads
        /// 40 flags, and 12 reads 12.
        /// </summary>
        private static void ltp_data(byte[] buffer, int byteOffset, ref int bitOffset, AudioSpecificConfig coderConfig, WindowSequence window_sequence, ushort max_sfb)
        {
            if (coderConfig.AudioObjectType == Audio.MPEG_4_AudioObjectType.ER_AAC_LD)
            {
                // bool  true / false
                var ltp_lag_update = ((byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1);
                if (ltp_lag_update)
                {
                    ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 10);
                }

                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 3);

                var long_used = new bool[Math.Min(max_sfb, MAX_LTP_LONG_SFB)];
                for (int i = 0; i < long_used.Length; i++)
                {
                    long_used[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
                }
            }
            else
            {
                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 11);
                ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 3);

                if (window_sequence != WindowSequence.EIGHT_SHORT_SEQUENCE)
                {
                    var long_used = new bool[Math.Min(max_sfb, MAX_LTP_LONG_SFB)];
                    for (int i = 0; i < long_used.Length; i++)
                    {
                        long_used[i] = (byte)ToolsClass.ReadBits(buffer, byteOffset, ref bitOffset, 1) == 1;
                    }
                }
            }
        }

        /// <summary>
        /// Rounds bitOffset up so its distance from bitInit is a multiple of 8, and returns it
        /// unchanged when already aligned. Example: bitInit 0 with bitOffset 13 gives 16; bitInit 3
        /// with bitOffset 13 gives 19.
        /// </summary>
        private static int byte_alignment(int bitInit, int bitOffset)
        {
            var currentBits = bitOffset - bitInit;
            var tail = currentBits % 8;
            return bitOffset + (tail == 0 ? 0 : 8 - tail);
        }

        /// <summary>
        /// сечения данных для каждого окна или каждой группы окон
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="bitOffset"></param>
        /// <param name="window_sequence"></param>
        private static void section_data(byte[] buffer, ref int bitOffset, WindowSequence window_sequence)
        {
        }





        #region Private methods

        /// <summary>
        /// Looks up prediction limits for an exact sampling rate in Hz. Only the twelve rates below
        /// are listed; any other value, including 7350 and the -1 returned for unknown indexes,
        /// gives null.
        /// </summary>
        private static PredictionSpectralLimit GetSpectralLimit(int samplingFrequence)
        {
            switch (samplingFrequence)
            {
                case 96000:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 33,
                        PredictorsNumber = 512,
                        MaximumFrequency = 24000
                    };

                case 88200:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 33,
                        PredictorsNumber = 512,
                        MaximumFrequency = 22050
                    };

                case 64000:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 38,
                        PredictorsNumber = 664,
                        MaximumFrequency = 20750
                    };

                case 48000:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 40,
                        PredictorsNumber = 672,
                        MaximumFrequency = 15750
                    };

                case 44100:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 40,
                        PredictorsNumber = 672,
                        MaximumFrequency = 14470.31
                    };

                case 32000:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 40,
                        PredictorsNumber = 672,
                        MaximumFrequency = 10500
                    };

                case 24000:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 41,
                        PredictorsNumber = 652,
                        MaximumFrequency = 7640.63
                    };

                case 22050:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 41,
                        PredictorsNumber = 652,
                        MaximumFrequency = 7019.82
                    };

                case 16000:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 37,
                        PredictorsNumber = 664,
                        MaximumFrequency = 5187.5
                    };

                case 12000:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 37,
                        PredictorsNumber = 664,
                        MaximumFrequency = 3890.63
                    };

                case 11025:
                    return new PredictionSpectralLimit()
                    {
                        SamplingFrequency = samplingFrequence,
                        Pread_SFB_MAX = 37,
                        PredictorsNumber = 664,
                        MaximumFrequency = 3574.51
                    };

                case 8000:
                    return new PredictionSpectralLimit()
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

        /// <summary>
        /// Walks totalCount bits from bit offset, one byte at a time. In each byte it takes up to 8
        /// - bitOffset bits and ANDs the byte with operand[bitOffset, count]. Example: offset 13
        /// with 24 bits touches byte 1 (position 5, 3 bits), bytes 2 and 3 (8 bits each) and byte 4
        /// (5 bits).
        /// </summary>
        private static void ClearBits(byte[] buffer, int offset, int totalCount)
        {
            while (totalCount > 0)
            {
                var bitOffset = offset % 8;

                // смещение в байтовом значении
                var byteOffset = bitOffset == 0 ? (offset / 8) : (int)Math.Ceiling((double)offset / 8) - 1;

                var count = Math.Min(totalCount, 8 - bitOffset);

                // The row is the position inside the byte and the column is the bit count, so
                // count always stays between 1 and 8 minus the row.
                buffer[byteOffset] &= operand[bitOffset, count];

                totalCount -= count;
                offset += count;
            }
        }

        /// <summary>
        /// ORs count bits of value into buffer starting at bit offset, most significant first, and
        /// advances offset by count; target bits already set stay set. For a byte, these are its
        /// lowest count bits. Wider values are taken from the byte array that BitConverter
        /// produces, starting at index ceil(count / 8) - 1 and moving down. value may be a byte,
        /// byte[], short, int, long or double; any other type throws.
        /// </summary>
        private static void WriteBits(object value, byte[] buffer, ref int offset, int count)
        {
            // преобразование выбранного типа данных в битики
            byte[] bytes = null;
            if (value is byte[])
            {
                bytes = (byte[])value;
            }
            else if (value is byte)
            {
                bytes = new byte[] { (byte)value };
            }
            else if (value is short)
            {
                bytes = BitConverter.GetBytes((short)value);
            }
            else if (value is int)
            {
                bytes = BitConverter.GetBytes((int)value);
            }
            else if (value is long)
            {
                bytes = BitConverter.GetBytes((long)value);
            }
            else if (value is double)
            {
                bytes = BitConverter.GetBytes((double)value);
            }
            else
            {
                throw new Exception(String.Format(" -- неизвестный тип значения для записи в буфер: {0}", value));
            }

            // последний байт источника
            var byteSource = Math.Max((int)Math.Ceiling((double)count / 8) - 1, 0);
            // Throws when count needs more source bytes than value provides, for example 9 bits
            // from a single byte.
            if (byteSource > bytes.Length - 1)
            {
                throw new Exception(String.Format(" -- номер байта источника ({0}) превышает размер источника ({1})", byteSource, bytes.Length));
            }

            int countMax;
            var bitOffsetSource = 0;
            int byteOffsetTarget;
            while (true)
            {
                // The first pass takes the partial top group (count % 8 bits, or 8 when count is a
                // multiple of 8), and later passes take 8. Shifting left by bitOffsetSource drops
                // the unused high bits of the source byte.
                countMax = count <= 8 ? count : count % 8;
                if (countMax == 0)
                {
                    countMax = 8;
                }

                // размер последнего байта источника, который неоходимо записать
                // если нулевое значение, тогда значение кратно 8-и (записываем весь байт)
                bitOffsetSource = count % 8;
                if (bitOffsetSource > 0)
                {
                    bitOffsetSource = 8 - bitOffsetSource;
                }

                // смещение в битах приемника
                var bitOffsetTarget = offset % 8;

                // смещение в байтах приемника
                byteOffsetTarget = bitOffsetTarget == 0 ? (offset / 8) : (int)Math.Ceiling((double)offset / 8) - 1;
                // byteOffsetTarget equals floor(offset / 8) for any non-negative offset; an offset
                // outside the buffer throws.
                if (byteOffsetTarget < 0 || byteOffsetTarget > buffer.Length - 1)
                {
                    throw new Exception(String.Format(" -- некорректный номер байта приёмника: {0}", byteOffsetTarget));
                }

                var temp = bytes[byteSource--];
                // The source bits, now at the top of temp, are shifted right into position
                // bitOffsetTarget of the target byte. Example: writing 6 in 3 bits at offset 13
                // ORs 0xC0 >> 5 = 0x06 into byte 1.
                buffer[byteOffsetTarget] |= (byte)(((byte)(temp << bitOffsetSource)) >> bitOffsetTarget);
                // When the group runs past the end of the byte, the bits that did not fit go into
                // the next byte. The shifted source is moved left by 8 minus the position, and the
                // (byte) cast keeps only the spilled bits. Example: 3 bits at position 6 put 2
                // bits in this byte and 1 at the top of the next.
                if ((bitOffsetTarget + countMax) > 8)
                {
                    if (bitOffsetTarget > 0)
                    {
                        bitOffsetTarget = 8 - bitOffsetTarget;
                    }

                    // проверка на выход смещения за границы приемника
                    if ((byteOffsetTarget += 1) > buffer.Length - 1)
                    {
                        throw new Exception(String.Format(" -- номер байта приёмника ({0}) превышает размер приёмника ({1})", byteOffsetTarget, buffer.Length));
                    }

                    buffer[byteOffsetTarget] |= (byte)(((byte)(temp << bitOffsetSource)) << bitOffsetTarget);
                }

                // уменьшаем счетчик
                count -= countMax;

                // уменьшаем смещение
                offset += countMax;

                // The loop ends when all count bits are written or the source bytes run out.
                if (count <= 0)
                {
                    break;
                }

                if (byteSource < 0)
                {
                    break;
                }
            };
        }



        #endregion
    }
}
