/*
 * Converts a stream request to and from a fixed-length block of bytes. ToByteArray writes the
 * fields in a fixed order and places the text fields at fixed offsets. Fill reads them back in the
 * same order, so the two methods must keep an identical field order. Text is padded with zeros on
 * write and cut at the first zero on read.
 */
using System;
using System.IO;
using System.Text;
using Peldatro.DeviceStreamReceptionInterface;
using VideoSource;

namespace Peldatro.StreamInterface
{
    /// <summary>
    /// Запрос службе приёма потоков. Передаётся блоком постоянной длины <see cref="Size"/>:
    /// Action (Int32), StreamType (Int32), CamType (Int32), Device_Port (UInt16), Device_Channel (Int16),
    /// IsAlarmControlEnabled (1 байт), IsAudioOn (1 байт), mac (6 байт), затем строки UTF-8,
    /// дополненные нулями: Device_IP (64), Login (64), Password (64), Resolution (16).
    /// Числа записываются в порядке little-endian.
    /// </summary>
    public class DeviceStreamRequest
    {
        /// <summary>
        /// Together with the 18 bytes of numeric and flag fields, these widths give Size = 18 + 6 +
        /// 64 + 64 + 64 + 16 = 232.
        /// </summary>
        private const int MacLength = 6, HostLength = 64, LoginLength = 64, PasswordLength = 64, ResolutionLength = 16;

        /// <summary>
        /// Длина запроса в байтах.
        /// </summary>
        public const int Size = 4 + 4 + 4 + 2 + 2 + 1 + 1 + MacLength + HostLength + LoginLength + PasswordLength + ResolutionLength;

        public RequestAction Action { get; set; }
        public DeviceStreamType StreamType { get; set; }
        public CamType CamType { get; set; }
        public string Device_IP { get; set; }
        public ushort Device_Port { get; set; }
        public short Device_Channel { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public byte[] mac { get; set; }
        public bool IsAlarmControlEnabled { get; set; }
        public bool IsAudioOn { get; set; }

        /// <summary>
        /// Запрошенное разрешение в виде "ШxВ"; пустая строка - разрешение устройства.
        /// </summary>
        public string Resolution { get; set; }

        public byte[] ToByteArray()
        {
            // The new array is all zeros, which pads short strings, a short or null mac and any
            // unwritten text field.
            var buffer = new byte[Size];
            using (var writer = new BinaryWriter(new MemoryStream(buffer)))
            {
                writer.Write((int)Action);
                writer.Write((int)StreamType);
                writer.Write((int)CamType);
                writer.Write(Device_Port);
                writer.Write(Device_Channel);
                writer.Write(IsAlarmControlEnabled);
                writer.Write(IsAudioOn);
                // A mac longer than six bytes is cut to six, and a shorter one leaves the rest of
                // its field zero.
                if (mac != null) writer.Write(mac, 0, Math.Min(mac.Length, MacLength));
                // The offset is computed rather than taken from the writer, so the text fields
                // always start at 24, 88, 152 and 216.
                int offset = 4 + 4 + 4 + 2 + 2 + 1 + 1 + MacLength;
                offset = WriteString(buffer, offset, Device_IP, HostLength);
                offset = WriteString(buffer, offset, Login, LoginLength);
                offset = WriteString(buffer, offset, Password, PasswordLength);
                WriteString(buffer, offset, Resolution, ResolutionLength);
            }
            return buffer;
        }

        /// <summary>
        /// Заполняет запрос из буфера, начиная со смещения <paramref name="offset"/>.
        /// </summary>
        public void Fill(byte[] buffer, int offset)
        {
            // The stream covers exactly Size bytes from offset, so the MemoryStream constructor
            // throws when fewer than 232 bytes remain.
            using (var reader = new BinaryReader(new MemoryStream(buffer, offset, Size)))
            {
                Action = (RequestAction)reader.ReadInt32();
                StreamType = (DeviceStreamType)reader.ReadInt32();
                CamType = (CamType)reader.ReadInt32();
                Device_Port = reader.ReadUInt16();
                Device_Channel = reader.ReadInt16();
                IsAlarmControlEnabled = reader.ReadBoolean();
                IsAudioOn = reader.ReadBoolean();
                // After Fill, mac is always a six-byte array, even when null was written.
                mac = reader.ReadBytes(MacLength);
                Device_IP = ReadString(reader, HostLength);
                Login = ReadString(reader, LoginLength);
                Password = ReadString(reader, PasswordLength);
                Resolution = ReadString(reader, ResolutionLength);
            }
        }

        /// <summary>
        /// Returns the start of the next field whatever was written. A value whose UTF-8 form
        /// exceeds the field throws; for example, 40 Cyrillic letters take 80 bytes. A value that
        /// exactly fills the field is stored with no terminating zero.
        /// </summary>
        private static int WriteString(byte[] buffer, int offset, string value, int length)
        {
            if (!string.IsNullOrEmpty(value))
            {
                var bytes = Encoding.UTF8.GetBytes(value);
                if (bytes.Length > length) throw new ArgumentOutOfRangeException(nameof(value), value, null);
                Buffer.BlockCopy(bytes, 0, buffer, offset, bytes.Length);
            }
            return offset + length;
        }

        private static string ReadString(BinaryReader reader, int length)
        {
            var bytes = reader.ReadBytes(length);
            // With no zero byte the whole field is text. An all-zero field gives an empty string,
            // so a null value reads back as empty.
            int end = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, end < 0 ? length : end);
        }
    }
}
