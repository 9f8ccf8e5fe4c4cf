using System;
using System.Linq;
using System.Text;
using System.Collections;

namespace Peldatro
{
    public static class ByteController
    {
        /*============================================================================*/
        /// <summary>
        /// Записать байты в буфер
        /// </summary>
        /// <param name="value">Объект-источник</param>
        /// <param name="buffer">Буфер приёмника</param>
        /// <param name="offset">Смещение в буфере, в бит-ах</param>
        /// <param name="count">Число бит</param>
        public static void WriteBits(object value, byte[] buffer, ref int offset, int count)
        {
            // The value's runtime type picks the conversion. Multi-byte types come from
            // BitConverter in machine byte order, and the loop below relies on index 0 holding the
            // least significant byte.
            byte[] source = null;
            if (value is Byte[])
            {
                source = (Byte[])value;
            }
            else if (value is Byte)
            {
                source = new byte[] { (Byte)value };
            }
            else if (value is Int16)
            {
                source = BitConverter.GetBytes((Int16)value);
            }
            else if (value is Int32)
            {
                source = BitConverter.GetBytes((Int32)value);
            }
            else if (value is Int64)
            {
                source = BitConverter.GetBytes((Int64)value);
            }
            else if (value is Double)
            {
                source = BitConverter.GetBytes((double)value);
            }
            else
            {
                throw new Exception(String.Format(" -- неизвестный тип значения для записи в буфер: {0}", value));
            }
            // Byte source[]- буфер источника
            // count - число бит для записи из источника в буфер
            // index - номер байта в объекте
            int srcByte, srcBit, dstBit, dstByte, dstShift;
            // The highest source byte that holds any of the count bits, e.g. count 12 gives index
            // 1 and count 0 gives index 0. Bytes are then taken downward, so the most significant
            // part is written first.
            int index = Math.Max((int)Math.Ceiling((double)count / 8) - 1, 0);
            // Asking for more bits than the source holds fails before anything is written.
            if (index > source.Length - 1)
            {
                throw new Exception(String.Format(" -- номер байта источника ({0}) превышает размер источника ({1})", index, source.Length));
            }
            do
            {
                // The first pass writes only count % 8 bits, the top partial byte. Every later
                // pass writes a full 8 bits.
                dstBit = count > 8 ? count % 8 : count; // число битов для записи в байт приёмника
                if (dstBit == 0) { dstBit = 8; }
                // The shift that drops the unused high bits of the source byte. For count 12 the
                // first pass shifts source[1] left by 4, so its low nibble lands in the top of the
                // byte before it is aligned to the destination.
                srcBit = count % 8;                     // число битов для записи c байта источника
                if (srcBit > 0) { srcBit = 8 - srcBit; }
                srcByte = source[index--];              // байт источника
                // битовое смещение в байте приёмника
                dstShift = offset % 8;
                // номер байта приёмника
                dstByte = dstShift == 0 ? offset / 8 : (int)Math.Ceiling((double)offset / 8) - 1;
                // The offset is a bit position, so the byte is offset / 8 and the bit within it is
                // offset % 8, counted from the most significant bit.
                if (dstByte < 0 || dstByte > buffer.Length - 1)     // начиная с какого байта писать в буфер приёмника            
                {
                    throw new Exception(String.Format(" -- некорректный номер байта приёмника: {0}", dstByte));
                }
                // первый байт
                buffer[dstByte] |= (byte)((byte)(srcByte << srcBit) >> dstShift);
                // When the bits do not fit in the rest of the current destination byte, the
                // remainder spills into the next byte.
                if (dstShift + dstBit > 8) // захвачены 2 байта приёмника
                {
                    // битовое смещение в байте приёмника
                    if (dstShift > 0) { dstShift = 8 - dstShift; }
                    // индекс байта приёмника
                    if ((++dstByte) > buffer.Length - 1)
                    {
                        throw new Exception(String.Format(" -- номер байта приёмника ({0}) превышает размер приёмника ({1})", dstByte, buffer.Length));
                    }
                    // второй байт 
                    buffer[dstByte] |= (byte)((byte)(srcByte << srcBit) << dstShift);
                }
                // Both counters move by the bits written in this pass, so the ref offset ends just
                // past the field. The loop stops when either the bits or the source bytes run out.
                count -= dstBit;
                offset += dstBit;
            } while (count > 0 && index >= 0);
        }


        /// <summary>
        /// Записать байты в буфер, начиная с нулевого смещения в буфере. На значение в B-e порядке.
        /// </summary>
        /// <param name="value">Объект источника</param>
        /// <param name="buffer">Буфер приёмника</param>
        /// <param name="count">Количество байт</param>
        public static void WriteBytes(object value, byte[] buffer, int count)
        {
            int offset = 0;
            WriteBytes(value, buffer, ref offset, count);
        }


