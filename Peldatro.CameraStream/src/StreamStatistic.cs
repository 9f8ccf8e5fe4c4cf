using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Frame counts of a recorded stream, taken from the descriptions of its frames.
    /// </summary>
    public class StreamStatistic
    {
        /// <summary>
        /// A video frame of at most this many bytes carries no picture: a filler that keeps the
        /// frame rate (the AVI reader's compensation frames are 8 bytes).
        /// </summary>
        public const int MinimumVideoFrameSizeLimit = 8;

        public FrameDescriptorCollection<FrameStatisticItem> FramesStatistic { get; set; }

        private IEnumerable<FrameStatisticItem> Video =>
            FramesStatistic?.Cast<FrameStatisticItem>().Where(i => i.type != FrameType.Audio) ?? Enumerable.Empty<FrameStatisticItem>();

        public int VideoFramesTotalCount => Video.Count();

        public int NonEmptyVideoFramesTotalCount => Video.Count(i => i.size > MinimumVideoFrameSizeLimit);

        public int IntraFramesTotalCount => Video.Count(i => i.type == FrameType.VideoI);

        public int AudioFramesTotalCount => FramesStatistic?.Cast<FrameStatisticItem>().Count(i => i.type == FrameType.Audio) ?? 0;

        /// <summary>
        /// Largest number of video frames from one intra frame to the next, or to the end.
        /// </summary>
        public int GopGroupSize
        {
            get
            {
                int result = 0, group = 0;
                foreach (FrameStatisticItem item in Video)
                {
                    if (item.type == FrameType.VideoI)
                    {
                        result = Math.Max(result, group);
                        group = 0;
                    }
                    group++;
                }
                return Math.Max(result, group);
            }
        }
    }
}
