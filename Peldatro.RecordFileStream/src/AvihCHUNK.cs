/*
 * Models the 56-byte main AVI header chunk ("avih"). Parse reads its fourteen 32-bit fields from a
 * stream that stands just after the chunk header, and it records where that content starts.
 * ToByteArray writes the 8-byte header from CHUNK followed by the same fields. The Set methods
 * patch single fields in place in an already written stream, using the recorded position, so Parse
 * must run, or DataStreamPosition be set, before any Set call.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Peldatro.CameraStream;
using log4net;

namespace Peldatro.RecordFileStream
{
    public class AvihCHUNK : CHUNK
    {
        public int MicroSecPerFrame { get; set; }
        public int MaxBytesPerSec { get; set; }
        public int PaddingGranularity { get; set; }
        public int Flags { get; set; }
        public int TotalFrames { get; set; }
        public int InitialFrames { get; set; }
        public int Streams { get; set; }
        public int SuggestedBufferSize { get; set; }
        public Peldatro.AudioVideoFormats.VideoResolution Resolution { get; set; }
        /// <summary>
        /// Four reserved words. Parse fills them from the stream, but ToByteArray always writes
        /// zeros in their place.
        /// </summary>
        public int[] Reserver = new int[4];

        public AvihCHUNK() : base("avih", "", 0)
        {
            contentSize = 56; //это размер без заголовка fourCC size
            // Size starts at the 8-byte header from CHUNK, so the finished chunk reports 64 bytes.
            Size += contentSize;
        }
        public override void Parse(Stream dataStream, int size)
        {
            //На этом этапе поток стоит в начале данных
            DataStreamPosition = dataStream.Position;
            byte[] buffer = new byte[56];
            // Clamps the number of bytes read to the range 0..56. A declared size of 40 reads 40
            // bytes and leaves the last 16 buffer bytes zero, so those fields parse as 0. A
            // negative size reads nothing.
            int headerBytes = Math.Min(Math.Max(size, 0), buffer.Length);
            dataStream.Read(buffer, 0, headerBytes);
            // Content longer than 56 bytes, say 64, is skipped past (8 bytes here), so the stream
            // ends up at the next chunk header.
            if (size > headerBytes)
                dataStream.Seek(size - headerBytes, SeekOrigin.Current);
            int pos = 0;
            MicroSecPerFrame = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            MaxBytesPerSec = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            PaddingGranularity = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            Flags = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            TotalFrames = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            InitialFrames = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            Streams = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            SuggestedBufferSize = BitConverter.ToInt32(buffer, pos);
            pos += 4;
            // Width and height are the two consecutive words at content offsets 32 and 36, after
            // the eight 4-byte fields above.
            Resolution = new Peldatro.AudioVideoFormats.VideoResolution(BitConverter.ToInt32(buffer, pos), BitConverter.ToInt32(buffer, pos + 4));
            pos += 8;
            for (int i = 0; i < Reserver.Length; i++)
            {
                Reserver[i] = BitConverter.ToInt32(buffer, pos);
                pos += 4;
            }
        }
        public override byte[] ToByteArray()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] buffer = base.ToByteArray();
                stream.Write(buffer, 0, buffer.Length);
                stream.Write(BitConverter.GetBytes(MicroSecPerFrame), 0, 4);
                stream.Write(BitConverter.GetBytes(MaxBytesPerSec), 0, 4);
                stream.Write(BitConverter.GetBytes(PaddingGranularity), 0, 4);
                stream.Write(BitConverter.GetBytes(Flags), 0, 4);
                stream.Write(BitConverter.GetBytes(TotalFrames), 0, 4);
                stream.Write(BitConverter.GetBytes(InitialFrames), 0, 4);
                stream.Write(BitConverter.GetBytes(Streams), 0, 4);
                stream.Write(BitConverter.GetBytes(SuggestedBufferSize), 0, 4);
                stream.Write(BitConverter.GetBytes(Resolution.Width), 0, 4);
                stream.Write(BitConverter.GetBytes(Resolution.Height), 0, 4);
                for (int i = 0; i < Reserver.Length; i++)
                {
                    stream.Write(BitConverter.GetBytes(0), 0, 4);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Overwrites the first content word at DataStreamPosition. The stream is left just after
        /// the four written bytes, so callers must seek again if they need their previous position.
        /// </summary>
        public void SetMicroSecPerFrame(Stream dataStream, int microSecPerFrame)
        {
            dataStream.Seek(this.DataStreamPosition, SeekOrigin.Begin);
            dataStream.Write(BitConverter.GetBytes(microSecPerFrame), 0, 4);
        }

        public void SetMaxBytesPerSec(Stream dataStream, int maxBytesPerSec)
        {
            dataStream.Seek(this.DataStreamPosition+4, SeekOrigin.Begin);
            dataStream.Write(BitConverter.GetBytes(maxBytesPerSec), 0, 4);
        }

        public void SetTotalFrames(Stream dataStream, int totalFrames)
        {
            // Total frames is the fifth word, at content offset 16, after four preceding 4-byte
            // fields.
            dataStream.Seek(this.DataStreamPosition+16, SeekOrigin.Begin);
            dataStream.Write(BitConverter.GetBytes(totalFrames), 0, 4);
        }
    }
}
