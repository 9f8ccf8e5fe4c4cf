/*
 * Holds the movie header fields and converts between their raw forms and the values callers use:
 * times as seconds after initDate, and duration as milliseconds through the time scale. One
 * constructor fills in defaults and adds each field's width to size. Parse reads the fields from a
 * payload at fixed widths. ToByteArray writes them back in the same order after the flagged
 * header, so all three must stay aligned field for field.
 */
using System;
using System.IO;
using System.Linq;

namespace Peldatro.RecordFileStream
{
    public class MP4MvhdAtom : MP4Atom
    {
        public new const string Id = "mvhd";
        /// <summary>
        /// Raw timestamps are whole seconds counted from initDate.
        /// </summary>
        uint creation_time;
        uint modification_time;
        /// <summary>
        /// time_scale is ticks per second, and duration is counted in those ticks.
        /// </summary>
        int time_scale;
        int duration;
        int prefered_rate;
        short prefered_volume;
        byte[] reserved = new byte[10];
        byte[] matrix_structure = new byte[36];
        uint preview_time;
        int preview_duration;
        uint poster_time;
        uint selection_time;
        int selection_duration;
        uint current_time;
        int next_track_ID;

        public DateTime CreationTime {
            get { return initDate.AddSeconds(creation_time); }
            // The cast drops fractional seconds, and the value must not be earlier than initDate.
            set { creation_time = (uint)(value - initDate).TotalSeconds; }
        }

        public DateTime ModificationTime {
            get { return initDate.AddSeconds(modification_time); }
            set { modification_time = (uint)(value - initDate).TotalSeconds; }
        }

        public int TimeScale {
            get { return time_scale; }
            set { time_scale = value; }
        }

        public int Duration {
            // Converts ticks to milliseconds: a duration of 450000 at time_scale 90000 gives 5000.
            // A zero time scale yields 0 rather than a division.
            get { return time_scale > 0 ? (int)((double)duration / (double)time_scale * 1000) : 0; }
            // Takes milliseconds and converts them to ticks with the current time_scale, so
            // TimeScale must be set first. For example, 5000 at scale 1000 stores 5000, while with
            // scale 0 the stored duration is 0.
            set { duration = value > 0 ? (int)(value / 1000.0 * time_scale) : 0; }
        }

        public DateTime PreviewTime {
            get { return initDate.AddSeconds(preview_time); }
        }

        public DateTime PosterTime {
            get { return initDate.AddSeconds(poster_time); }
        }

        public DateTime SelectionTime {
            get { return initDate.AddSeconds(selection_time); }
        }

        public DateTime CurrentTime {
            get { return initDate.AddSeconds(current_time); }
        }

        public MP4MvhdAtom(string id, long size, long position) : base(id, size, position) { }

        /// <summary>
        /// The field widths sum to 96 payload bytes: four 4-byte time, scale and duration fields, 4
        /// for the rate, 2 for the volume, 10 reserved, 36 for the matrix, six 4-byte preview,
        /// poster, selection and current fields, and 4 for the next track ID.
        /// </summary>
        public MP4MvhdAtom(int nextTrackId) : base("mvhd", 0, 0)
        {
            reserved = new byte[10];
            matrix_structure = new byte[36];

            creation_time = 0;
            size += 4;

            modification_time = 0;
            size += 4;
            time_scale = 0; // per second
            size += 4;
            duration = 0;
            size += 4;
            // 0x10000 is 1.0 in 16.16 fixed point and 0x100 is 1.0 in 8.8, which gives normal
            // playback rate and full volume.
            prefered_rate = 0x10000;
            size += 4;
            prefered_volume = 0x100;
            size += 2;
            size += reserved.Length;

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
            // The last matrix entry is 2.30 fixed point, so 0x40000000 is 1.0 there, while the
            // other diagonal entries use 16.16.
            ByteController.WriteBytes(0x40000000, matrix_structure, ref offset, 4);
            size += matrix_structure.Length;

            preview_time = 0;
            size += 4;
            preview_duration = 0;
            size += 4;
            poster_time = 0;
            size += 4;
            selection_time = 0;
            size += 4;
            selection_duration = 0;
            size += 4;
            current_time = 0;
            size += 4;
            // next_track_ID is stored as given; the movie container passes the number after its
            // last track ID.
            next_track_ID = nextTrackId;
            size += 4;
        }

        protected override void Parse(byte[] buffer, string streamName)
        {
            int offset = 0;
            // The base overload runs first on the shared offset, so the field reads start where it
            // leaves off.
            Parse(buffer, ref offset);

            creation_time = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            modification_time = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            time_scale = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            duration = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            prefered_rate = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            prefered_volume = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            // Reserved bytes and the matrix are copied into the existing arrays, so their lengths,
            // 10 and 36, decide how many bytes are consumed.
            ByteController.ReadBlock(buffer, ref offset, reserved);
            ByteController.ReadBlock(buffer, ref offset, matrix_structure);
            preview_time = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            preview_duration = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            poster_time = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            selection_time = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            selection_duration = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            current_time = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            next_track_ID = (int)ByteController.ReadBytes(buffer, ref offset, 4);
        }

        public override byte[] ToByteArray()
        {
            byte[] headerBuffer = base.ToByteArrayWithFlags();

            // The payload buffer is size minus the header length, so size must equal the header
            // length plus 96 for the writes to fill it exactly.
            byte[] bufferData = new byte[(int)size - headerBuffer.Length];
            int offset = 0;

            ByteController.WriteBytes(creation_time, bufferData, ref offset, 4);
            ByteController.WriteBytes(modification_time, bufferData, ref offset, 4);
            ByteController.WriteBytes(time_scale, bufferData, ref offset, 4);
            ByteController.WriteBytes(duration, bufferData, ref offset, 4);
            ByteController.WriteBytes(prefered_rate, bufferData, ref offset, 4);
            ByteController.WriteBytes(prefered_volume, bufferData, ref offset, 2);
            Buffer.BlockCopy(reserved, 0, bufferData, offset, reserved.Length);
            offset += reserved.Length;
            Buffer.BlockCopy(matrix_structure, 0, bufferData, offset, matrix_structure.Length);
            offset += matrix_structure.Length;
            ByteController.WriteBytes(preview_time, bufferData, ref offset, 4);
            ByteController.WriteBytes(preview_duration, bufferData, ref offset, 4);
            ByteController.WriteBytes(poster_time, bufferData, ref offset, 4);
            ByteController.WriteBytes(selection_time, bufferData, ref offset, 4);
            ByteController.WriteBytes(selection_duration, bufferData, ref offset, 4);
            ByteController.WriteBytes(current_time, bufferData, ref offset, 4);
            ByteController.WriteBytes(next_track_ID, bufferData, ref offset, 4);

            using (var mem = new MemoryStream())
            {
                mem.Write(headerBuffer, 0, headerBuffer.Length);
                mem.Write(bufferData, 0, bufferData.Length);
                return mem.ToArray();
            }
        }
    }
}
