/*
 * Static helpers for H.264 byte streams: they scan Annex B data for start codes, read the one-byte
 * NAL unit header and act on the unit type. With this they pull out and parse an SPS, classify a
 * frame, collect SPS/PPS units as codec extra data, or convert between start-code framing and AVC
 * length-prefixed framing. Each scan uses the Find extension to locate a start code and takes the
 * bytes up to the next code, or the end, as the current unit. The Annex B to AVC converter pads
 * its output with a filler unit built by FillEmptyFrame. The AVC to Annex B converter can insert
 * caller-supplied SPS/PPS bytes before IDR slices.
 */
using System;
using System.Linq;
using log4net;

namespace Peldatro.AudioVideoFormats.H264
{
    /// <summary>
    /// Searches with the three-byte NextNalStartCode also match the last three bytes of every
    /// four-byte code, so those scans find units introduced by either form.
    /// </summary>
    public abstract class H264Core
    {
        /// <summary>
        /// Код, разделяющий два блока в потоке H.264 в формате Annex B (первый из них).
        /// </summary>
        public static byte[] FirstNalStartCode { get; } = new byte[] {0x00, 0x00, 0x00, 0x01};

        /// <summary>
        /// Код, разделяющий два блока в потоке H.264 в формате Annex B (все последующие).
        /// </summary>
        public static byte[] NextNalStartCode { get; } = new byte[] {0x00, 0x00, 0x01};

        /// <summary>
        /// Возвращает структуру последовательности (syncpoints)
        /// </summary>
        /// <param name="framePtr">Адрес начала кадра в памяти.</param>
        /// <param name="frameLength">ларина кадра в байтах.</param>
        /// <returns>Если структура найдена, то <see cref="H264SeqParameter"/>, иначе <c>null</c></returns>
        public static H264SeqParameter GetH264SeqParameter(IntPtr framePtr, int frameLength)
        {
            // Copies frameLength bytes of unmanaged memory into a managed array for the byte-array
            // overload; no log is passed on.
            var frame = new byte[frameLength];
            System.Runtime.InteropServices.Marshal.Copy(framePtr, frame, 0, frameLength);
            return GetH264SeqParameter(frame);
        }

        /// <summary>
        ///     Возвращает структуру последовательности (syncpoints).
        /// </summary>
        /// <param name="data">Кадр H264.</param>
        /// <param name="log">Log object to write log info.</param>
        /// <returns>Если структура найдена, то <see cref="H264SeqParameter" />, иначе <c>null</c></returns>
        public static H264SeqParameter GetH264SeqParameter(byte[] data, ILog log = null)
        {
            int byteOffsetCopy = 0;
            int startCodeOffsetCopy = data.Find(NextNalStartCode, 0, data.Length);

            while (startCodeOffsetCopy > -1)
            {
                // Bit offset 1 steps over forbidden_zero_bit; the first read then skips the two
                // nal_ref_idc bits and the second takes the five-bit nal_unit_type from the byte
                // after the start code.
                byteOffsetCopy = 1;
                ByteController.ReadBits(data, startCodeOffsetCopy + NextNalStartCode.Length, ref byteOffsetCopy, 2);
                int  type = (int)ByteController.ReadBits(data, startCodeOffsetCopy + NextNalStartCode.Length, ref byteOffsetCopy, 5);
                // First byte after the one-byte NAL header, where the SPS payload starts.
                var  newOffset = startCodeOffsetCopy + NextNalStartCode.Length + 1;
                startCodeOffsetCopy = data.Find(NextNalStartCode, newOffset, data.Length - newOffset);
                // Example: start code at 0, so newOffset is 4, and next start code at 20 gives
                // lenPack = 20 - 4 - 1 = 15.
                int lenPack = (startCodeOffsetCopy > 0 ? startCodeOffsetCopy : data.Length) - newOffset - 1;                
     
                // Every type other than SPS, listed or not, just lets the loop move on to the next
                // start code; the first SPS found ends the scan.
                switch ((NalUnitTypes)type)
                {
                    case NalUnitTypes.SliceLayerNonIDR:
                    case NalUnitTypes.SliceDataPartitionLayerA:
                    case NalUnitTypes.SliceDataPartitionLayerB:
                    case NalUnitTypes.SliceDataPartitionLayerC:
                    case NalUnitTypes.SliceLayerIDR:
                    case NalUnitTypes.SEI:
                    case NalUnitTypes.PicParameterSet:
                    case NalUnitTypes.AccessUnitDelimiter:
                    case NalUnitTypes.FillerData:
                        break;
                    case NalUnitTypes.SeqParameterSet:
                        byteOffsetCopy = newOffset;
                        return new H264SeqParameter(data, lenPack, ref byteOffsetCopy, log);
                }
            }
            // Reached only when no unit of type SPS exists in the data.
            return null;
        }

