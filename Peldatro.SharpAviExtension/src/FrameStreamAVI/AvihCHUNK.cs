/*
 * Models the 56-byte avih main header of an AVI file. It parses the header from a stream,
 * serializes it after the base chunk header, and patches single fields of a header that is already
 * written. Parse records where the header data starts in DataStreamPosition. SetMicroSecPerFrame,
 * SetMaxBytesPerSec and SetTotalFrames seek relative to that position, so they only make sense
 * once it has been set, for example by Parse.
 */
namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    using System;
    using System.IO;
    using Peldatro.AudioVideoFormats;

    public class AvihCHUNK : CHUNK
    {
        public int MicroSecPerFrame { get; set; }

        public int MaxBytesPerSec { get; set; } // wine ffmpeg при 0 выдаёт видео имеющее вместо  0-го 1-й кадр.

        public int PaddingGranularity { get; set; }
        public int Flags { get; set; }

        /// <summary>
        /// Содержит количество видеокадров во всём файле.
        /// </summary>
        public int TotalFrames { get; set; }
        public int InitialFrames { get; set; }
        public int Streams { get; set; }
        public int SuggestedBufferSize { get; set; }

        /// <summary>
        /// Разрешение видео.
        /// </summary>
        public VideoResolution Resolution { get; set; }

        /// <summary>
        /// Four reserved ints complete the 56 bytes. Parse fills them from the stream, but
        /// ToByteArray writes zeros in their place whatever they hold.
        /// </summary>
        public int[] Reserver = new int[4];

        public AvihCHUNK()
            : base("avih", "", 0)
        {
            // The content size is fixed at 56 bytes: 14 four-byte ints, made of eight fields,
            // width and height, and four reserved values.
            contentSize = 56;
            this.Size += contentSize;
        }

        /// <summary>
        /// Чтение заголовка avih (MainAVIHeader)
        /// </summary>
        public override void Parse(Stream dataStream, int size)
        {
            const int headerSize = 56;
            if (size < headerSize)
            {
                throw new InvalidDataException("avih chunk size is too small: " + size);
            }

            // Saved before reading, so the Set methods can later seek back to field offsets inside
            // this header.
            DataStreamPosition = dataStream.Position;
            byte[] buf = new byte[headerSize];
            // A stream that ends before the 56 header bytes are read is rejected.
            int read = 0, n;
            while (read < buf.Length && (n = dataStream.Read(buf, read, buf.Length - read)) > 0) read += n;
            if (read < buf.Length)
            {
                throw new InvalidDataException("avih chunk is truncated: " + read);
            }
            // Bytes past the first 56 are skipped so that the stream ends up after the whole
            // declared content; their values are not kept.
            if (size > headerSize)
            {
                dataStream.Seek(size - headerSize, SeekOrigin.Current);
            }

            int pos = 0;

            // BitConverter uses the machine's byte order, which matches the little-endian AVI
            // layout on little-endian hosts; ToByteArray relies on the same order.
            MicroSecPerFrame = BitConverter.ToInt32(buf, pos);
            pos += 4;

            MaxBytesPerSec = BitConverter.ToInt32(buf, pos);
            pos += 4;

            PaddingGranularity = BitConverter.ToInt32(buf, pos);
            pos += 4;

            Flags = BitConverter.ToInt32(buf, pos);
            pos += 4;

            TotalFrames = BitConverter.ToInt32(buf, pos);
            pos += 4;

            InitialFrames = BitConverter.ToInt32(buf, pos);
            pos += 4;

            Streams = BitConverter.ToInt32(buf, pos);
            pos += 4;

            SuggestedBufferSize = BitConverter.ToInt32(buf, pos);
            pos += 4;

            Resolution = new VideoResolution(
                BitConverter.ToInt32(buf, pos),
                BitConverter.ToInt32(buf, pos + 4));
            pos += 8;

            for (int i = 0; i < Reserver.Length; i++)
            {
                Reserver[i] = BitConverter.ToInt32(buf, pos);
                pos += 4;
            }
            // Adjusts Size for a 56-byte content. Because the constructor already set contentSize
            // to 56 this normally adds 0, and a larger declared size is not added to Size.
            this.Size += headerSize - contentSize;
            contentSize = headerSize;
        }

        /// <summary>
        /// Преобразование заголовка avih в массив байтов.
        /// </summary>
        public override byte[] ToByteArray()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                //Заголовок формируется как: [TYPE] [SIZE] [DATA].
                byte[] buf = base.ToByteArray();
                stream.Write(buf, 0, buf.Length);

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
        /// Запись микросекунд в header (Writing microseconds in the header)
        /// </summary>
        /// <param name="dataStream">Stream</param>
        /// <param name="microSecPerFrame">время кадра в микросекундах</param>
        public void SetMicroSecPerFrame(Stream dataStream, int microSecPerFrame)
        {
            // Writes 4 bytes at offset 0 of the header data and leaves the stream just after them;
            // the caller must restore its own position afterwards.
            dataStream.Seek(DataStreamPosition, SeekOrigin.Begin);
            dataStream.Write(BitConverter.GetBytes(microSecPerFrame), 0, 4);
        }

        /// <summary>
        /// Запись MaxBytesPerSec (Writing MaxBytesPerSec)
        /// </summary>
        public void SetMaxBytesPerSec(Stream dataStream, int maxBytesPerSec)
        {
            // MaxBytesPerSec is the second field, so it starts 4 bytes into the header data.
            dataStream.Seek(DataStreamPosition + 4, SeekOrigin.Begin);
            dataStream.Write(BitConverter.GetBytes(maxBytesPerSec), 0, 4);
        }

        /// <summary>
        /// Запись общего числа фреймов (Recording the total number of frames)
        /// </summary>
        /// <param name="totalFrames">общее число кадров</param>
        public void SetTotalFrames(Stream dataStream, int totalFrames)
        {
            // TotalFrames is the fifth field, after MicroSecPerFrame, MaxBytesPerSec,
            // PaddingGranularity and Flags, which puts it at offset 4 * 4 = 16.
            dataStream.Seek(DataStreamPosition + 4 * 4, System.IO.SeekOrigin.Begin);
            dataStream.Write(BitConverter.GetBytes(totalFrames), 0, 4);
        }
    }
}
