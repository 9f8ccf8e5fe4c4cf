/*
 * Packs and unpacks integers in byte arrays at byte and bit granularity, most significant bit
 * first. It also converts between hex text and bytes and decodes Exp-Golomb codes. Readers and
 * writers share a caller-held offset passed by ref, and each call advances it past what it
 * consumed, so consecutive calls walk a buffer field by field. The bit reader and bit writer use
 * the same layout: bit 0 of a bit offset is the top bit of the first byte. A value written into a
 * zeroed buffer with WriteBits therefore reads back unchanged with ReadBits at the same offset and
 * width.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace Peldatro
{
    public static class ByteController
    {
        /// <summary>
        /// Прочитать блок из буфера
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="block"></param>
        public static void ReadBlock(byte[] buffer, ref int offset, byte[] block)
        {
            // The size of block sets how many bytes are read, and offset then moves past them.
            Buffer.BlockCopy(buffer, offset, block, 0, block.Length);
            offset += block.Length;
        }
        /// <summary>
        /// Прочитать (байты) из буфера
        /// </summary>
        public static long ReadBytes(byte[] buffer, int count)
        {
            // Reads from the start of the buffer; the advanced offset is thrown away.
            int offset = 0;
            return ReadBytes(buffer, ref offset, count);
        }
        /// <summary>
        /// Reads count bytes as a big-endian integer: {0x01, 0x02} with count 2 gives 0x0102 = 258.
        /// Above 8 bytes the earliest bytes are shifted out of the long, and 8 bytes whose first
        /// byte is 0x80 or more give a negative result.
        /// </summary>
        public static long ReadBytes(byte[] buffer, ref int offset, int count)
        {
            long result = 0;
            for (int i = 0; i < count; i++)
            {
                // The check runs per byte, so when the buffer runs out the offset has already
                // moved past the bytes read before the throw, and the exception receives the
                // offset reached rather than count.
                if (offset >= buffer.Length)
                {
                    throw new NotEnoughBufferDataException(buffer.Length, offset);
                }
                result <<= 8;
                result += buffer[offset++] & 0x0FF;
            }

            return result;
        }
        /// <summary>
        /// Прочитать биты из буфера со смещением
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="bitCount"></param>
        /// <returns></returns>
        public static double ReadBits(byte[] buffer, ref int offset, int bitCount)
        {
            // The bit offset counts from the first byte of the buffer.
            return ReadBits(buffer, 0, ref offset, bitCount);
        }
        /// <summary>
        /// Reads bitCount bits MSB-first, starting offset bits after startByte, and advances offset
        /// by one per bit; offset stays relative to startByte. Example: buffer {0xA0} (10100000),
        /// offset 0, bitCount 3 reads 1, 0, 1 and returns 4 + 0 + 1 = 5 with offset 3. If the first
        /// byte is already past the buffer, it returns 0 and leaves offset unchanged.
        /// </summary>
        public static double ReadBits(byte[] buffer, int startByte, ref int offset, int bitCount)
        {
            double result = 0;
            int byteOffset = startByte + offset / 8;
            if (byteOffset <= buffer.Length - 1)
            {
                // BitArray numbers a byte's bits from the least significant, so index 7 is the top
                // bit, and 7 - offset % 8 converts the MSB-first position into that numbering.
                byte[] bytes = new byte[] { buffer[byteOffset] };
                BitArray bits = new BitArray(bytes);

                int bitIndex = 7 - offset % 8;
                for (int i = 1; i <= bitCount; i++)
                {
                    if (bits[bitIndex])
                    {
                        // The i-th bit read carries weight 2^(bitCount - i), so the first bit is
                        // the most significant. The result is a double, so widths above 53 bits
                        // lose precision.
                        result += Math.Pow(2, (bitCount - i));
                    }

                    bitIndex--;

                    // Crossing into the next byte reloads the bit view and restarts at its top
                    // bit.
                    if (bitIndex == -1)
                    {
                        byteOffset++;
                        // Running off the end stops early: offset still counts the last bit read
                        // and the result keeps only the bits read so far, unshifted.
                        if (byteOffset > buffer.Length - 1)
                        {
                            offset++;
                            break;
                        }

                        bytes = new byte[] { buffer[byteOffset] };
                        bits = new BitArray(bytes);
                        bitIndex = 7;
                    }

                    offset++;
                }
            }

            return result;
        }

        /// <summary>
        /// Записать биты в буфер со смещением
        /// </summary>
        /// <param name="value"></param>
        /// <param name="count"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <exception cref="Exception"></exception>
        public static void WriteBits(object value, byte[] buffer, ref int offset, int count)
        {
            /// определяем тип значения
            byte[] data = null;
            // BitConverter lays out bytes in machine order, and the loop below reads data from
            // index i downwards, treating higher indexes as more significant; a double contributes
            // its IEEE 754 bit pattern.
            if (value is byte[])
            {
                data = (byte[])value;
            }
            else if (value is byte)
            {
                data = new byte[] { (byte)value };
            }
            else if (value is short)
            {
                data = BitConverter.GetBytes((short)value);
            }
            else if (value is int)
            {
                data = BitConverter.GetBytes((int)value);
            }
            else if (value is long)
            {
                data = BitConverter.GetBytes((long)value);
            }
            else if (value is double)
            {
                data = BitConverter.GetBytes((double)value);
            }
            else
            {
                throw new Exception(String.Format(" -- неизвестный тип значения для записи в буфер: {0}", value));
            }

            /// получаем смещение к байту источника
            int i = Math.Max((int)(Math.Ceiling((double)count / (double)8)) - 1, 0);
            // i is the index of the most significant source byte needed, ceil(count / 8) - 1, so
            // 12 bits use bytes 1 and 0. A count wider than the source, such as 9 bits from a
            // single byte, throws here.
            if (i > data.Length - 1)
            {
                throw new Exception(String.Format(" -- номер байта источника ({0}) превышает размер источника ({1})", i, data.Length));
            }

            do
            {
                // The first chunk takes the count % 8 odd bits from the top source byte and later
                // chunks take whole bytes; when count is a multiple of 8, every chunk is 8 bits.
                int dataCount = count <= 8 ? count : count % 8;
                dataCount = dataCount == 0 ? 8 : dataCount;

                // Shifting the source left by 8 - count % 8 moves its low dataCount bits to the
                // top of the byte, and the byte cast drops the rest.
                int bitOffsetToSetter = count % 8;
                bitOffsetToSetter = bitOffsetToSetter > 0 ? 8 - bitOffsetToSetter : 0;

                int bitOffsetToBuffer = offset % 8;

                // For non-negative offsets both branches give offset / 8, the byte that holds the
                // next bit to write.
                int bufferIndex = bitOffsetToBuffer == 0 ? offset / 8 : (int)(Math.Ceiling((double)offset / (double)8)) - 1;
                if (bufferIndex < 0 || bufferIndex > buffer.Length - 1)
                {
                    throw new Exception(String.Format(" -- некорректный номер байта приёмника: {0}", bufferIndex));
                }

                byte source = data[i--];

                // Both target bytes are ORed, so bits already in them are kept.
                buffer[bufferIndex] |= (byte)((byte)(source << bitOffsetToSetter) >> bitOffsetToBuffer);
                // Bits that don't fit before the byte boundary spill into the next byte; shifting
                // left by 8 minus the in-byte offset puts the bits lost to the right shift at its
                // top. Example: value 5, count 3, offset 6 puts 10 in the low two bits of byte 0
                // and 1 in the top bit of byte 1, leaving offset 9.
                if (bitOffsetToBuffer + dataCount > 8)
                {
                    if (bitOffsetToBuffer > 0)
                    {
                        bitOffsetToBuffer = 8 - bitOffsetToBuffer;
                    }
                    bufferIndex++;

                    if (bufferIndex > buffer.Length - 1)
                    {
                        throw new Exception(String.Format(" -- номер байта приёмника ({0}) превышает размер приёмника ({1})", bufferIndex, buffer.Length));
                    }

                    buffer[bufferIndex] |= (byte)((byte)(source << bitOffsetToSetter) << bitOffsetToBuffer);
                }

                // The loop stops once all bits are written or the source bytes are used up.
                count = count - dataCount;
                offset += dataCount;
            } while (count > 0 && i >= 0);
        }
        /// <summary>
        /// Writes at the start of buffer.
        /// </summary>
        public static void WriteBytes(object value, byte[] buffer, int count)
        {
            int offset = 0;
            WriteBytes(value, buffer, ref offset, count);
        }
        /// <summary>
        /// Writes the low count bytes of the value big-endian at offset, mirroring ReadBytes: 258
        /// with count 2 gives {0x01, 0x02}. The value goes through Convert.ToInt64, and for counts
        /// beyond 8 the extra leading bytes repeat the sign as 0x00 or 0xFF.
        /// </summary>
        public static void WriteBytes(object value, byte[] buffer, ref int offset, int count)
        {
            long val = Convert.ToInt64(value);
            long tval;
            for (int i = 0; i < count; i++)
            {
                // Clearing the low 8 bits and subtracting leaves val & 0xFF, even for negative
                // values, because >> on a long is arithmetic.
                tval = val >> 8 << 8;
                buffer[offset + count - i - 1] = (byte)(val - tval);
                val >>= 8;
            }
            offset += count;
        }
        /// <summary>
        /// Allocates a buffer of exactly count bytes.
        /// </summary>
        public static byte[] WriteBytes(object value, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            WriteBytes(value, buffer, ref offset, count);
            return buffer;
        }

        /// <summary>
        /// Перевод строкового представления hex числа в массив байт
        /// </summary>
        /// <param name="representation"></param>
        /// <returns></returns>
        public static byte[] HexRepresentationToByte(string representation)
        {
            // An empty string yields null rather than an array.
            if (representation.Length > 0)
            {
                try
                {
                    byte[] result = null;
                    // With ':' or '-' separators, each piece is parsed as one hex byte, so 1:A
                    // gives {0x01, 0x0A}, and a piece above FF makes Convert.ToByte throw. A
                    // single piece falls back to reading the whole string as consecutive digit
                    // pairs and ignores a trailing odd digit.
                    string[] symbols = representation.Split(new string[] { ":", "-" }, StringSplitOptions.RemoveEmptyEntries);
                    if (symbols.Length > 1)
                    {
                        result = new byte[symbols.Length];
                        for (int i = 0; i < symbols.Length; i++)
                        {
                            result[i] = Convert.ToByte(Convert.ToInt32(symbols[i], 16));
                        }
                    }
                    else
                    {
                        int bytesCount = representation.Length / 2;
                        result = new byte[bytesCount];
                        for (int i = 0; i < bytesCount; i++)
                        {
                            if (i < representation.Length - 1)
                            {
                                result[i] = Convert.ToByte(Convert.ToInt32(representation.Substring(i * 2, 2), 16));
                            }
                        }
                    }

                    // проверка на заполнение MAC 6-ю байтами
                    if (result.Length < 6)
                    {
                        // Resizing pads with zero bytes at the end, so 01-02 gives {1, 2, 0, 0, 0,
                        // 0}; longer results are kept whole.
                        Array.Resize(ref result, 6);
                    }

                    return result;
                }
                catch (Exception exc)
                {
                    // Any parse failure is rethrown with the input text, and the original error
                    // becomes the inner exception.
                    throw new HexRepresentationToByteException(representation, exc);
                }
            }

            return null;
        }
        /// <summary>
        /// Produces uppercase two-digit hex with no separators, so {0x0A, 0xFF} gives 0AFF, which
        /// HexRepresentationToByte reads back padded to 6 bytes. A null array is published through
        /// ExceptionManager and returns an empty string.
        /// </summary>
        public static string ByteToHexRepresentation(byte[] inArr)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < inArr.Length; i++)
                {
                    sb.Append(inArr[i].ToString("X2"));
                }

                return sb.ToString();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
                return "";
            }
        }

        /// <summary>
        /// Метод обратного Гаммы преобразования
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="startByte"></param>
        /// <param name="bitOffset"></param>
        /// <returns></returns>
        public static double Exp_Golomb_Coded_Value(byte[] buffer, int startByte, ref int bitOffset)
        {
            // Decodes one unsigned Exp-Golomb code that starts bitOffset bits after startByte: n
            // leading zeros, a 1, then n suffix bits, giving 2^n - 1 + suffix. Example: bits 00111
            // have n = 2 and suffix 3, so it returns 6 and advances bitOffset by 5.
            int byteOffset = startByte + bitOffset / 8;
            if (byteOffset > buffer.Length - 1)
            {
                // Running off the buffer here or further on returns 0 and leaves bitOffset
                // unchanged, the same result as a decoded single 1 bit except that the offset does
                // not move.
                return 0;
            }

            int bitIndex = 7 - bitOffset % 8;

            int leadingZeroBits = 0;
            while (((buffer[byteOffset] >> bitIndex) & 0b1) == 0)
            {
                leadingZeroBits++;
                bitIndex--;
                if (bitIndex == -1)
                {
                    byteOffset++;
                    if (byteOffset > buffer.Length - 1)
                    {
                        return 0;
                    }

                    bitIndex = 7;
                }
            }

            // bitIndex still points at the terminating 1, so each suffix step moves to the next
            // bit first and then reads it.
            double exp = Math.Pow(2, leadingZeroBits) - 1;
            for (int i = 1; i <= leadingZeroBits; i++)
            {
                bitIndex--;
                if (bitIndex == -1)
                {
                    byteOffset++;
                    if (byteOffset > buffer.Length - 1)
                    {
                        return 0;
                    }

                    bitIndex = 7;
                }

                if (((buffer[byteOffset] >> bitIndex) & 0b1) == 1)
                {
                    exp += Math.Pow(2, (leadingZeroBits - i));
                }
            }

            /// учёт количества битов, прочитанных в Exp, на 1 число из кол-ва битов в нулевой серии, + кол-во битов в нулевой серии
            bitOffset += leadingZeroBits * 2 + 1;
            return exp;
        }

        /// <summary>
        /// Метод обратного Гаммы со знаком
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="startByte"></param>
        /// <param name="bitOffset"></param>
        /// <returns></returns>
        public static double Exp_Golomb_Coded_Sign_Value(byte[] buffer, int startByte, ref int bitOffset)
        {
            // Maps the unsigned code k to the signed sequence 0, 1, -1, 2, -2: odd k is positive,
            // even k is negative, and the magnitude is ceil(k / 2), so k = 3 gives 2 and k = 4
            // gives -2.
            double left = Exp_Golomb_Coded_Value(buffer, startByte, ref bitOffset);
            return Math.Pow(-1, left + 1) * Math.Ceiling(left / (double)2);
        }
    }
}