        /// <summary>
        ///     Проверяет, содержит ли данный массив байт необходимую для инициализации последовательность SPS.
        /// </summary>
        /// <param name="frame">Проверяемый массив байт.</param>
        /// <returns>true, если последовательность содержится; иначе - false.</returns>
        public static bool ContainsH264SeqParameter(byte[] frame)
        {
            int byteOffset = 0;
            int startCodeOffset = frame.Find(NextNalStartCode, 0, frame.Length);
            while (startCodeOffset > -1)
            {
                // Offset 3 skips forbidden_zero_bit and nal_ref_idc, so the read yields only the
                // five type bits.
                byteOffset = 3;
                if ((int)ByteController.ReadBits(frame, startCodeOffset + NextNalStartCode.Length, ref byteOffset, 5) ==
                    (int)NalUnitTypes.SeqParameterSet)
                {
                    return true;
                }
                // The next search starts one byte after the current match, so every start code in
                // the frame is examined in turn.
                startCodeOffset = frame.Find(NextNalStartCode, startCodeOffset + 1, frame.Length - startCodeOffset - 1);
            }
            return false;
        }

        /// <summary>
        /// Classifies a frame by its first slice unit within the first length bytes: type 1 or 5 is
        /// decided from the slice header, types 2–4 and 6–9 are passed over, and any other type
        /// gives Unknown. A frame holding only passed-over units, such as SPS plus PPS, yields
        /// VideoHead.
        /// </summary>
        public static FrameType GetFrameType(byte[] content, int length)
        {
            var startByte = 0;

            var index = content.Find(NextNalStartCode, startByte, length);
            while (index > -1)
            {
                startByte = index + NextNalStartCode.Length;
                // The low five bits of the header byte are the NAL type; the post-increment leaves
                // startByte on the first slice header byte.
                switch ((int)content[startByte++] & 31)
                {
                    case 1:
                    case 5:
                        return SliceTypeToFrameType(content, startByte);
                    case 2:
                    case 3:
                    case 4:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        index = content.Find(NextNalStartCode, startByte, length - startByte);
                        if (index < 0)
                        {
                            // No later start code, so every unit seen was of a passed-over type.
                            return FrameType.VideoHead;
                        }
                        break;
                    default:
                        return FrameType.Unknown;
                }
            }
            return FrameType.Unknown;
        }

        private static FrameType SliceTypeToFrameType(byte[] content, int startByte)
        {
            int offsetCopy = 0;
            // The first Exp-Golomb value is first_mb_in_slice and is discarded; the second, read
            // on from the same bit offset, is slice_type.
            ByteController.Exp_Golomb_Coded_Value(content, startByte, ref offsetCopy);
            return ((byte)ByteController.Exp_Golomb_Coded_Value(content, startByte, ref offsetCopy)).H264SliceTypeToFrameType();
        }

        /// <summary>
        ///     Заполняет фрейм специальным пустым фреймом, при условии наличия достаточно места в буфере. Древние браузеры
        ///     считают, что если нет стартового кода - то это сбойный кадр, и что надо закрывать видеоперекачку.
        /// </summary>
        /// <param name="buffer">Буфер, в котором нужно сформировать пустой фрейм.</param>
        /// <param name="byteTotal">Десятичное число, обозначающее сколько байт НУЖНО записать (сейчас или в дальнейшем).</param>
        /// <param name="byteOffset">Смещение, с учетом которого нужно записать блок.</param>
        public static int FillEmptyFrame(byte[] buffer, int byteTotal, int byteOffset = -1)
        {
            // Writing starts one byte after byteOffset, so the default of -1 starts at index 0.
            int byteOffsetCopy = byteOffset + 1;
            int startCodeLen = NextNalStartCode.Length;
            // строгой сверки Length - нет. те исключается возможность записи последнего байта (это может оказаться
            // ИТ-образным подходом, но соответствует механизмам обработки кадров в Html5player).
            // второе условие обеспечивает хоть какой-то минимальный размер кадра.
            if (Math.Min(byteTotal, buffer.Length) - byteOffsetCopy - 1 > 2 + startCodeLen)
            {
                // Writes a start code, header byte 0x0C (NAL type 12, filler data), 0xFF bytes and
                // a final 0x80 at index limit-1, with limit = min(byteTotal, buffer.Length).
                // Example: buffer and byteTotal 10, offset -1: 9 > 5 passes, bytes 0–2 are the
                // start code, 3 is 0x0C, 4–8 are 0xFF, 9 is 0x80.
                Buffer.BlockCopy(NextNalStartCode, 0, buffer, byteOffsetCopy, startCodeLen);
                byteOffsetCopy += startCodeLen;
                buffer[byteOffsetCopy] = 0x0C;
                while (++byteOffsetCopy < Math.Min(byteTotal, buffer.Length) - 1)
                {
                    buffer[byteOffsetCopy] = 0xFF;
                }
                buffer[byteOffsetCopy] = 0x80;
            }
            // Returns the index of the final 0x80 when the unit was written, otherwise
            // byteOffset+1; ConvertAnnexBToAVCStream compares against this to tell the cases
            // apart.
            return byteOffsetCopy;
        }

