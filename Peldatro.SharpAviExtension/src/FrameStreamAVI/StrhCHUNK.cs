/*
 * Reads and writes the fixed stream header of an AVI stream as a flat run of numeric fields, in
 * one field order shared by Parse and ToByteArray. Parse records where the payload starts in the
 * stream, then decodes a four-character type code and the numeric fields at fixed offsets.
 * ToByteArray writes the same fields back in the same order after the base chunk bytes. SetLength
 * relies on the position recorded by Parse to patch the Length field in place.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class StrhCHUNK : CHUNK
    {
        public StreamType Type { get; set; }

        public int Handler { get; set; }

        public int Flags { get; set; }

        public short Priority { get; set; }

        public short Language { get; set; }

        public int InitialFrames { get; set; }

        public int Scale { get; set; }

        public int Rate { get; set; }

        public int Start { get; set; }

        public int Length { get; set; }

        public int SuggestedBufferSize { get; set; }

        public int Quality { get; set; }

        public int SampleSize { get; set; }

        public Rectangle Frame { get; set; }

        public bool IsVideo { get { return this.Type == StreamType.vids; } }

        public bool IsAudio { get { return this.Type == StreamType.auds; } }

        public StrhCHUNK() : base("strh") { }

        public StrhCHUNK(StreamType type) : this()
        {
            this.Type = type;
            // New headers start with a Quality of -1, which the AVI stream header uses as the
            // default quality.
            Quality = -1;

            // 0x38 is the 56 bytes ToByteArray writes: the type code, two ints, two shorts, eight
            // ints and four shorts for the frame.
            this.contentSize = 0x38;
            this.Size += this.contentSize;
        }

        public override void Parse(Stream stream, int size)
        {
            // Remembers where the payload starts, so SetLength can later seek back to the Length
            // field.
            base.DataStreamPosition = stream.Position;

            Byte[] rawData = new byte[size];
            // Fields are decoded at fixed offsets, so a size under 56 bytes makes BitConverter
            // throw.
            stream.Read(rawData, 0, rawData.Length);
            int offset = 0;

            // The four characters must match a StreamType member name exactly, or Enum.Parse
            // throws.
            Type = (StreamType)Enum.Parse(typeof(StreamType), Encoding.Default.GetString(rawData, offset, 4));
            offset += 4;
            Handler = BitConverter.ToInt32(rawData, offset);
            offset += 4;
            Flags = BitConverter.ToInt32(rawData, offset);
            offset += 4;
            Priority = BitConverter.ToInt16(rawData, offset);
            offset += 2;
            Language = BitConverter.ToInt16(rawData, offset);
            offset += 2;
            InitialFrames = BitConverter.ToInt32(rawData, offset);
            offset += 4;
            Scale = BitConverter.ToInt32(rawData, offset);
            offset += 4;
            Rate = BitConverter.ToInt32(rawData, offset);
            offset += 4;
            Start = BitConverter.ToInt32(rawData, offset); offset += 4;
            Length = BitConverter.ToInt32(rawData, offset); offset += 4;
            SuggestedBufferSize = BitConverter.ToInt32(rawData, offset); offset += 4;
            Quality = BitConverter.ToInt32(rawData, offset); offset += 4;
            SampleSize = BitConverter.ToInt32(rawData, offset); offset += 4;
            // The frame is stored as four 16-bit values (left, top, right, bottom) and turned into
            // a Rectangle; for example, 0, 0, 640, 480 gives a 640 by 480 frame.
            Frame = Rectangle.FromLTRB(
                BitConverter.ToInt16(rawData, offset),
                BitConverter.ToInt16(rawData, offset + 2),
                BitConverter.ToInt16(rawData, offset + 4),
                BitConverter.ToInt16(rawData, offset + 6));

            // contentSize takes the actual payload size, even when it is larger than the 56 bytes
            // decoded.
            this.contentSize = size;
            this.Size += this.contentSize;
        }

        public override byte[] ToByteArray()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Byte[] rawData = base.ToByteArray();
                memoryStream.Write(rawData, 0, rawData.Length);

                string code = Type.ToString();
                // Writes code.Length bytes, which for vids and auds is four, keeping the fixed
                // layout.
                memoryStream.Write(Encoding.Default.GetBytes(code), 0, code.Length);
                memoryStream.Write(BitConverter.GetBytes(Handler), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(Flags), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(Priority), 0, 2);
                memoryStream.Write(BitConverter.GetBytes(Language), 0, 2);
                memoryStream.Write(BitConverter.GetBytes(InitialFrames), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(Scale), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(Rate), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(Start), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(Length), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(SuggestedBufferSize), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(Quality), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(SampleSize), 0, 4);
                // Frame edges are narrowed to 16 bits to match the layout Parse reads.
                memoryStream.Write(BitConverter.GetBytes((short)Frame.Left), 0, 2);
                memoryStream.Write(BitConverter.GetBytes((short)Frame.Top), 0, 2);
                memoryStream.Write(BitConverter.GetBytes((short)Frame.Right), 0, 2);
                memoryStream.Write(BitConverter.GetBytes((short)Frame.Bottom), 0, 2);

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Overwrites the Length field in place: DataStreamPosition plus 8 plus 24 is payload
        /// offset 32, which is where Parse reads Length. The stream is left just after the written
        /// bytes, and the Length property is not updated here.
        /// </summary>
        public void SetLength(Stream stream, int length)
        {
            stream.Seek(base.DataStreamPosition + 8 + 24, SeekOrigin.Begin);
            stream.Write(BitConverter.GetBytes(length), 0, 4);
        }
    }
}
