// Stand-in for WPF's System.Windows.Media.Imaging (PresentationCore), which Mono lacks: only the members
// Peldatro.Intercom's call records use to read and write the metadata of a call's JPEG snapshot. The picture's bytes are
// kept as they are; the metadata is an EXIF APP1 segment (Make, Model, Software, XPComment) written after
// the start of the image and read back from it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        PreservePixelFormat = 1
    }

    public enum BitmapCacheOption
    {
        None = 2
    }

    public class BitmapMetadata
    {
        public string ApplicationName { get; set; }
        public string CameraManufacturer { get; set; }
        public string CameraModel { get; set; }
        public string Comment { get; set; }
    }

    public class BitmapFrame
    {
        private const ushort Make = 0x010F, Model = 0x0110, Software = 0x0131, XPComment = 0x9C9C;

        private byte[] jpeg;

        /// <summary>
        /// The metadata of a decoded frame can be set directly here, whereas WPF freezes it.
        /// </summary>
        public BitmapMetadata Metadata { get; private set; }

        public static BitmapFrame Create(BitmapFrame source)
        {
            var m = source.Metadata;
            return new BitmapFrame
            {
                jpeg = source.jpeg,
                Metadata = new BitmapMetadata { ApplicationName = m.ApplicationName, CameraManufacturer = m.CameraManufacturer, CameraModel = m.CameraModel, Comment = m.Comment }
            };
        }

        internal static BitmapFrame Read(byte[] jpeg)
        {
            if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8)
                throw new NotSupportedException("Not a JPEG image");
            var frame = new BitmapFrame { jpeg = jpeg, Metadata = new BitmapMetadata() };
            int exif = FindExif(jpeg, out int length);
            if (exif >= 0)
                frame.ReadExif(exif + 6);
            return frame;
        }

        /// <summary>
        /// Offset of the first EXIF APP1 segment's data ("Exif\0\0"), or -1; length is the segment's whole length.
        /// </summary>
        private static int FindExif(byte[] b, out int length)
        {
            for (int p = 2; p + 4 <= b.Length && b[p] == 0xFF && b[p + 1] != 0xDA; p += length)
            {
                length = 2 + (b[p + 2] << 8 | b[p + 3]);
                if (b[p + 1] == 0xE1 && p + 10 <= b.Length && Encoding.ASCII.GetString(b, p + 4, 6) == "Exif\0\0")
                    return p + 4;
            }
            length = 0;
            return -1;
        }

        private void ReadExif(int tiff)
        {
            byte[] b = jpeg;
            bool le = b[tiff] == 'I';
            Func<int, int> u16 = p => le ? b[p] | b[p + 1] << 8 : b[p] << 8 | b[p + 1];
            Func<int, int> u32 = p => le ? u16(p) | u16(p + 2) << 16 : u16(p) << 16 | u16(p + 2);
            int ifd = tiff + u32(tiff + 4);
            for (int i = 0, n = u16(ifd); i < n; i++)
            {
                int e = ifd + 2 + 12 * i, count = u32(e + 4);
                int value = count <= 4 ? e + 8 : tiff + u32(e + 8);
                switch (u16(e))
                {
                    case Make: Metadata.CameraManufacturer = Encoding.ASCII.GetString(b, value, count).TrimEnd('\0'); break;
                    case Model: Metadata.CameraModel = Encoding.ASCII.GetString(b, value, count).TrimEnd('\0'); break;
                    case Software: Metadata.ApplicationName = Encoding.ASCII.GetString(b, value, count).TrimEnd('\0'); break;
                    case XPComment: Metadata.Comment = Encoding.Unicode.GetString(b, value, count).TrimEnd('\0'); break;
                }
            }
        }

        internal void Write(Stream stream)
        {
            var entries = new SortedDictionary<ushort, byte[]>();
            if (Metadata.CameraManufacturer != null) entries[Make] = Encoding.ASCII.GetBytes(Metadata.CameraManufacturer + "\0");
            if (Metadata.CameraModel != null) entries[Model] = Encoding.ASCII.GetBytes(Metadata.CameraModel + "\0");
            if (Metadata.ApplicationName != null) entries[Software] = Encoding.ASCII.GetBytes(Metadata.ApplicationName + "\0");
            if (Metadata.Comment != null) entries[XPComment] = Encoding.Unicode.GetBytes(Metadata.Comment + "\0");

            var tiff = new MemoryStream();
            var w = new BinaryWriter(tiff);
            w.Write(Encoding.ASCII.GetBytes("Exif\0\0II"));
            w.Write((ushort)42);
            w.Write(8u);
            w.Write((ushort)entries.Count);
            var data = new MemoryStream();
            uint dataOffset = 8 + 2 + 12u * (uint)entries.Count + 4;
            foreach (var e in entries)
            {
                w.Write(e.Key);
                w.Write((ushort)(e.Key == XPComment ? 1 : 2));
                w.Write((uint)e.Value.Length);
                if (e.Value.Length <= 4)
                {
                    var inline = new byte[4];
                    Buffer.BlockCopy(e.Value, 0, inline, 0, e.Value.Length);
                    w.Write(inline);
                }
                else
                {
                    w.Write(dataOffset + (uint)data.Length);
                    data.Write(e.Value, 0, e.Value.Length);
                    if (data.Length % 2 == 1)
                        data.WriteByte(0);
                }
            }
            w.Write(0u);
            data.WriteTo(tiff);

            int exif = FindExif(jpeg, out int oldLength);
            int rest = exif >= 0 ? exif - 4 : 2;
            stream.Write(jpeg, 0, 2);
            stream.WriteByte(0xFF);
            stream.WriteByte(0xE1);
            stream.WriteByte((byte)((tiff.Length + 2) >> 8));
            stream.WriteByte((byte)(tiff.Length + 2));
            tiff.WriteTo(stream);
            stream.Write(jpeg, 2, rest - 2);
            stream.Write(jpeg, rest + oldLength, jpeg.Length - rest - oldLength);
        }
    }

    public class BitmapDecoder
    {
        public ReadOnlyCollection<BitmapFrame> Frames { get; private set; }

        /// <summary>
        /// Both createOptions and cacheOption are ignored here. The stream is copied to its end at
        /// once and read as a single JPEG frame, and anything not starting with FF D8 throws
        /// NotSupportedException, whereas WPF's BitmapDecoder.Create picks a decoder for each
        /// format it supports.
        /// </summary>
        public static BitmapDecoder Create(Stream bitmapStream, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            var bytes = new MemoryStream();
            bitmapStream.CopyTo(bytes);
            return new BitmapDecoder { Frames = new ReadOnlyCollection<BitmapFrame>(new[] { BitmapFrame.Read(bytes.ToArray()) }) };
        }
    }

    public class JpegBitmapEncoder
    {
        public IList<BitmapFrame> Frames { get; } = new List<BitmapFrame>();

        /// <summary>
        /// WPF's JpegBitmapEncoder re-encodes the pixels. This one copies the first frame's JPEG
        /// bytes as they are and puts a new EXIF APP1 segment in place of the old one, so any tag
        /// other than the four it writes is dropped.
        /// </summary>
        public void Save(Stream stream)
        {
            Frames[0].Write(stream);
        }
    }
}