        /// <summary>
        ///     Определяет тип NAL-блока по соответствующим флагам.
        /// </summary>
        /// <param name="buffer">Массив байт с контейнером NAL-блока.</param>
        /// <param name="offset">Смещение в массиве до начала контейнера NAL-блока.</param>
        /// <param name="nalUnitType">Тип NAL-блока.</param>
        /// <returns>
        ///     <c>true</c>, если определение типа NAL-блока прошло успешно; иначе - <c>false</c>.
        /// </returns>
        /// <remarks>
        ///     Определение типа NAL-блока прошло неуспешно в том случае, если <paramref name="offset" /> указывает за пределы массива
        ///     байт <paramref name="buffer" /> или
        ///     один из битов, которыми не должен оканчиваться валидный тип NAL-блока, установлен в "1".
        /// </remarks>
        public static bool TryGetNalUnitType(byte[] buffer, int offset, out NalUnitTypes nalUnitType)
        {
            // Set first so the out value is defined on every failure path.
            nalUnitType = NalUnitTypes.Unspecified0;

            if (buffer == null || offset >= buffer.Length)
            {
                return false;
            }

            // The top bit is forbidden_zero_bit; a set bit means the byte cannot be a valid NAL
            // header.
            if ((buffer[offset] >> 7) != 0)
            {
                return false;
            }

            nalUnitType = (NalUnitTypes)(buffer[offset] & 0x001F);
            return true;
        }

        /// <summary>
        ///     Определяет тип NAL-блока по соответствующим флагам.
        /// </summary>
        /// <param name="buffer">Массив байт с контейнером NAL-блока.</param>
        /// <param name="nalUnitType">Тип NAL-блока.</param>
        /// <returns>
        ///     <c>true</c>, если определение типа NAL-блока прошло успешно; иначе - <c>false</c>.
        /// </returns>
        /// <remarks>
        ///     Определение типа NAL-блока прошло неуспешно в том случае, если массив байт <paramref name="buffer" /> пуст или
        ///     один из битов, которыми не должен оканчиваться валидный тип NAL-блока, установлен в "1".
        /// </remarks>
        public static bool TryGetNalUnitType(byte[] buffer, out NalUnitTypes nalUnitType)
        {
            // Offset 0 means the buffer must begin with the header byte itself, not a start code.
            return TryGetNalUnitType(buffer, 0, out nalUnitType);
        }

        /// <summary>
        /// Concatenates the SPS and PPS units of data, each with its four-byte start code, into a
        /// new array; returns null when there are none.
        /// </summary>
        public static byte[] GetCodecExtraData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            byte[] codecExtraData = null;

