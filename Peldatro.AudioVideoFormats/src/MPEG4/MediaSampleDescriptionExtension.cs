/*
 * Represents one box that follows a sample description: a 4-byte size and a 4-byte type code, with
 * subclasses adding their payload. Parse reads the header and picks the subclass from the type. It
 * hands that subclass the size and type, with the offset already past the header. Decoder-specific
 * info and bitrate do nothing here and are overridden by subclasses that carry them.
 */
using System;
using System.Text;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class MediaSampleDescriptionExtension
    {
        public int Size
        {
            get {
                return (int)size;
            }
        }

        protected UInt32 size;
        protected byte[] type = new byte[4];
        public string ExtensionType
        {
            get { return Encoding.Default.GetString(type); }
        }

        public virtual byte[] DecoderSpecificInfo
        {
            get
            {
                return null;
            }
            set
            {
                //Do nothing
            }
        }

        public virtual uint Bitrate
        {
            get
            {
                return 0;
            }
            set
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Exactly four bytes are copied, so type must hold at least four.
        /// </summary>
        public MediaSampleDescriptionExtension(UInt32 size, byte[] type)
        {
            this.size = size;
            Buffer.BlockCopy(type, 0, this.type, 0, this.type.Length);
        }

        public MediaSampleDescriptionExtension(string type)
        {
            // Size starts as the header only: 4 for the size field plus one per character of the
            // type, so "esds" gives 8.
            size += 4; //UInt32 - atom_size
            this.type = Encoding.Default.GetBytes(type);
            size += (UInt32)type.Length; //Atom_type
        }

        public static MediaSampleDescriptionExtension Parse(byte[] buffer, ref int offset)
        {
            MediaSampleDescriptionExtension result = null;

            // The offset moves forward by 8 before dispatch, so each subclass constructor starts
            // reading at the payload.
            UInt32 extension_size = (UInt32)ByteController.ReadBytes(buffer, ref offset, 4);
            byte[] extension_type = new byte[4];
            ByteController.ReadBlock(buffer, ref offset, extension_type);

            string type = Encoding.Default.GetString(extension_type);
            switch (type)
            {
                case "esds":
                    result = new SampleDescriptionEsds(extension_size, extension_type, buffer, ref offset);
                    break;
                case "avcC":
                // avcC and avc1 both go to the AVC configuration parser.
                case "avc1":
                    result = new VideoSampleDescriptionAvcC(extension_size, extension_type, buffer, ref offset);
                    break;
                case "wave": //QT
                    result = new SampleDescriptionWave(extension_size, extension_type, buffer, ref offset);
                    break;
                case "frma": //QT
                    result = new SampleDescriptionFrma(extension_size, extension_type, buffer, ref offset);
                    break;
                case "mp4a": //QT
                    result = new SampleDescriptionMp4a(extension_size, extension_type, buffer, ref offset);
                    break;
                case "d263": //QT
                    result = new SampleDescriptionH263SpecificBox(extension_size, extension_type, buffer, ref offset);
                    break;
                case "\0\0\0\0":
                    result = new SampleDescription0000(extension_size, extension_type, buffer, ref offset);
                    break;
                // Unknown types give null and leave the offset just past the header, with the
                // payload unread.
                default:
                    break;
            }
            return result;
        }

        public virtual byte[] ToByteArray()
        {
            // Writes only the size and type header; the size written is the stored size field.
            byte[] buffer = new byte[type.Length + 4];
            int offset = 0;
            ByteController.WriteBytes(size, buffer, ref offset, 4);
            System.Buffer.BlockCopy(type, 0, buffer, offset, type.Length);
            offset += type.Length;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                ms.Write(buffer, 0, buffer.Length);
                return ms.ToArray();
            }
        }
    }
}
