/*
 * Models the file-type box: a major brand, a minor version and a list of four-character compatible
 * brands. One constructor builds a default set and sums its size field by field. Parse reads the
 * same fields from a payload. ToByteArray writes them back in the same order after the base
 * header.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Peldatro.RecordFileStream
{
    public class MP4FtypAtom : MP4Atom
    {
        public new const string Id = "ftyp";
        uint minor_version;
        string[] compatible_brands;
        string major_brand = "";

        public MP4FtypAtom(string id, long size, long position) : base(id, size, position) { }

        public MP4FtypAtom() {
            id = "ftyp";
            // Size is summed by hand: 4 for the id, 4 for the size field, 4 for the major brand, 4
            // for the minor version and 16 for the four brands, giving 32.
            size = id.Length;
            size += 4; // size

            major_brand = "isom";
            size += major_brand.Length;
            minor_version = 0x200;
            size += 4;                                
            compatible_brands = new string[] { "isom", "iso1", "avc1", "mp41" };
            size += 16;
        }

        protected override void Parse(byte[] buffer, string streamName)
        {
            int offset = 0;
            // Brands are decoded as four ASCII bytes, and offset advances by the decoded string
            // length, which is 4 for single-byte ASCII.
            major_brand = Encoding.ASCII.GetString(buffer, offset, 4);
            offset += major_brand.Length;
            minor_version = (uint)ByteController.ReadBytes(buffer, ref offset, 4);

            if (offset < buffer.Length)
            {
                // Whatever follows the first 8 bytes is split into 4-byte brands; with an 18-byte
                // buffer, 10 bytes remain, 2 brands are read and the last 2 bytes are ignored.
                compatible_brands = new string[(buffer.Length - offset) / 4];
                for (int a = 0; a < compatible_brands.Length; a++)
                {
                    compatible_brands[a] = Encoding.ASCII.GetString(buffer, offset, 4);
                    offset += compatible_brands[a].Length;
                }
            }
        }

        public override byte[] ToByteArray() {
            byte[] headerBuffer = base.ToByteArray();

            // The payload length is size minus the header length, so size must agree with the
            // stored brands for the copies to fill it exactly. A parsed box with only 8 payload
            // bytes leaves compatible_brands null, and the loop below is skipped.
            byte[] bufferData = new byte[(int)size - headerBuffer.Length];
            int offset = 0;

            Buffer.BlockCopy(Encoding.Default.GetBytes(major_brand), 0, bufferData, offset, major_brand.Length);
            offset += major_brand.Length;

            ByteController.WriteBytes(minor_version, bufferData, ref offset, 4);

            if (compatible_brands != null) {
                foreach (string brand in compatible_brands) {
                    Buffer.BlockCopy(Encoding.Default.GetBytes(brand), 0, bufferData, offset, brand.Length);
                    offset += brand.Length;
                }
            }

            using (MemoryStream mem = new MemoryStream())
            {
                mem.Write(headerBuffer, 0, headerBuffer.Length);
                mem.Write(bufferData, 0, bufferData.Length);
                return mem.ToArray();
            }
        }
    }
}
