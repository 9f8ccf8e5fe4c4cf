/*
 * Keeps a list of frame entries for a record file and saves or loads the whole index as a
 * BinaryFormatter blob. Each entry holds a frame's type, byte position, time, length and stream
 * number. Loading goes through a binder that maps the type names stored in the blob onto the
 * current types and accepts only those, plus primitives, DateTime, TimeSpan and string. It then
 * shifts every frame time so the first intra frame matches a given time, and sorts the list by
 * time with the comparer. GetItemByTime depends on that order for its binary search, then moves to
 * a nearby intra frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Peldatro.AudioVideoFormats;

namespace Peldatro.Dravinia
{
    /// <summary>
    /// One index entry. Only Time is settable, so the loading constructor can shift times in place
    /// on the same objects.
    /// </summary>
    [Serializable()]
    public class DraviniaFrameIndexItem
    {
        public FrameType FrameType { get; }
        public long Position { get; }
        public DateTime Time { get; set; }
        public int FrameLength { get; }
        public int StreamNum { get; }

        public DraviniaFrameIndexItem(FrameType frameType, long position, DateTime frameTime, int frameLength, int streamNum)
        {
            this.FrameType = frameType;
            this.Position = position;
            this.Time = frameTime;
            this.FrameLength = frameLength;
            this.StreamNum = streamNum;
        }
    }

    [Serializable()]
    public class DraviniaFrameIndex : ICloneable, IEnumerable, IEnumerator
    {
        /// <summary>
        /// Must be sorted by Time for GetItemByTime to work. AddFrameInfo appends without sorting,
        /// so only the loading constructor establishes that order.
        /// </summary>
        private List<DraviniaFrameIndexItem> items = new List<DraviniaFrameIndexItem>();
        /// <summary>
        /// The offset added to every item time while loading. TimeSpan.MinValue means no shift was
        /// applied, and an index built with the parameterless constructor keeps TimeSpan.Zero.
        /// </summary>
        public TimeSpan CorrectionTime { get; }
        private readonly DateTime firstIntraFrameTime = DateTime.MinValue;

        /// <summary>
        /// Creates an empty index, filled with AddFrameInfo; Clone also starts from it.
        /// </summary>
        public DraviniaFrameIndex()
            : base()
        {
        }

        /// <summary>
        /// Reads bytes written by ToByteArray from the given slice of buffer. Any failure other
        /// than a thread abort is rethrown as DraviniaFrameIndexParseException.
        /// </summary>
        public DraviniaFrameIndex(byte[] buffer, int offset, int length, DateTime firstIntraFrameTime)
            : base()
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(buffer, offset, length))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Binder = new DraviniaFrameIndexDeserializationBinder();

                    // Only the items list is taken from the deserialized index. Its stored
                    // CorrectionTime and firstIntraFrameTime are replaced by the values set below.
                    DraviniaFrameIndex frameIndex = (DraviniaFrameIndex)binaryFormatter.Deserialize(stream);
                    this.items = frameIndex.items;
                }

                this.firstIntraFrameTime = firstIntraFrameTime;
                this.CorrectionTime = TimeSpan.MinValue;

                // DateTime.MinValue turns the correction off. The shift is decided by the first
                // VideoI item in stored order, before sorting. For example, if that item is at T
                // and firstIntraFrameTime is T+3 s, CorrectionTime becomes +3 s and every item,
                // audio included, moves 3 s later.
                if (this.firstIntraFrameTime != DateTime.MinValue)
                {
                    foreach (var item in items)
                    {
                        if (item.FrameType == FrameType.VideoI)
                        {
                            if (this.firstIntraFrameTime != item.Time)
                            {
                                this.CorrectionTime = this.firstIntraFrameTime - item.Time;
                            }
                            break;
                        }
                    }

                    // If the times already match, or there is no VideoI item, CorrectionTime stays
                    // MinValue and nothing is shifted.
                    if (this.CorrectionTime != TimeSpan.MinValue)
                    {
                        foreach (var item in items)
                        {
                            item.Time = item.Time.Add(this.CorrectionTime);
                        }
                    }
                }

                if (items.Count > 1)
                {
                    // List.Sort is not stable, so items the comparer ranks equal (same time, and
                    // both audio or both not) may end up in any order.
                    items.Sort(new DraviniaFrameIndexItemComparer());
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new DraviniaFrameIndexParseException(ex);
            }
        }

        public DraviniaFrameIndexItem this[int num]
        {
            get
            {
                // An out-of-range position returns null instead of throwing.
                if (items == null || num <= -1 || num >= this.items.Count)
                {
                    return null;
                }

                return items[num];
            }
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Appends at the end with no sort and no time check. Frames must be added in time order
        /// for GetItemByTime to give correct results.
        /// </summary>
        public void AddFrameInfo(FrameType frameType, long position, DateTime frameTime, int frameLength, int streamNum)
        {
            DraviniaFrameIndexItem frameInfo = new DraviniaFrameIndexItem(frameType, position, frameTime, frameLength, streamNum);
            items.Add(frameInfo);
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Serializes the whole object, including CorrectionTime, firstIntraFrameTime and the
        /// enumerator position, not just the items. The loading constructor recomputes the first
        /// two.
        /// </summary>
        public byte[] ToByteArray()
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(stream, this);

                    return stream.ToArray();
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new DraviniaFrameIndexToByteArrayException(ex);
            }
        }

        /// <summary>
        /// Finds the item at wantedTime, or a neighbour chosen by seekType. If that item is not an
        /// intra frame, it then moves to a nearby VideoI item. Returns null for an empty index, and
        /// for any seek type but Previous when wantedTime is after the last item.
        /// </summary>
        public DraviniaFrameIndexItem GetItemByTime(DateTime wantedTime, VideoSource.PositionSeekType seekType)
        {
            // binary searching start
            int firstIndex = -1, lastIndex = items.Count, middleIndex = 0;
            DateTime middleItemTime = DateTime.MinValue;
            // firstIndex and lastIndex are exclusive bounds that start one place outside the list.
            // The loop keeps items[firstIndex].Time < wantedTime < items[lastIndex].Time and stops
            // when they are adjacent or on an exact hit.
            while ((lastIndex - firstIndex) > 1)
            {
                middleIndex = (firstIndex + lastIndex) >> 1;
                middleItemTime = items[middleIndex].Time;

                if (middleItemTime == wantedTime)
                {
                    break;
                }

                if (middleItemTime > wantedTime)
                {
                    lastIndex = middleIndex;
                }

                if (middleItemTime < wantedTime)
                {
                    firstIndex = middleIndex;
                }
            }

            if (middleItemTime != wantedTime)
            {
                // With no exact hit, Previous takes the last earlier item and any other type takes
                // the first later one. For example, with times 0, 1, 2 and 3 s and wantedTime 1.5
                // s, the loop ends with firstIndex 1 and lastIndex 2. Previous before the first
                // item falls back to index 0.
                middleIndex = (seekType == VideoSource.PositionSeekType.Previous && firstIndex != -1) ? firstIndex : lastIndex;
            }
            // binary searching end

            if (middleIndex > -1 && middleIndex < items.Count && items[middleIndex].FrameType != FrameType.VideoI)
            {
                int previousIntraFrameIndex = -1;
                int nextIntraFrameIndex = items.Count;

                if (middleIndex > 0)
                {
                    // Previous and KeyFrame look backwards. If no VideoI item comes earlier, the
                    // loop ends at -1, which counts as not found.
                    if (seekType == VideoSource.PositionSeekType.Previous || seekType == VideoSource.PositionSeekType.KeyFrame)
                    {
                        // search for previous FT_INTRA
                        previousIntraFrameIndex = middleIndex - 1;
                        for (; previousIntraFrameIndex > -1; --previousIntraFrameIndex)
                        {
                            if (items[previousIntraFrameIndex].FrameType == FrameType.VideoI)
                            {
                                break;
                            }
                        }
                    }
                }

                if (middleIndex < (items.Count - 1))
                {
                    // After and KeyFrame look forwards. Running off the end leaves items.Count,
                    // which counts as not found.
                    if (seekType == VideoSource.PositionSeekType.After || seekType == VideoSource.PositionSeekType.KeyFrame)
                    {
                        // search for next FT_INTRA
                        nextIntraFrameIndex = middleIndex + 1;
                        for (; nextIntraFrameIndex < items.Count; ++nextIntraFrameIndex)
                        {
                            if (items[nextIntraFrameIndex].FrameType == FrameType.VideoI)
                            {
                                break;
                            }
                        }
                    }
                }

                // Only KeyFrame can find both. The nearer one wins and a tie goes to the later
                // frame, so a frame 2 s after one intra frame and 2 s before the next resolves to
                // the next. If neither is found, the non-intra item is returned as it is.
                if (previousIntraFrameIndex > -1 && nextIntraFrameIndex < items.Count)
                {
                    if ((items[middleIndex].Time - items[previousIntraFrameIndex].Time).Ticks < (items[nextIntraFrameIndex].Time - items[middleIndex].Time).Ticks)
                    {
                        middleIndex = previousIntraFrameIndex;
                    }
                    else
                    {
                        middleIndex = nextIntraFrameIndex;
                    }
                }
                else if (previousIntraFrameIndex > -1)
                {
                    middleIndex = previousIntraFrameIndex;
                }
                else if (nextIntraFrameIndex < items.Count)
                {
                    middleIndex = nextIntraFrameIndex;
                }
            }

            if (middleIndex > -1 && middleIndex < items.Count)
            {
                return items[middleIndex];
            }

            return null;
        }

        /// <summary>
        /// The index is its own enumerator, so GetEnumerator resets and returns the shared cursor.
        /// Two enumerations of the same instance at once share one position.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            Reset();
            return this;
        }

        #region IEnumerator Members

        private int currentItemIndex = -1;

        public object Current
        {
            get
            {
                if (currentItemIndex <= -1 || currentItemIndex >= this.items.Count)
                {
                    return null;
                }

                return items[currentItemIndex];
            }
        }

        /// <summary>
        /// Stops at the last item and leaves the cursor there, so Current keeps returning that item
        /// after MoveNext returns false. On an empty index the cursor stays at -1 and Current is
        /// null.
        /// </summary>
        public bool MoveNext()
        {
            if (currentItemIndex < (items.Count - 1))
            {
                ++currentItemIndex;
                return true;
            }

            return false;
        }

        public void Reset()
        {
            currentItemIndex = -1;
        }

        #endregion
        #region ICloneable Members

        /// <summary>
        /// Copies the list but not the items, so setting Time on an item shows in both indexes.
        /// CorrectionTime and the enumerator position start fresh.
        /// </summary>
        public object Clone()
        {
            DraviniaFrameIndex clone = new DraviniaFrameIndex();

            if (items != null)
            {
                clone.items = new List<DraviniaFrameIndexItem>(items);
            }

            return clone;
        }

        #endregion
    }

    public class DraviniaFrameIndexItemComparer : IComparer<DraviniaFrameIndexItem>
    {
        #region IComparer<DraviniaFrameIndexItem> Members

        /// <summary>
        /// Orders by Time. At equal times non-audio frames come before audio ones, and null sorts
        /// before any item.
        /// </summary>
        public int Compare(DraviniaFrameIndexItem x, DraviniaFrameIndexItem y)
        {
            if (x == null)
            {
                return (y != null) ? -1 : 0;
            }

            if (y == null)
            {
                return 1;
            }

            if (x.Time == y.Time)
            {
                if (x.FrameType == FrameType.Audio && y.FrameType != FrameType.Audio)
                {
                    return 1;
                }

                if (x.FrameType != FrameType.Audio && y.FrameType == FrameType.Audio)
                {
                    return -1;
                }

                return 0;
            }

            return DateTime.Compare(x.Time, y.Time);
        }

        #endregion
    }

    internal class DraviniaFrameIndexDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// The types the binder accepts by name or by resolved type, besides primitives, DateTime,
        /// TimeSpan and string.
        /// </summary>
        private static readonly Type[] permittedTypes =
        {
            typeof(FrameType),
            typeof(DraviniaFrameIndex),
            typeof(DraviniaFrameIndexItem),
            typeof(List<DraviniaFrameIndexItem>),
            typeof(DraviniaFrameIndexItem[])
        };

        private static bool IsPermitted(Type type)
        {
            return type != null && (Array.IndexOf(permittedTypes, type) >= 0 || type.IsPrimitive || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(string));
        }

        /// <summary>
        /// Names under the Peldatro.CameraStream and Peldatro.RecordFileStream namespaces are
        /// mapped to the current types first, including any generic List name that mentions the
        /// item type. After that, the permitted types are matched by full name.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            switch (typeName)
            {
                case "Peldatro.CameraStream.FrameType":
                    return typeof(FrameType);

                case "Peldatro.RecordFileStream.DraviniaFrameIndex":
                    return typeof(DraviniaFrameIndex);

                case "Peldatro.RecordFileStream.DraviniaFrameIndexItem":
                    return typeof(DraviniaFrameIndexItem);

                default:
                    if (typeName.Contains("System.Collections.Generic.List") && typeName.Contains("Peldatro.RecordFileStream.DraviniaFrameIndexItem"))
                    {
                        return new List<DraviniaFrameIndexItem>().GetType();
                    }
                    break;
            }

            foreach (Type permittedType in permittedTypes)
            {
                if (permittedType.FullName == typeName)
                {
                    return permittedType;
                }
            }

            // Type.GetType with throwOnError false gives null for an unknown type, and IsPermitted
            // rejects null, so such a name reaches the SerializationException. The loading
            // constructor wraps that exception in DraviniaFrameIndexParseException.
            Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName), false);
            if (IsPermitted(type))
            {
                return type;
            }

            throw new SerializationException(String.Format("Unexpected type in frame index: {0}, {1}", typeName, assemblyName));
        }
    }
}
