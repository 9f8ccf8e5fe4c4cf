/*
 * Serializes a user-data box as its base header followed by a byte payload. The payload is either
 * the built-in blob or whatever buffer Parse was given.
 */
using System;
using System.Linq;
using System.Text;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// User data box. When built here it carries a fixed 88-byte metadata blob. A parsed box keeps
    /// its content as read, so it is written back unchanged.
    /// </summary>
    public class MP4UdtaAtom : MP4Atom
    {
        public new const string Id = "udta";
        byte[] data;

        public MP4UdtaAtom(string id, long size, long position) : base(id, size, position) { }

        public MP4UdtaAtom() : base("udta")
        {
            // The blob nests boxes, each starting with a 4-byte size equal to the bytes from that
            // field to the box's end: 88 at offset 0 for meta, 33 at 12 for hdlr (ending at 45),
            // 43 at 45 for ilst, 35 at 53 for the item box, and 27 at 61 for data.
            data = new byte[88];
            int offset = 0;
            ByteController.WriteBytes(88, data, ref offset, 4);
            Buffer.BlockCopy(Encoding.Default.GetBytes("meta"), 0, data, offset, 4);
            // The skipped bytes stay zero: 4 after meta, 8 after hdlr, 9 after appl, and 4 after
            // the value 1, before the 11-character string that fills offsets 77 to 88.
            offset += 8;
            ByteController.WriteBytes(33, data, ref offset, 4);
            Buffer.BlockCopy(Encoding.Default.GetBytes("hdlr"), 0, data, offset, 4);
            offset += 12;
            Buffer.BlockCopy(Encoding.Default.GetBytes("mdir"), 0, data, offset, 4);
            offset += 4;
            Buffer.BlockCopy(Encoding.Default.GetBytes("appl"), 0, data, offset, 4);
            offset += 13;
            ByteController.WriteBytes(43, data, ref offset, 4);
            Buffer.BlockCopy(Encoding.Default.GetBytes("ilst"), 0, data, offset, 4);
            offset += 4;
            ByteController.WriteBytes(35, data, ref offset, 4);
            Buffer.BlockCopy(new byte[] { 0xA9, (byte)'t', (byte)'o', (byte)'o' }, 0, data, offset, 4);
            offset += 4;
            ByteController.WriteBytes(27, data, ref offset, 4);
            Buffer.BlockCopy(Encoding.Default.GetBytes("data"), 0, data, offset, 4);
            offset += 4;
            ByteController.WriteBytes(1, data, ref offset, 4);
            offset += 4;
            Buffer.BlockCopy(Encoding.Default.GetBytes("Lavf52.93.0"), 0, data, offset, 11);
            // size grows by exactly the 88 blob bytes.
            size += data.Length;
        }


        protected override void Parse(byte[] buffer, string streamName)
        {
            // The array reference is stored as is, so later changes to that array show up when the
            // box is written.
            data = buffer;
        }

        public override byte[] ToByteArray()
        {
            using (var mem = new System.IO.MemoryStream())
            {
                byte[] headerBuffer = base.ToByteArray();
                mem.Write(headerBuffer, 0, headerBuffer.Length);
                if (data.Length > 0) {
                    mem.Write(data, 0, data.Length);
                }
                return mem.ToArray();
            }
        }
    }
}
