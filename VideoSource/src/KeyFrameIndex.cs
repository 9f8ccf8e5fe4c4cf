/*
 * Keeps a list of key-frame entries (position, frame time, stream number) and converts it to and
 * from a flat byte array of marshalled KeyFrameInfo structs laid end to end. The byte constructor
 * and ToByteArray are inverses: each goes through a temporary unmanaged buffer sized from
 * Marshal.SizeOf(KeyFrameInfo) and frees it in a finally block. SeekPositionByTime scans the
 * entries in stored order and finds the frame at, before, after or nearest to a time. Its results
 * are meaningful only when entries were added in rising time order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;

namespace VideoSource
{

    public class KeyFrameIndex : ICloneable
    {
        private List<KeyFrameInfo> keyFrameInfo = new List<KeyFrameInfo>();

        public KeyFrameIndex()
        {

        }

        /// <summary>
        /// The entry count is buffer.Length divided by the struct size, using integer division, so
        /// trailing bytes that do not fill a whole struct are ignored. For example, with a 24-byte
        /// struct a 50-byte buffer gives 2 entries. A null buffer throws at buffer.Length.
        /// </summary>
        public KeyFrameIndex(byte[] buffer)
        {
            //get buffer pointer
            IntPtr ptrIndex = System.Runtime.InteropServices.Marshal.AllocHGlobal(buffer.Length);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(buffer, 0, ptrIndex, buffer.Length);
                IntPtr ptrCurrent = ptrIndex;

                Type tType = typeof(KeyFrameInfo);
                int iSize = System.Runtime.InteropServices.Marshal.SizeOf(tType);
                KeyFrameInfo oKeyFrameInfo;
                // Reserving the final count up front avoids growing the list while reading.
                this.keyFrameInfo.Capacity = buffer.Length / iSize;
                for (int i = 0; i < buffer.Length / iSize; i++)
                {
                    oKeyFrameInfo = (KeyFrameInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(ptrCurrent, tType);
                    this.keyFrameInfo.Add(oKeyFrameInfo);
                    // Steps the unmanaged pointer to the next struct in the buffer.
                    ptrCurrent += iSize;
                }
            }
            finally
            {
                // The unmanaged block is released even if reading a struct throws.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrIndex);
            }
        }
        
        /// <summary>
        /// Returns the position field of entry num. An index outside 0..Count-1 throws from the
        /// List indexer.
        /// </summary>
        public long this[int num]
        {
            get 
            {
                if (this.keyFrameInfo == null)
                {
                    return -1;
                }
                else
                {
                    return this.keyFrameInfo[num].position;
                }
            }
        }

        public int Count
        {
            get 
            {
                return this.keyFrameInfo.Count;
            }
        }

        public void AddKeyFrameInfo(long position, DateTime frameTime, int stream_num)
        {
            this.keyFrameInfo.Add(new KeyFrameInfo(position, frameTime, stream_num));
        }

        public void Clear()
        {
            this.keyFrameInfo.Clear();
        }
        /// <summary>
        /// With no entries the result is null rather than an empty array, so callers must check for
        /// null.
        /// </summary>
        public byte[] ToByteArray()
        {
            if (this.keyFrameInfo.Count == 0)
            {
                return null;
            }

            int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(KeyFrameInfo));
            int iFullSize = iSize * this.keyFrameInfo.Count;
            IntPtr ptrIndex = System.Runtime.InteropServices.Marshal.AllocHGlobal(iFullSize);
            try
            {
                IntPtr ptrCurrent = ptrIndex;
                foreach (KeyFrameInfo oKeyFrameInfo in this.keyFrameInfo)
                {
                    System.Runtime.InteropServices.Marshal.StructureToPtr(oKeyFrameInfo, ptrCurrent, true);
                    ptrCurrent += iSize;
                }

                byte[] oIndexFileBuffer = new byte[iFullSize];
                System.Runtime.InteropServices.Marshal.Copy(ptrIndex, oIndexFileBuffer, 0, iFullSize);
                return oIndexFileBuffer;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrIndex);
            }
        }

        /// <summary>
        /// An entry within 1 ms of time is returned at once. Otherwise, at the first entry later
        /// than time: Previous returns the last earlier entry, After returns that later entry, and
        /// any other seek type returns the nearer of the two. For example, with frames at 10:00:00
        /// and 10:00:04 and a time of 10:00:01, the distances are 1 s and 3 s, so 10:00:00 is
        /// returned.
        /// </summary>
        public KeyFrameInfo SeekPositionByTime(DateTime time, PositionSeekType seekType)
        {
            // This sentinel (position -1, DateTime.MinValue) is returned when no earlier entry
            // exists, e.g. Previous with a time before the first frame.
            KeyFrameInfo keyFrameMin = new KeyFrameInfo(-1, DateTime.MinValue, 0);

            foreach (KeyFrameInfo oKeyFrameInfo in keyFrameInfo)
            {
                //param time equals oKeyFrameInfo.frameTime!!!
                if (oKeyFrameInfo.frameTime == time || Math.Abs((oKeyFrameInfo.frameTime - time).TotalMilliseconds) < 1)
                {
                    return oKeyFrameInfo;
                }

                if (oKeyFrameInfo.frameTime > time)
                {
                    if (seekType == PositionSeekType.Previous) return keyFrameMin;
                    if (seekType == PositionSeekType.After) return oKeyFrameInfo;

                    // If the sentinel is still in place, nothing came before time, so the later
                    // frame is the only candidate.
                    if (keyFrameMin.frameTime == DateTime.MinValue)
                    {
                        return oKeyFrameInfo;
                    }
                    
                    // The comparison is strict, so a tie goes to the later frame.
                    if (time - keyFrameMin.frameTime < oKeyFrameInfo.frameTime - time)
                    {
                        return keyFrameMin;
                    }
                    else
                    {
                        return oKeyFrameInfo;
                    }
                }

                keyFrameMin = oKeyFrameInfo;
            }

            // Reached when time is past every entry (the last entry is returned) or the list is
            // empty (the sentinel is returned).
            return keyFrameMin;
        }

        #region ICloneable Members

        /// <summary>
        /// The list is copied, and KeyFrameInfo is a struct, so the clone's entries are independent
        /// values.
        /// </summary>
        public object Clone()
        {
            KeyFrameIndex newKeyFrameIndex = new KeyFrameIndex();
            if (this.keyFrameInfo != null)
            {
                newKeyFrameIndex.keyFrameInfo = new List<KeyFrameInfo>(keyFrameInfo);
            }
            return newKeyFrameIndex;
        }
        #endregion
    }

    /// <summary>
    /// The byte format of ToByteArray and the byte constructor is this struct's marshalled layout,
    /// so changing field order or types changes that format.
    /// </summary>
    public struct KeyFrameInfo
    {
        public long position;
        public DateTime frameTime;
        public int stream_num;
        
        public KeyFrameInfo(long position, DateTime frameTime, int stream_num)
        {
            this.position = position; 
            this.frameTime = frameTime;
            this.stream_num = stream_num;
        }
    }
}
