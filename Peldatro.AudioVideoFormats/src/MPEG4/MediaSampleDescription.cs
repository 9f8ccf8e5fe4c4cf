/*
 * Holds the common header of a sample description: a 2-byte version, a 2-byte revision and a
 * 4-byte vendor code, plus an optional extension box that subclasses fill in. It passes
 * decoder-specific info, bitrate and NAL size field length through to that extension when one is
 * present. It also keeps a byte count in size, which subclasses increase as they add fields.
 */
using System;
using System.IO;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class MediaSampleDescription
    {
        protected Int16 version;
        protected Int16 revision_version;
        protected byte[] vendor = new byte[4];

        protected MediaSampleDescriptionExtension mediaSampleDescriptionExtension;

        /// <summary>
        /// Tracks the serialized length; the parsing constructor leaves it at zero and the
        /// parameterless one starts it at 8.
        /// </summary>
        protected int size;
        public virtual int Size
        {
            get {
                return size;
            }
        }

        public byte[] DecoderSpecificInfo
        {
            get
            {
                if (mediaSampleDescriptionExtension == null)
                {
                    return null;
                }

                return mediaSampleDescriptionExtension.DecoderSpecificInfo;
            }
            set
            {
                // The old extension size is subtracted and the new one added, so size follows the
                // extension as its info grows or shrinks; with no extension the value is dropped.
                if (mediaSampleDescriptionExtension != null)
                {
                    this.size -= mediaSampleDescriptionExtension.Size;
                    mediaSampleDescriptionExtension.DecoderSpecificInfo = value;
                    this.size += mediaSampleDescriptionExtension.Size;
                }
            }
        }

        public Int32 NalSizeFieldLength
        {
            get
            {
                // Only an avcC extension has a NAL size field length; every other case returns 0.
                if (mediaSampleDescriptionExtension != null && mediaSampleDescriptionExtension is VideoSampleDescriptionAvcC)
                {
                    return ((VideoSampleDescriptionAvcC)mediaSampleDescriptionExtension).NalSizeFieldLength;
                }

                return 0;
            }
        }

        public uint Bitrate
        {
            get
            {
                if (mediaSampleDescriptionExtension == null)
                {
                    return 0;
                }

                return mediaSampleDescriptionExtension.Bitrate;
            }
            set
            {
                if (mediaSampleDescriptionExtension != null)
                {
                    mediaSampleDescriptionExtension.Bitrate = value;
                }
            }
        }

        public MediaSampleDescription(byte[] buffer, ref int offset)
        {
            version = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            revision_version = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            // The vendor array is 4 bytes, so together with the two version fields this reads 8
            // bytes in all.
            ByteController.ReadBlock(buffer, ref offset, vendor);
        }

        public MediaSampleDescription()
        {
            version = 0;
            size = 2; //uint16 - version
            revision_version = 0;
            size += 2; //uint16
            size += vendor.Length;
        }

        public virtual byte[] ToByteArray()
        {
            // Writes only the 8-byte header; subclasses add their own fields and the extension
            // after it.
            byte[] buffer = new byte[vendor.Length + 4];
            Int32 offset = 0;
            ByteController.WriteBytes(version, buffer, ref offset, 2);
            ByteController.WriteBytes(revision_version, buffer, ref offset, 2);
            Buffer.BlockCopy(vendor, 0, buffer, offset, vendor.Length);
            offset += vendor.Length;

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(buffer, 0, buffer.Length);
                return ms.ToArray();
            }
        }
    }
}
