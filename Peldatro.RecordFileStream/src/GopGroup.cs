/*
 * Holds the raw frames of one group read from a SourceStream and owns them: frames are disposed
 * when removed or cleared. Fill with a time reuses the current frames if that time is among them,
 * otherwise it disposes them and asks the stream to fill the list.
 */
using System;
using System.Collections.Generic;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.RecordFileStream
{
    public class GopGroup
    {
        private List<RawFrame> frames = new List<RawFrame>();
        public List<RawFrame> Frames
        {
            get 
            {
                return frames;
            }
        }

        /// <summary>
        /// When frameTime is already present the existing frames stay and the same list is handed
        /// to GetGopGroup.
        /// </summary>
        public void Fill(SourceStream sourceStream, DateTime frameTime)
        {
            if(!Contains(frameTime))
                Clear();

            if(sourceStream != null)
                sourceStream.GetGopGroup(frameTime, frames);
        }

        public void Fill(List<RawFrame> newFrames)
        {
            // Takes the caller's list as its own; later Remove and Clear dispose its frames.
            frames = newFrames;
        }

        public void Remove(DateTime highFrameTime)
        {
            var itemsForRemove = new List<RawFrame>();
            foreach (var rawFrameItem in frames)
            {
                // Removes frames at or after highFrameTime; earlier frames are kept.
                if(DateTime.Compare(highFrameTime, rawFrameItem.FrameTime) <= 0)
                    itemsForRemove.Add(rawFrameItem);
            }

            foreach (var frameToRemove in itemsForRemove)
            {
                frames.Remove(frameToRemove);
                frameToRemove.Dispose();
            }
            itemsForRemove.Clear();
        }

        public bool Contains(DateTime frameTime)
        {
            foreach (var rawFrameItem in frames)
            {
                // Matches exact DateTime equality only.
                if(rawFrameItem.FrameTime == frameTime)
                    return true;
            }
            return false;
        }

        public void Clear()
        {
            foreach (var rawFrameItem in frames)
                rawFrameItem.Dispose();
            frames.Clear();
        }
    }
}
