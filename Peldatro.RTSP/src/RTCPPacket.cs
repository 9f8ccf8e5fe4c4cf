using System;
using System.Text;

namespace Peldatro.RTSP
{
    /// <summary>
    /// Базовый класс RTCP Packet
    /// </summary>
    public abstract class RTCPPacket
    {
        /// <summary>
        /// Версия RTCP
        /// </summary>
        protected uint version = 2;

        /// <summary>
        /// Тип пакета
        /// </summary>
        protected RTCPType type;

        /// <summary>
        /// Видит ли пакет паддинг
        /// </summary>
        protected bool isPadding = false;

        /// <summary>
        /// Идентификатор источника данных
        /// </summary>
        protected uint ssrc = 0;

        /// <summary>
        /// Преобразование в массив байт
        /// </summary>
        /// <param name="buffer">Буфер в который будет записан результат</param>
        /// <param name="offset">Смещение от начала буфера</param>
        public abstract void ToByteArray(byte[] buffer, ref uint offset);

        /// <summary>
        /// Декапсулировать данные из массива байт
        /// </summary>
        /// <param name="buffer">Буфер из которого будет производиться чтение</param>
        /// <param name="offset">Смещение от начала буфера</param>
        /// <param name="length">Длина буфера</param>
        public abstract void ParseData(byte[] buffer, ref uint offset, int length);

        /// <summary>
        /// Тип пакета
        /// </summary>
        public RTCPType PacketType
        {
            // Reads and writes the raw type field only; nothing here checks that the value is a
            // known RTCP type.
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Видит ли пакет паддинг
        /// </summary>
        public bool Padding
        {
            get { return this.isPadding; }
            set { this.isPadding = value; }
        }

        /// <summary>
        /// Версия протокола
        /// </summary>
        public uint Version
        {
            // Defaults to 2, and RTCPPacketFM.ParseData overwrites it with the top two bits of the
            // first header byte.
            get { return this.version; }
            set { this.version = value; }
        }

        /// <summary>
        /// Идентификатор источника данных
        /// </summary>
        public uint SSRC
        {
            get { return this.ssrc; }
            set { this.ssrc = value; }
        }

        /// <summary>
        /// Декапсулировать данные из массива байт
        /// </summary>
        /// <param name="buffer">Буфер из которого будет производиться чтение</param>
        /// <param name="offset">Смещение от начала буфера</param>
        public virtual void ParseData(byte[] buffer, ref uint offset)
        {
            // Passes the whole array length as the bound, so the parse may read up to the end of
            // the buffer rather than to the end of this packet.
            this.ParseData(buffer, ref offset, buffer.Length);
        }

        public override string ToString()
        {
            return this.ToStringWithOffset();
        }

        /// <summary>
        /// Преобразование в строку с отступом
        /// </summary>
        /// <param name="offset">Отступ</param>
        /// <returns>Строковое значение свойств класса</returns>
        public virtual string ToStringWithOffset(int offset = 0)
        {
            // Builds the indent as one space per unit of offset; zero or a negative offset gives
            // no indent.
            String str = "";
            for (int i = 0; i < offset; ++i)
            {
                str += " ";
            }
            StringBuilder builder = new StringBuilder();
            // Only version, padding and type are printed; SSRC is left out of the text.
            builder.AppendLine(string.Format("{0}Version: {1}", str, version));
            builder.AppendLine(string.Format("{0}Padding: {1}", str, isPadding));
            builder.AppendLine(string.Format("{0}Type: {1}", str, type));
            return builder.ToString();
        }

        /// <summary>
        /// Парсинг UInt из массива байт
        /// </summary>
        /// <param name="buffer">Массив байт</param>
        /// <param name="offset">Смещение</param>
        /// <returns>Численной значение</returns>
        protected uint FromByteArrayToUInt(byte[] buffer, ref uint offset)
        {
            // Reads four bytes big-endian (network order), e.g. bytes 0x00 0x00 0x01 0x02 give
            // 258, and leaves offset four bytes further on.
            uint result;
            result = (uint)buffer[offset] << 24;
            result |= (uint)buffer[++offset] << 16;
            result |= (uint)buffer[++offset] << 8;
            result |= (uint)buffer[++offset];
            // The final increment moves offset past the last byte read, so consecutive calls walk
            // the buffer field by field.
            ++offset;
            return result;
        }

        /// <summary>
        /// Перевод UInt в массив байт
        /// </summary>
        /// <param name="buffer">Массив байт</param>
        /// <param name="offset">Смещение</param>
        /// <param name="value">Значение</param>
        protected void ToByteArrayFromUInt(byte[] buffer, ref uint offset, uint value)
        {
            // Writes the value big-endian into four bytes starting at offset; the buffer must have
            // room for offset + 4 bytes or indexing throws.
            buffer[offset] = (byte)(value >> 24);
            buffer[++offset] = (byte)(value >> 16);
            buffer[++offset] = (byte)(value >> 8);
            buffer[++offset] = (byte)value;

            ++offset;
        }
    }

}
