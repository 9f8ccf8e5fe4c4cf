/*
 * Collects statistics and a frame index while frames are written to a file. Each FrameAdded call
 * adds the frame to the index, then updates the audio or video count, byte total and last
 * timestamp, the longest keyframe group, and the first and last times that Duration spans. The
 * index can be cleared or turned into a byte array.
 */
using System;
using System.Linq;

using Peldatro.Dravinia;
using VideoSource;
using Peldatro.AudioVideoFormats;

namespace Peldatro.Camera
{
    public class DraviniaFileParams:NativeFileParams
    {
        DraviniaFrameIndex frameIndex = new DraviniaFrameIndex();
        public DateTime lastVideoFrameTime = DateTime.MinValue;
        public DateTime lastAudioFrameTime = DateTime.MinValue;
        
        int videoFramesTotalCount;
        int intraFramesTotalCount;
        int audioFramesTotalCount;
        int gopGroupSize;
        int curGopGroup;
        long videoFramesTotalLength;
        long audioFramesTotalLength;

        DateTime firstFrameTime = DateTime.MinValue;
        DateTime lastFrameTime = DateTime.MinValue;

        public int VideoFramesTotalCount { get { return videoFramesTotalCount; } }
        public int IntraFramesTotalCount { get { return intraFramesTotalCount; } }
        public int AudioFramesTotalCount { get { return audioFramesTotalCount; } }
        public int GopGroupSize { get { return gopGroupSize;} }
        public int FrameIndexCount { get { return frameIndex.Count; } }
        public long VideoFramesTotalLength { get { return videoFramesTotalLength; } }
        public long AudioFramesTotalLength { get { return audioFramesTotalLength; } }

        /// <summary>
        /// This is the last added time minus the first. It is zero before any frame and negative if
        /// timestamps go backwards.
        /// </summary>
        public TimeSpan Duration { get { return lastFrameTime - firstFrameTime; } }

       

        public void ClearFrameIndex() { frameIndex.Clear(); }
        public byte[] GetFrameIndexBuffer() { return frameIndex.ToByteArray(); }


        public void FrameAdded(FrameType type, int frameLength, DateTime timeStamp, long position,int streamNum)
        {
            frameIndex.AddFrameInfo(type, position, timeStamp, frameLength,streamNum);
            if (type == FrameType.Audio)
            {
                audioFramesTotalCount++;
                audioFramesTotalLength += frameLength;
                lastAudioFrameTime = timeStamp;
            }
            else
            {
                // Every type other than Audio is counted as video.
                videoFramesTotalCount++;
                videoFramesTotalLength += frameLength;
                lastVideoFrameTime = timeStamp;

                if (type == FrameType.VideoI)
                {
                    // A group is measured when the next keyframe closes it, and the group still
                    // open is folded in after each frame below.
                    gopGroupSize = Math.Max(gopGroupSize, curGopGroup);
                    curGopGroup = 0;
                    intraFramesTotalCount++;
                }
                
                // Video frames before the first keyframe also count toward a group. For I P P I P,
                // curGopGroup runs 1, 2, 3, then resets to 0 and runs 1, 2, so gopGroupSize ends
                // at 3.
                curGopGroup++;
                gopGroupSize = Math.Max(gopGroupSize, curGopGroup);
            }

            // A frame stamped DateTime.MinValue leaves firstFrameTime unset, so the next frame
            // takes its place.
            if (firstFrameTime == DateTime.MinValue)
            {
                firstFrameTime = timeStamp;
            }
            lastFrameTime = timeStamp;
        }
    }
}