        /// <summary>
        /// Записать байты в буфер. На значение в B-e порядке.
        /// </summary>
        /// <param name="value">Объект источника</param>
        /// <param name="buffer">Буфер приёмника</param>
        /// <param name="offset">Позиция в буфере, в байтах</param>
        /// <param name="count">Количество байт</param>
        public static void WriteBytes(object value, byte[] buffer, ref int offset, int count)
        {
            // Convert.ToInt64 accepts any convertible numeric value. Only the low count bytes are
            // written, most significant first.
            long src = Convert.ToInt64(value);
            for (int i = 0; i < count; ++i)
            {
                // Subtracting the value with its low byte cleared leaves just that byte, even for
                // negatives, since the shift keeps the sign. For -1, mask is -256 and -1 - (-256)
                // gives 255.
                long mask = src >> 8 << 8;
                // Fills from the end of the field toward its start. When count exceeds 8, a
                // negative value fills the leading bytes with 0xFF and a positive one with 0.
                buffer[offset + count - i - 1] = (byte)(src - mask);
                src >>= 8;
            }
            // Advances the position by the whole field regardless of the value's size.
            offset += count;
        }


        /// <summary>
        /// Записать байты в буфер
        /// </summary>
        /// <param name="value">Объект-источник</param>
        /// <param name="count">Максимальное число байт в объекте-источнике</param>
        public static byte[] WriteBytes(object value, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0; // начинаем всегда с 0
            ByteController.WriteBytes(value, buffer, ref offset, count);
            return buffer;
        }

        /*============================================================================*/
        /// <summary>
        /// Прочитать блок-байты из буфера. На значение в L-e порядке.
        /// </summary>
        /// <param name="buffer">Буфер источника</param>
        /// <param name="offset">Смещение в буфере, в байтах</param>
        /// <param name="block">Блок данных, в который будет произведена запись</param>
        public static void ReadBlock(byte[] buffer, ref int offset, byte[] block)
        {
            // Copies exactly block.Length bytes with no byte reordering.
            Buffer.BlockCopy(buffer, offset, block, 0, block.Length);
            offset += block.Length;
        }


        /// <summary>
        /// Прочитать блок-байты из буфера. На значение в B-e порядке.
        /// </summary>
        /// <param name="buffer">Буфер источника</param>
        /// <param name="count">Количество байт</param>
        /// <returns></returns>
        public static long ReadBytes(byte[] buffer, int count)
        {
            int offset = 0;
            return ReadBytes(buffer, ref offset, count);
        }


        /// <summary>
        /// Прочитать блок-байты из буфера. На значение в B-e порядке.
        /// </summary>
        /// <param name="buffer">Буфер источника</param>
        /// <param name="offset">Смещение в буфере, в байтах</param>
        /// <param name="count">Количество байт в буфере</param>
        /// <returns></returns>
        public static long ReadBytes(byte[] buffer, ref int offset, int count)
        {
            long result = 0;
            for (int i = 0; i < count; ++i)
            {
                // Bytes already read stay consumed when this throws, so offset reflects how far
                // reading got.
                if (offset >= buffer.Length)
                {
                    throw new NotEnoughBufferDataException(buffer.Length, offset);
                }
                // Big-endian accumulation. Beyond 8 bytes the earliest bytes are shifted out of
                // the long.
                result <<= 8;                // умножаем предыдущее значение (байт) на 256
                result += buffer[offset++] & 0xFF;  // присваиваем полученную сумму переменной
            }
            return result;
        }


        /// <summary>
        /// Прочитать блок-байты из буфера. Чтение не учитывает знак числа!
        /// </summary>
        /// <param name="buffer">Буфер источника</param>
        /// <param name="offset">Смещение в буфере, в битах</param>
        /// <param name="bitCount">Количество бит в буфере</param>
        /// <returns></returns>
        public static double ReadBits(byte[] buffer, ref int offset, int bitCount)
        {
            return ReadBits(buffer, 0, ref offset, bitCount);
        }


        public static double ReadBits(byte[] buffer, int startByte, ref int offset, int bitCount)
        {
            // A double holds integers exactly only up to 53 bits, which limits bitCount.
            double value = 0;
            int index = startByte + offset / 8;
            if (index <= buffer.Length - 1)
            {
                // BitArray numbers bits from the least significant, so bit 7 is the first bit of
                // the byte in transmission order.
                BitArray bits = new BitArray(new byte[] { buffer[index] });
                int position = 7 - offset % 8;
                for (int i = 1; i <= bitCount; i++)
                {
                    // The first bit read is the most significant, worth 2^(bitCount-1).
                    if (bits[position]) { value += Math.Pow(2, bitCount - i); }
                    position--;
                    if (position == -1)
                    {
                        index++;
                        if (index > buffer.Length - 1) { ++offset; break; }
                        bits = new BitArray(new byte[] { buffer[index] });
                        position = 7;
                    }
                    ++offset;
                }
            }
            return value;
        }

    }
}