            // Data no longer than one four-byte start code cannot hold a unit.
            if (data.Length > FirstNalStartCode.Length)
            {
                int type = 0;
                int firstNalUnitStartCodeIndex = 0;
                int nextNalUnitStartCodeIndex = 0;
                int forwardIndex = 0;
                int codecExtraDataLength = 0;
                bool isSpsCodecExist = false;
                bool isPpsCodecExist = false;

                // Only four-byte start codes delimit units here.
                var nextNalUnitIndex = data.Find(FirstNalStartCode, 0, data.Length);

                // Stops once both an SPS and a PPS have been copied; repeated SPS or PPS units met
                // before that are all kept.
                while (nextNalUnitIndex != -1 && !(isSpsCodecExist && isPpsCodecExist))
                {
                    firstNalUnitStartCodeIndex = nextNalUnitIndex + FirstNalStartCode.Length;
                    nextNalUnitIndex = data.Find(FirstNalStartCode, firstNalUnitStartCodeIndex,
                        data.Length - firstNalUnitStartCodeIndex);

                    type = data[firstNalUnitStartCodeIndex] & 0x1F;

                    // Unit length plus its start code. Example: SPS code at 0, header at 4, next
                    // code at 14 gives 14 - 4 + 4 = 14 bytes copied from index 0.
                    var lenPack = (nextNalUnitIndex > -1 ? nextNalUnitIndex : data.Length) -
                                  firstNalUnitStartCodeIndex + FirstNalStartCode.Length;

                    switch ((NalUnitTypes)type)
                    {
                        case NalUnitTypes.SeqParameterSet:
                        case NalUnitTypes.PicParameterSet:
                            // The new unit is appended at the current end of the collected bytes.
                            forwardIndex = codecExtraDataLength;
                            codecExtraDataLength += lenPack;

                            if (codecExtraData == null)
                            {
                                codecExtraData = new byte[codecExtraDataLength];
                            }
                            else
                            {
                                Array.Resize(ref codecExtraData, codecExtraDataLength);
                            }

                            Buffer.BlockCopy(data, firstNalUnitStartCodeIndex - FirstNalStartCode.Length,
                                codecExtraData, forwardIndex, lenPack);

                            isSpsCodecExist = isSpsCodecExist || type == (int)NalUnitTypes.SeqParameterSet;
                            isPpsCodecExist = isPpsCodecExist || type == (int)NalUnitTypes.PicParameterSet;
                            break;
                    }
                }
            }

            return codecExtraData;
        }

        /// <summary>
        /// Rewrites the units in the first srcLength bytes of src as AVC units at dst from
        /// dstOffset, each preceded by a nalSizeFieldLength-byte size, growing dst as needed. Then
        /// pads to dstFullLength and returns the index after the last byte written.
        /// </summary>
        public static int ConvertAnnexBToAVCStream(byte[] src, int srcLength, ref byte[] dst, int dstOffset,
            int dstFullLength, int nalSizeFieldLength)
        {
            int dstIndex = dstOffset;

            if (srcLength > 0)
            {
                var nextNALUnitIndex = src.Find(NextNalStartCode, 0,
                    srcLength);
                int nextNextNALUnitIndex;
                int copyLength = 0;

                while (nextNALUnitIndex != -1)
                {
                    nextNextNALUnitIndex = nextNALUnitIndex + NextNalStartCode.Length;

                    nextNALUnitIndex = src.Find(NextNalStartCode, nextNextNALUnitIndex,
                        srcLength - nextNextNALUnitIndex);

                    copyLength = (nextNALUnitIndex > -1 ? nextNALUnitIndex : srcLength) - nextNextNALUnitIndex;

                    // Adjacent start codes give an empty unit, which is skipped.
                    if (copyLength > 0)
                    {
                        // A trailing zero is the first byte of a following four-byte start code
                        // whose last three bytes were matched. Example: AA BB 00 00 00 01 matches
                        // at index 3, and copyLength 3 drops to 2.
                        if (src[nextNextNALUnitIndex + copyLength - 1] == 0)
                        {
                            copyLength--;
                        }

                        if (dst == null)
                        {
                            dst = new byte[dstIndex + copyLength + nalSizeFieldLength];
                        }
                        else if (dst.Length < dstIndex + copyLength + nalSizeFieldLength)
                        {
                            Array.Resize(ref dst, dstIndex + copyLength + nalSizeFieldLength);
                        }

                        // The size prefix goes first; WriteBytes advances dstIndex past it before
                        // the payload copy.
                        ByteController.WriteBytes(copyLength, dst, ref dstIndex, nalSizeFieldLength);

                        Buffer.BlockCopy(src, nextNextNALUnitIndex, dst, dstIndex, copyLength);
                        dstIndex += copyLength;
                    }
                }
            }

            // new extend empty nal unit
            if (dstIndex < dstFullLength)
            {
                if (dst == null)
                {
                    dst = new byte[dstFullLength];
                }
                else if (dst.Length < dstFullLength)
                {
                    Array.Resize(ref dst, dstFullLength);
                }

                // Example: dstFullLength 100, dstIndex 80, size field 4 gives 16; prefix 16 moves
                // dstIndex to 84, the filler unit 0x0C, fourteen 0xFF, 0x80 follows, ending at
                // 100.
                int fillEmptyLen = dstFullLength - dstIndex - nalSizeFieldLength;

                if (nalSizeFieldLength < fillEmptyLen)
                {
                    ByteController.WriteBytes(fillEmptyLen, dst, ref dstIndex, nalSizeFieldLength);

                    // emptyFrame has room for a three-byte start code in front, which
                    // FillEmptyFrame writes and the copy below skips.
                    int firstNalTypePos = NextNalStartCode.Length;
                    int emptyLen = fillEmptyLen + firstNalTypePos;
                    byte[] emptyFrame = new byte[emptyLen];

                    // Equal to emptyLen-1 only when FillEmptyFrame wrote the whole unit, which
                    // needs emptyLen above 6.
                    if (FillEmptyFrame(emptyFrame, emptyLen) == emptyLen - 1)
                    {
                        Buffer.BlockCopy(emptyFrame, firstNalTypePos, dst, dstIndex, emptyLen - firstNalTypePos);
                        dstIndex += emptyLen - firstNalTypePos;
                    }
                }

                // Zeroes whatever remains, including all of it when no filler unit fit.
                while (dstIndex < dstFullLength)
                {
                    dst[dstIndex++] = 0;
                }
            }

            return dstIndex;
        }

