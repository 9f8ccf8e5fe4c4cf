/*
 * Scans raw MPEG-4 video data for start codes, which are the 00 00 01 prefix followed by a code
 * byte. GetMPEG4StreamParameters walks through every start code in a frame. It hands video object
 * layer and video object plane headers to their parsers, which fill one shared
 * MPEG4StreamParameter. GetFrameType looks only at the first VOP start code to classify the
 * picture.
 */

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public abstract class MPEG4Core
    {
        public static byte[] StartCode { get; } = new byte[] { 0x00, 0x00, 0x01 };
        public static byte[] VisualObjectSequenceStartCode { get; } = new byte[] { 0x00, 0x00, 0x01, 0xB0 };
        public static byte[] VisualObjectSequenceStopCode { get; } = new byte[] { 0x00, 0x00, 0x01, 0xB1 };
        public static byte[] UserdataStartCode { get; } = new byte[] { 0x00, 0x00, 0x01, 0xB2 };
        public static byte[] GroupVopStartCode { get; } = new byte[] { 0x00, 0x00, 0x01, 0xB3 };
        public static byte[] VisualObjectStartCode { get; } = new byte[] { 0x00, 0x00, 0x01, 0xB5 };
        public static byte[] VopStartCode { get; } = new byte[] { 0x00, 0x00, 0x01, 0xB6 };

        /// <summary>
        /// Code bytes 0x20 to 0x2F after the prefix mark a video object layer header.
        /// </summary>
        public static byte VideoObjectLayerStartCodeLowBound { get; } = 0x20;
        public static byte VideoObjectLayerStartCodeHighBound { get; } = 0x2f;

        public static byte VideoObjectStartCodeLowBound { get; } = 0x00;
        public static byte VideoObjectStartCodeHighBound { get; } = 0x1f;

        protected MPEG4Core()
        {
        }

        public static MPEG4StreamParameter GetMPEG4StreamParameters(byte[] frame)
        {
            MPEG4StreamParameter parameters = new MPEG4StreamParameter();

            int offset = frame.Find(StartCode, 0, frame.Length);
            while (offset > -1)
            {
                // A prefix at the very end of the frame has no code byte, so scanning stops there.
                if (offset + StartCode.Length >= frame.Length)
                {
                    break;
                }

                int code = frame[offset + StartCode.Length];
                if (code >= VideoObjectLayerStartCodeLowBound && code <= VideoObjectLayerStartCodeHighBound)
                {
                    // One layer object is created and reused, so a later layer header in the same
                    // frame is parsed into it again; the plane object below works the same way.
                    if (parameters.videoObjectLayer == null)
                    {
                        parameters.videoObjectLayer = new MPEG4VideoObjectLayer();
                    }
                    // The parser starts after the 4-byte start code; VopStartCode.Length supplies
                    // that 4 here.
                    parameters.videoObjectLayer.Parse(frame, offset + VopStartCode.Length, parameters);
                }
                else if (code == VopStartCode[3])
                {
                    if (parameters.videoObjectPlane == null)
                    {
                        parameters.videoObjectPlane = new MPEG4VideoObjectPlane();
                    }
                    parameters.videoObjectPlane.Parse(frame, offset + VopStartCode.Length, parameters);
                }

                // The next search starts one byte after the current prefix.
                offset = frame.Find(StartCode, offset + 1, frame.Length - offset);
            }

            return parameters;
        }

        public static FrameType GetFrameType(byte[] content, int length)
        {
            int index = content.Find(VopStartCode, 0, length);
            // The code byte at index + 4 must lie within length.
            if (index > -1 && length > index + 4)
            {
                // The top two bits give the coding type: 00 is I, 01 is P, 10 is B and 11 is S. A
                // byte of 0x8A masks to 0x80, a B picture.
                byte vopCodingType = (byte)(content[index + 4] & 0xc0);
                if (vopCodingType == 0x00)
                    return FrameType.VideoI;
                else if (vopCodingType == 0x40)
                    return FrameType.VideoP;
                else if (vopCodingType == 0x80)
                    return FrameType.VideoB;
                else if (vopCodingType == 0xc0)
                    return FrameType.VideoS;
                else
                    return FrameType.Unknown;
            }

            return FrameType.Unknown;
        }
    }
}
