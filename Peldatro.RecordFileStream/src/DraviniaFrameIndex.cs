/*
 * Keeps an in-memory index of recorded frames, each item holding frame type, byte position,
 * timestamp, length and stream number, and turns it to and from a byte array with BinaryFormatter.
 * On loading, a binder limits which types may be read, item times are shifted so the first I-frame
 * matches a given time, and items are sorted by time with a comparer. GetItemByTime then
 * binary-searches that sorted list and moves to a nearby I-frame according to the seek type. The
 * index also enumerates itself and clones its item list, and the file declares the exceptions used
 * for parse, serialization, millisecond and open-timeout errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Peldatro.CameraStream;
using VideoSource;
using Peldatro.RecordStorage;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.Video.H264;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Written inside the index by ToByteArray and accepted by the binder by its full name, so
    /// renaming or moving this type makes stored indexes fail to load.
    /// </summary>
    [Serializable]
    public class DraviniaFrameIndexItem
    {
        // loadable statefields
        public FrameType FrameType { get; private set; }
        public long Position { get; private set; }
        /// <summary>
        /// Time alone has a public setter, since the loading constructor adds CorrectionTime to
        /// each item in place.
        /// </summary>
        public DateTime Time { set; get; }
        public int FrameLength { get; private set; }
        public int StreamNum { get; private set; }
        public DraviniaFrameIndexItem(FrameType frameType, long position, DateTime frameTime, int frameLength, int streamNum)
        {
            this.FrameType = frameType;
            this.Position = position;
            this.Time = frameTime;
            this.FrameLength = frameLength;
            this.StreamNum = streamNum;
        }
    }

    /// <summary>
    /// The binder also accepts this type only by its full name, so its name and namespace must stay
    /// in step with stored data.
    /// </summary>
    [Serializable]
    public class DraviniaFrameIndex : ICloneable, System.Collections.IEnumerable, System.Collections.IEnumerator
    {
        // loadable statefields
        public TimeSpan CorrectionTime { get; private set; }
        /// <summary>
        /// Kept in ascending time order after loading; GetItemByTime depends on that order, while
        /// AddFrameInfo appends without re-sorting.
        /// </summary>
        List<DraviniaFrameIndexItem> items = new List<DraviniaFrameIndexItem>();

        // runtime statefields
        DateTime firstIntraFrameTime = DateTime.MinValue;
        /// <summary>
        /// Shared position of the built-in enumerator; -1 means before the first item.
        /// </summary>
        int currentItemIndex = -1;

        public DraviniaFrameIndex()
        {

        }

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="firstIntraFrameTime">дата и время первого I-frame в потоке данных (по этому времени будет определяться корректирующая величина)</param>
        /// <param name="buffer">внутренний буфер, содержащий сериализованный индекс</param>
        /// <param name="offset">смещение от начала буфера до сериализованного индекса</param>
        /// <param name="length">длина сериализованного индекса в буфере</param>
        public DraviniaFrameIndex(byte[] buffer, int offset, int length, DateTime firstIntraFrameTime)
        {

            try
            {
                // Reads only the given slice of the buffer, so offset and length must mark exactly
                // the serialized index.
                using (MemoryStream ms = new MemoryStream(buffer, offset, length))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder throws SerializationException for any type outside its list, and
                    // the catch below wraps that in DraviniaFrameIndexParseException.
                    bf.Binder = new DraviniaFrameIndexSerializationBinder();
                    // Only the items list is taken from the deserialized object; its
                    // CorrectionTime and other fields are dropped and computed again here.
                    this.items = ((DraviniaFrameIndex)bf.Deserialize(ms)).items;
                }

                this.firstIntraFrameTime = firstIntraFrameTime;

                // MinValue marks no correction; it stays so when no time is given, no I-frame
                // exists, or the first I-frame already has the given time.
                this.CorrectionTime = TimeSpan.MinValue;
                if (this.firstIntraFrameTime != DateTime.MinValue)
                {
                    foreach (DraviniaFrameIndexItem item in this.items)
                    {
                        // Only the first VideoI item in stored order, before sorting, decides the
                        // offset. Example: given 10:00:05 and a stored 10:00:02, CorrectionTime is
                        // 3 s and every item moves 3 s later.
                        if (item.FrameType == FrameType.VideoI)
                        {
                            if (firstIntraFrameTime != item.Time)
                            {
                                this.CorrectionTime = firstIntraFrameTime - item.Time;
                            }
                            break;
                        }
                    }
                    if (this.CorrectionTime != TimeSpan.MinValue)
                    {
                        foreach (DraviniaFrameIndexItem item in this.items)
                        {
                            item.Time = item.Time.Add(this.CorrectionTime);
                        }
                    }
                }

                // Sorting comes after the shift, which moves all items by the same amount; the
                // comparer places plain Video frames after other frames with the same time.
                if (items.Count > 1)
                {
                    items.Sort(new DraviniaFrameIndexItemComparer());
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception x)
            {
                // важно
                throw new DraviniaFrameIndexParseException(x);
            }
        }

        public DraviniaFrameIndexItem this[int num]
        {
            get
            {
                // Out-of-range numbers give null instead of an exception, so callers must check
                // the result.
                if ((items == null) || ((num <= -1) || (num >= items.Count)))
                {
                    return null;
                }
                return items[num];
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void AddFrameInfo(FrameType frameType, long position, DateTime frameTime, int frameLength, int streamNum)
        {
            // Appends at the end without sorting; items must be added in time order for
            // GetItemByTime to work on an index built this way.
            items.Add(new DraviniaFrameIndexItem(frameType, position, frameTime, frameLength, streamNum));
        }

        public void Clear()
        {
            items.Clear();
        }

        public byte[] ToByteArray()
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // Serializes this whole object, not only the list, so the stored bytes carry
                    // its other fields too; the loading constructor keeps only the items.
                    bf.Serialize(ms, this);
                    return ms.ToArray();
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception x)
            {
                // важно
                throw new DraviniaFrameIndexToByteArrayException(x);
            }
        }

        /// <summary>
        /// поиск FrameIndexItem по времени
        /// </summary>
        /// <param name="wantedTime"></param>
        /// <param name="seekType"></param>
        /// <returns></returns>
        public DraviniaFrameIndexItem GetItemByTime(DateTime wantedTime, PositionSeekType seekType)
        {
            // Binary search with i and j as exclusive bounds: while the loop runs, the item at i
            // is earlier and the item at j later than wantedTime; an exact match breaks with k on
            // it.
            int i = -1, j = items.Count, k = 0;

            DateTime itemTime = DateTime.MinValue;
            while (j - i > 1)
            {
                k = (i + j) >> 1;
                itemTime = items[k].Time;
                if (itemTime == wantedTime)
                {
                    break;
                }
                if (itemTime > wantedTime)
                {
                    j = k;
                }
                if (itemTime < wantedTime)
                {
                    i = k;
                }
            }

            if (itemTime != wantedTime)
            {
                // With no exact match, Previous takes the earlier neighbour i unless the time lies
                // before all items, and every other seek type takes the later neighbour j.
                // Example: times 1, 3 and 5 s with 4 s wanted end with i=1, j=2.
                k = ((seekType == PositionSeekType.Previous) && (i != -1)) ? i : j;
            }
            // A non-I frame is moved to an I-frame: Previous searches backward, After forward,
            // KeyFrame both ways; a loop that finds none leaves n at -1 or m at Count.
            if ((k > -1) && (k < items.Count) && (items[k].FrameType != FrameType.VideoI))
            {
                int n = -1, m = items.Count;
                if (k > 0)
                {
                    if ((seekType == PositionSeekType.Previous) || (seekType == PositionSeekType.KeyFrame))
                    {
                        n = k - 1;
                        for (; n > -1; n--)
                        {
                            if (items[n].FrameType == FrameType.VideoI)
                            {
                                break;
                            }
                        }
                    }
                }
                if (k < items.Count - 1)
                {
                    if ((seekType == PositionSeekType.After) || (seekType == PositionSeekType.KeyFrame))
                    {
                        m = k + 1;
                        for (; m < items.Count; m++)
                        {
                            if (items[m].FrameType == FrameType.VideoI)
                            {
                                break;
                            }
                        }
                    }
                }

                // KeyFrame with both found picks the nearer one, ties going forward. Example: k at
                // 4 s, n at 1 s, m at 6 s gives 3 s against 2 s, so m wins. If no I-frame is
                // found, k stays on the non-I frame.
                if ((n > -1) && (m < items.Count))
                {
                    TimeSpan ts = items[k].Time - items[n].Time;
                    k = (ts.Ticks < (items[m].Time - items[k].Time).Ticks) ? n : m;
                }
                else if (n > -1)
                {
                    k = n;
                }
                else if (m < items.Count)
                {
                    k = m;
                }
            }

            // Reached for an empty index, or for After or KeyFrame past the last item, where k
            // equals Count.
            if ((k <= -1) || (k >= items.Count))
            {
                return null;
            }

            return items[k];
        }

        #region IEnumerable, IEnumerator
        /// <summary>
        /// Resets and returns the index itself, so every enumeration shares one position; starting
        /// a new one restarts any enumeration in progress.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            Reset();
            return this;
        }
        public object Current
        {
            get
            {
                if ((currentItemIndex <= -1) || (currentItemIndex >= items.Count))
                {
                    return null;
                }

                return items[currentItemIndex];
            }
        }
        public bool MoveNext()
        {
            // Stops at the last item and leaves currentItemIndex there, so Current still returns
            // that item after MoveNext gives false.
            if (currentItemIndex < (items.Count - 1))
            {
                currentItemIndex++;
                return true;
            }
            return false;
        }
        public void Reset()
        {
            currentItemIndex = -1;
        }
        #endregion IEnumerable, IEnumerator

        #region ICloneable
        public object Clone()
        {
            // The clone gets a new list holding the same item objects, so changing an item's Time
            // shows in both; CorrectionTime and enumeration position start at their defaults.
            DraviniaFrameIndex clone = new DraviniaFrameIndex();

            if (items != null)
            {
                clone.items = new List<DraviniaFrameIndexItem>(items);
            }

            return clone;
        }
        #endregion ICloneable
    }

    /// <summary>
    /// ограничивает типы, допустимые при разборе сериализованного индекса
    /// </summary>
    sealed class DraviniaFrameIndexSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            string itemTypeName = typeof(DraviniaFrameIndexItem).FullName;
            if (typeName != null &&
                (typeName == typeof(DraviniaFrameIndex).FullName
                || typeName == itemTypeName
                || typeName == itemTypeName + "[]"
                || typeName == typeof(FrameType).FullName
                || typeName == typeof(DateTime).FullName
                || typeName == typeof(TimeSpan).FullName
                || typeName.StartsWith("System.Collections.Generic.List`1[[" + itemTypeName + ",", StringComparison.Ordinal)))
            {
                // Returning null lets the formatter resolve the accepted type itself; the List`1
                // check matches by prefix because the generic name also carries the item's
                // assembly details.
                return null;
            }
            // Any other type name, including a null one, stops deserialization.
            throw new SerializationException(typeName);
        }
    }

    public class DraviniaFrameIndexItemComparer : IComparer<DraviniaFrameIndexItem>
    {
        #region IComparer<DraviniaFrameIndexItem> Members

        public int Compare(DraviniaFrameIndexItem x, DraviniaFrameIndexItem y)
        {
            // Nulls sort before any item, and two nulls compare equal.
            if (x == null)
            {
                return (y == null) ? 0 : -1;
            }
            else if (y == null)
            {
                return 1;
            }

            if (x.Time == y.Time)
            {
                // With equal times a plain Video frame sorts after any other frame type, so an
                // I-frame or audio frame at the same instant comes first; other pairs compare
                // equal.
                if ((x.FrameType == FrameType.Video) && (y.FrameType != FrameType.Video))
                {
                    return 1;
                }
                else if ((x.FrameType != FrameType.Video) && (y.FrameType == FrameType.Video))
                {
                    return -1;
                }
                return 0;
            }
            return DateTime.Compare(x.Time, y.Time);
        }

        #endregion
    }


    /// <summary>
    /// ошибка во время разбора сериализованного индекса
    /// </summary>
    [Serializable()]
    public class DraviniaFrameIndexParseException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// Wraps any loading failure with the message from ErrorMessages; the protected constructor
        /// serves deserialization of the exception itself.
        /// </summary>
        public DraviniaFrameIndexParseException(Exception inner) : base(ErrorMessages.DraviniaFrameIndexParseException, inner) { }
        protected DraviniaFrameIndexParseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// ошибка во время сериализации
    /// </summary>
    [Serializable()]
    public class DraviniaFrameIndexToByteArrayException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public DraviniaFrameIndexToByteArrayException(Exception inner) : base(ErrorMessages.DraviniaFrameIndexToByteArrayException, inner) { }
        protected DraviniaFrameIndexToByteArrayException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// миллисекунды DateTime выходят за рамки
    /// </summary>
    [Serializable()]
    public class DateTimeMillisecondsIsOutOfRange : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// The milliseconds value is formatted into the ErrorMessages text.
        /// </summary>
        public DateTimeMillisecondsIsOutOfRange(int milliseconds) : base(string.Format(ErrorMessages.DateTimeMillisecondsIsOutOfRange, milliseconds)) { }
        public DateTimeMillisecondsIsOutOfRange(int milliseconds, System.Exception inner) : base(string.Format(ErrorMessages.DateTimeMillisecondsIsOutOfRange, milliseconds), inner) { }
        protected DateTimeMillisecondsIsOutOfRange(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// таймаут открытия файла
    /// </summary>
    [Serializable()]
    public class OpenFileTimeoutException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// The file name is formatted into the ErrorMessages text.
        /// </summary>
        public OpenFileTimeoutException(string fileName) : base(string.Format(ErrorMessages.OpenFileTimeoutException, fileName)) { }
        public OpenFileTimeoutException(string fileName, System.Exception inner) : base(string.Format(ErrorMessages.OpenFileTimeoutException, fileName), inner) { }
        protected OpenFileTimeoutException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

}
