/*
 * Collects per-file statistics as the writer records each frame: counts and byte totals for audio
 * and video, first and last times for each kind and overall, the longest GOP run, and a frame
 * index of positions. The writer calls AddFrameToStatistic once per frame, in write order. At
 * close it reads the totals and the serialized index into the end part of the file header.
 * DateTime.MinValue marks a time that is not yet set.
 */
using System;

using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.Dravinia
{
    public class DraviniaFileParams : FileParams
    {
        private DraviniaFrameIndex framesIndex = new DraviniaFrameIndex();

        public int VideoFramesTotalCount { get; private set; }
        public int IntraFramesTotalCount { get; private set; }
        public int AudioFramesTotalCount { get; private set; }

        public int GopGroupSize { get; private set; }
        public int FrameIndexCount { get { return framesIndex.Count; } }

        public long VideoFramesTotalLength { get; private set; }
        public long AudioFramesTotalLength { get; private set; }

        /// <summary>
        /// This is zero until a frame arrives, because both ends start at MinValue; it spans audio
        /// and video frames together.
        /// </summary>
        public TimeSpan Duration { get { return lastFrameTime - firstFrameTime; } }

        public DateTime FirstAudioFrameTime { get; set; } = DateTime.MinValue;
        public DateTime LastAudioFrameTime { get; set; } = DateTime.MinValue;
        public DateTime FirstVideoFrameTime { get; set; } = DateTime.MinValue;
        public DateTime LastVideoFrameTime { get; set; } = DateTime.MinValue;

        private DateTime firstFrameTime = DateTime.MinValue;
        private DateTime lastFrameTime = DateTime.MinValue;

        /// <summary>
        /// Counts the frames seen since the last intra frame, that frame included.
        /// </summary>
        private int curGopGroup = 0;

        public DraviniaFileParams() : base()
        {
        }

        public void ClearFrameIndex()
        {
            framesIndex.Clear();
        }

        public byte[] GetFrameIndexBuffer()
        {
            return framesIndex.ToByteArray();
        }

        /// <summary>
        /// Any frame type other than Audio is counted as video.
        /// </summary>
        public void AddFrameToStatistic(FrameType frameType, int frameLength, DateTime frameTime, long position, int streamId)
        {
            framesIndex.AddFrameInfo(frameType, position, frameTime, frameLength, streamId);

            if (frameType == FrameType.Audio)
            {
                AudioFramesTotalCount++;
                AudioFramesTotalLength += frameLength;
                if (FirstAudioFrameTime == DateTime.MinValue)
                {
                    FirstAudioFrameTime = frameTime;
                }
                LastAudioFrameTime = frameTime;
            }
            else
            {
                VideoFramesTotalCount++;
                VideoFramesTotalLength += frameLength;
                if (FirstVideoFrameTime == DateTime.MinValue)
                {
                    FirstVideoFrameTime = frameTime;
                }
                LastVideoFrameTime = frameTime;

                if (frameType == FrameType.VideoI)
                {
                    GopGroupSize = Math.Max(GopGroupSize, curGopGroup);
                    curGopGroup = 0;
                    IntraFramesTotalCount++;
                }
                curGopGroup++;
                GopGroupSize = Math.Max(GopGroupSize, curGopGroup);
            }

            if (firstFrameTime == DateTime.MinValue)
            {
                firstFrameTime = frameTime;
            }
            lastFrameTime = frameTime;
        }
    }
}
