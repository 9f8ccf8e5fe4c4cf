/*
 * Parses an ES_ID_Inc descriptor: after the shared tag and length header, it reads a four-byte
 * track ID.
 */

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class ES_ID_Inc : MPEG4Descriptor
    {
        private int Track_ID;

        public ES_ID_Inc(byte[] buffer, ref int offset)
            : base(buffer, ref offset)
        {
            Track_ID = (int)ByteController.ReadBytes(buffer, ref offset,4);
        }

        public override byte[] ToByteArray()
        {
            return null;
        }
    }
}
