/*
 * StreamStatistic reads collections of these records to count video, audio and intra frames, and
 * filler frames by size. Clone is a memberwise copy of the six public fields.
 */
using System;
using Peldatro.AudioVideoFormats;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Описание кадра в файле записи: тип, время, смещение и размер, номер потока, файл.
    /// </summary>
    [Serializable]
    public class FrameStatisticItem : ICloneable
    {
        public FrameType type;
        public DateTime frameTime;
        public int streamPosition;
        /// <summary>
        /// A video frame of 8 bytes or fewer counts as a filler in StreamStatistic.
        /// </summary>
        public int size;
        public short streamId;
        public string filePath;

        /// <summary>
        /// The short form puts the frame in stream 0 with an empty file path.
        /// </summary>
        public FrameStatisticItem(FrameType type, DateTime frameTime, int streamPosition, int size)
            : this(type, frameTime, streamPosition, size, 0, "") { }

        public FrameStatisticItem(FrameType type, DateTime frameTime, int streamPosition, int size, short streamId, string filePath)
        {
            this.type = type;
            this.frameTime = frameTime;
            this.streamPosition = streamPosition;
            this.size = size;
            this.streamId = streamId;
            this.filePath = filePath;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