        /// <summary>
        /// Turns AVC length-prefixed units from srcOffset into Annex B units in dst and returns the
        /// number of bytes written; dst may be longer than that.
        /// </summary>
        public static int ConvertAVCStreamToAnnexB(byte[] src, int srcOffset, ref byte[] dst, int nalSizeFieldLength,
            byte[] spsPps)
        {
            int spsPpsLength = spsPps?.Length ?? 0;
            int validSrcLength = src.Length - srcOffset;
            int dstIndex = 0;

            // With a non-positive size field width nothing is converted, 0 is returned and dst is
            // left as is.
            if (nalSizeFieldLength > 0)
            {
                if (dst == null)
                {
                    dst = new byte[validSrcLength + spsPpsLength];
                }
                else if (dst.Length < validSrcLength + spsPpsLength)
                {
                    Array.Resize(ref dst, validSrcLength + spsPpsLength);
                }

                // True while SPS/PPS should precede the next IDR slice.
                bool isNeedWriteSpsPps = true;
                bool isFirstFrame = true;
                int nalUnitSize;
                int nalUnitType;

                for (int sourceByteOffset = srcOffset; sourceByteOffset < src.Length;)
                {
                    nalUnitSize = (int)ByteController.ReadBytes(src, ref sourceByteOffset, nalSizeFieldLength);

                    // A zero or negative size, or a unit running past src, ends the conversion.
                    if (nalUnitSize <= 0 || sourceByteOffset + nalUnitSize > src.Length)
                    {
                        break;
                    }

                    nalUnitType = src[sourceByteOffset] & 0x1F;

                    // optional write sps/pps
                    if (isNeedWriteSpsPps && nalUnitType == (int)NalUnitTypes.SliceLayerIDR)
                    {
                        if (spsPpsLength > 0)
                        {
                            // spsPps is copied verbatim, so it must carry its own start codes, as
                            // the output of GetCodecExtraData does.
                            Buffer.BlockCopy(spsPps, 0, dst, dstIndex, spsPpsLength);
                            dstIndex += spsPps.Length;
                        }

                        isNeedWriteSpsPps = false;
                    }
                    else if (!isNeedWriteSpsPps && nalUnitType == (int)NalUnitTypes.SliceLayerNonIDR)
                    {
                        // A non-IDR slice re-arms insertion. Example: IDR, IDR, P, IDR gets
                        // SPS/PPS before the first and fourth units only.
                        isNeedWriteSpsPps = true;
                    }

                    // Units of type 0 or 24–31 are left out of the output but still stepped over
                    // below.
                    if (nalUnitType > 0 && nalUnitType < 24)
                    {
                        // The first written unit gets the four-byte start code, all later ones the
                        // three-byte code.
                        if (isFirstFrame)
                        {
                            dst[dstIndex++] = 0;
                            dst[dstIndex++] = 0;
                            dst[dstIndex++] = 0;
                            dst[dstIndex++] = 1;
                            isFirstFrame = false;
                        }
                        else
                        {
                            dst[dstIndex++] = 0;
                            dst[dstIndex++] = 0;
                            dst[dstIndex++] = 1;
                        }

                        if (dst.Length < dstIndex + nalUnitSize)
                        {
                            Array.Resize(ref dst, dstIndex + nalUnitSize);
                        }

                        Buffer.BlockCopy(src, sourceByteOffset, dst, dstIndex, nalUnitSize);
                        dstIndex += nalUnitSize;
                    }

                    sourceByteOffset += nalUnitSize;
                }
            }

            return dstIndex;
        }
    }
}
