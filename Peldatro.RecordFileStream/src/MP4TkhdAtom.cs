/*
 * Holds a track header: creation and modification times, track ID, duration, layer, alternate
 * group, volume, matrix and track dimensions. The building constructor sets zeros and an identity
 * matrix and sums the field widths into size. Parse reads the fields after the base overload,
 * choosing 4-byte or 8-byte times and duration from Version. ToByteArray writes them back in the
 * same order and widths. Width and height are kept in 16.16 fixed point and exposed as whole
 * numbers.
 */
using System;
using System.Linq;

namespace Peldatro.RecordFileStream
{
    public class MP4TkhdAtom : MP4Atom
    {
        public new const string Id = "tkhd";
        /// <summary>
        /// creation time is seconds since 1904-01-01
        /// </summary>
        uint creation_time;
        /// <summary>
        /// modification time is seconds since 1904-01-01
        /// </summary>
        uint modification_time;
        int track_ID;
        byte[] reserved = new byte[4];
        int duration;
        byte[] reserved1 = new byte[8];
        short layer;
        short alternate_group;
        short volume;
        byte[] reserved2 = new byte[2];
        byte[] matrix_structure = new byte[36];
        int track_width;
        int track_height;

        public DateTime CreationTime
        {
            get { return initDate.AddSeconds(creation_time); }
            // Fractional seconds are dropped by the cast, and the value must not precede initDate.
            set { creation_time = (uint)(value - initDate).TotalSeconds; }
        }

        public DateTime ModificationTime
        {
            get { return initDate.AddSeconds(modification_time); }
            set { modification_time = (uint)(value - initDate).TotalSeconds; }
        }

        public int TrackID
        {
            get { return track_ID; }
        }

        /// <summary>
        /// Duration is stored raw, with no time-scale conversion, unlike the movie header's
        /// Duration property.
        /// </summary>
        public int Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public int Width
        {
            // The value is 16.16 fixed point, and the getter drops the fraction. Setting 1920
            // stores 0x07800000. Values of 32768 or more no longer fit in an int after the shift.
            get { return track_width >> 16; }
            set { track_width = value << 16; }
        }

        public int Height
        {
            get { return track_height >> 16; }
            set { track_height = value << 16; }
        }

        public MP4TkhdAtom(string id, long size, long position) : base(id, size, position) {}

        /// <summary>
        /// The field widths total 80 payload bytes for the 4-byte layout: 4 creation, 4
        /// modification, 4 track ID, 4 reserved, 4 duration, 8 reserved, 2 each for layer, group
        /// and volume, 2 reserved, 36 matrix, and 4 each for width and height.
        /// </summary>
        public MP4TkhdAtom(int trackId) : base("tkhd", 0, 0xf)
        {
            reserved = new byte[4];
            reserved1 = new byte[8];
            reserved2 = new byte[2];
            matrix_structure = new byte[36];

            creation_time = 0; size += 4;
            modification_time = 0; size += 4;
            track_ID = trackId; size += 4;
            size += reserved.Length;
            duration = 0; size += 4;
            size += reserved1.Length;
            layer = 0; size += 2;
            alternate_group = 0; size += 2;
            volume = 0; size += 2;
            size += reserved2.Length;

            // matrix structure => identity matrix
            int offset = 0;
            ByteController.WriteBytes(0x00010000, matrix_structure, ref offset, 4);
            ByteController.WriteBytes(0x00000000, matrix_structure, ref offset, 4);
            ByteController.WriteBytes(0x00000000, matrix_structure, ref offset, 4);
            ByteController.WriteBytes(0x00000000, matrix_structure, ref offset, 4);
            ByteController.WriteBytes(0x00010000, matrix_structure, ref offset, 4);
            ByteController.WriteBytes(0x00000000, matrix_structure, ref offset, 4);
            ByteController.WriteBytes(0x00000000, matrix_structure, ref offset, 4);
            ByteController.WriteBytes(0x00000000, matrix_structure, ref offset, 4);
            // As in the movie header, the ninth entry is 2.30 fixed point, so 0x40000000 means 1.0
            // there.
            ByteController.WriteBytes(0x40000000, matrix_structure, ref offset, 4);
            size += matrix_structure.Length;

            track_width = 0; size += 4;
            track_height = 0; size += 4;
        }

        protected override void Parse(byte[] buffer, string streamName)
        {
            int offset = 0;
            // The base overload runs first on the shared offset. Version is consulted only after
            // it, for the three fields whose width depends on it.
            Parse(buffer, ref offset);

            // For a non-zero Version, the 8-byte values are narrowed by the casts to fit the
            // 32-bit fields.
            creation_time = (uint)ByteController.ReadBytes(buffer, ref offset, Version == 0 ? 4 : 8);
            modification_time = (uint)ByteController.ReadBytes(buffer, ref offset, Version == 0 ? 4 : 8);
            track_ID = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            ByteController.ReadBlock(buffer, ref offset, reserved);
            duration = (int)ByteController.ReadBytes(buffer, ref offset, Version == 0 ? 4 : 8);
            ByteController.ReadBlock(buffer, ref offset, reserved1);
            layer = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            alternate_group = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            volume = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            ByteController.ReadBlock(buffer, ref offset, reserved2);
            ByteController.ReadBlock(buffer, ref offset, matrix_structure);
            track_width = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            track_height = (int)ByteController.ReadBytes(buffer, ref offset, 4);
        }

        public override byte[] ToByteArray()
        {
            byte[] headerBuffer = base.ToByteArrayWithFlags();

            // size must equal the header length plus the payload width for the current Version for
            // the writes to fill the buffer exactly. That width is 80 bytes when Version is 0, and
            // 12 more otherwise, because the two times and the duration each grow by 4.
            byte[] bufferData = new byte[(int)size - headerBuffer.Length];
            int offset = 0;

            // The times and duration are written as 4 bytes for version 0 and 8 bytes otherwise.
            ByteController.WriteBytes(creation_time, bufferData, ref offset, Version == 0 ? 4 : 8);
            ByteController.WriteBytes(modification_time, bufferData, ref offset, Version == 0 ? 4 : 8);
            ByteController.WriteBytes(track_ID, bufferData, ref offset, 4);
            Buffer.BlockCopy(reserved, 0, bufferData, offset, reserved.Length);
            offset += reserved.Length;
            ByteController.WriteBytes(duration, bufferData, ref offset, Version == 0 ? 4 : 8);
            Buffer.BlockCopy(reserved1, 0, bufferData, offset, reserved1.Length);
            offset += reserved1.Length;
            ByteController.WriteBytes(layer, bufferData, ref offset, 2);
            ByteController.WriteBytes(alternate_group, bufferData, ref offset, 2);
            ByteController.WriteBytes(volume, bufferData, ref offset, 2);
            Buffer.BlockCopy(reserved2, 0, bufferData, offset, reserved2.Length);
            offset += reserved2.Length;
            Buffer.BlockCopy(matrix_structure, 0, bufferData, offset, matrix_structure.Length);
            offset += matrix_structure.Length;
            ByteController.WriteBytes(track_width, bufferData, ref offset, 4);
            ByteController.WriteBytes(track_height, bufferData, ref offset, 4);

            using (var mem = new System.IO.MemoryStream())
            {
                mem.Write(headerBuffer, 0, headerBuffer.Length);
                mem.Write(bufferData, 0, bufferData.Length);
                return mem.ToArray();
            }
        }
    }
}
