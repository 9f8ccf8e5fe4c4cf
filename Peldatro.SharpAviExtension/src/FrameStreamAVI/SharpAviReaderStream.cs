/*
 * Tracks a read position inside one stream of an AVI file, using the reader's index entries whose
 * ids start with this stream's two-digit number. The position is kept in three linked forms: a
 * sample count, a time measured from StartTime, and the file offset of the current index entry.
 * Setting CurrentSamples, CurrentTime or CurrentFramePosition updates the other two. Samples and
 * time are converted with the stream header's Rate and Scale. The base class counts zero samples
 * per frame and gives no compensating frames, so derived streams supply those through the virtual
 * members. Setters check IsDisposed, lock InternalDisposeLockObject and check again, because
 * Dispose takes the same lock to drop the reader and header.
 */
namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    #region Using Directives

    using System;

    using Peldatro.AudioVideoFormats;
    using Peldatro.RecordFileStreamBase;

    using log4net;

    #endregion Using Directives

    public class SharpAviReaderStream : CheckDisposable
    {
        #region Static Fields

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Static Fields

        #region Fields

        /// <summary>
        /// Source of IndexEntries and DataChunkCorrectionOffset; set to null by Dispose.
        /// </summary>
        protected SharpAviReader aviReader;
        /// <summary>
        /// Set by the CurrentTime setter to how many frames the elapsed time exceeds the stream's
        /// own frame count; InitCurrentPosition resets it to 0.
        /// </summary>
        protected int nextCompensatingFrameCount;
        /// <summary>
        /// Base time that every sample-derived time is offset from.
        /// </summary>
        private DateTime startTime = DateTime.MinValue;

        #region IndexEntryPosition

        /// <summary>
        /// Cursor over the index: Entry is the current entry of this stream, and SamplesCount is
        /// the total samples of this stream's entries before it.
        /// </summary>
        protected class IndexEntryPosition
        {
            #region Properties

            public Int32 SamplesCount { get; set; }
            internal IndexEntry Entry { get; set; }

            #endregion Properties

            #region Public Methods

            /// <summary>
            /// Leaves the cursor with no entry and a zero count, so callers must then look up this
            /// stream's first entry again.
            /// </summary>
            public void Reset()
            {
                this.Entry = null;
                this.SamplesCount = 0;
            }

            #endregion Public Methods
        }

        protected IndexEntryPosition indexEntryPosition = new IndexEntryPosition();

        #endregion IndexEntryPosition

        /// <summary>
        /// Stays -1 until the constructor's InitCurrentPosition sets it to 0.
        /// </summary>
        protected Int32 currentSamples = -1;
        /// <summary>
        /// DateTime.MaxValue here marks a position outside the stream.
        /// </summary>
        protected DateTime currentTime = DateTime.MinValue;

        #endregion Fields

        #region Properties

        public Int32 StreamSequenceNumber { get; private set; }
        public StrlCHUNK AviChunk { get; private set; }

        /// <summary>
        /// Reports NONE once Dispose has cleared the header.
        /// </summary>
        public virtual StreamFormat Format { get { return (AviChunk != null) ? AviChunk.Format : StreamFormat.NONE; } }

        public Byte[] ExtraData { get { return (AviChunk != null) ? AviChunk.ExtraData : null; } }

        /// <summary>
        /// Length * Scale * 1000 / Rate in milliseconds; for example, Length 250, Scale 1 and Rate
        /// 25 give 10000.
        /// </summary>
        public virtual Int64 Duration { get { return (AviChunk.Rate <= 0) ? 0 : (Int64)(AviChunk.Length * 1000.0 * AviChunk.Scale / AviChunk.Rate); } }

        /// <summary>
        /// Uses integer division, so Rate 30000 and Scale 1001 give 29; a Scale of zero or less
        /// returns Rate unchanged.
        /// </summary>
        public virtual Int32 SamplesPerSecond { get { return (AviChunk != null) ? ((AviChunk.Scale <= 0) ? AviChunk.Rate : AviChunk.Rate / AviChunk.Scale) : 0; } }

        public virtual Int32 FrameDuration { get { return 0; } }

        /// <summary>
        /// When above zero, the CurrentTime setter also computes nextCompensatingFrameCount.
        /// </summary>
        public Int32 CompensatingFramesTotal { get; set; }

        public virtual Int32 CurrentSamples
        {
            get { return currentSamples; }

            set
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                    // An unchanged value leaves both the time and the cursor as they are.
                    if (currentSamples != value)
                    {
                        currentSamples = value;

                        if (AviChunk == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk"));
                        // A sample below 0 or at or past Length sets the time to
                        // DateTime.MaxValue.
                        currentTime = ((currentSamples > -1) && (currentSamples < AviChunk.Length)) ? SamplesToTime(currentSamples) : DateTime.MaxValue;

                        // The walk may move currentSamples to an entry boundary, so it can differ
                        // from the value that was assigned.
                        SetCurrentPositionBySample(currentSamples);
                    }
                }
            }
        }

        public virtual DateTime CurrentTime
        {
            get { return currentTime; }

            set
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                    if (currentTime != value)
                    {
                        currentTime = value;
                        // TimeToSamples truncates, so the cursor walk starts from a whole sample
                        // count at or below the exact time.
                        currentSamples = TimeToSamples(currentTime);

                        SetCurrentPositionBySample(currentSamples);
                    }

                    if (CompensatingFramesTotal > 0)
                    {
                        // Frames elapsed since StartTime against frames in Duration; for example,
                        // with FrameDuration 40, 2000 ms elapsed gives 50 and a Duration of 1600
                        // gives 40, so nextCompensatingFrameCount becomes 10.
                        Int32 calculatedCurrentFrameCount = (Int32)((value - this.StartTime).TotalMilliseconds / FrameDuration);
                        Int32 getCurrentFrameCount = (Int32)(Duration / FrameDuration);

                        if (getCurrentFrameCount < calculatedCurrentFrameCount)
                        {
                            nextCompensatingFrameCount = calculatedCurrentFrameCount - getCurrentFrameCount;
                        }
                        else
                        {
                            nextCompensatingFrameCount = 0;
                        }
                    }
                }
            }
        }

        public virtual Int64 CurrentFramePosition
        {
            get
            {
                // Index chunk offsets plus the reader's correction; -1 when there is no current
                // entry or the reader has been disposed.
                return ((indexEntryPosition.Entry != null) && (aviReader != null)) ? indexEntryPosition.Entry.ChunkOffset + aviReader.DataChunkCorrectionOffset : -1;
            }

            set
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                    // Converts the public position back into the offset form that the index
                    // entries hold.
                    Int64 fileOffset = value - aviReader.DataChunkCorrectionOffset;

                    if ((indexEntryPosition.Entry == null) || (indexEntryPosition.Entry.ChunkOffset != fileOffset))
                    {
                        String id = StreamIdToStrig();
                        indexEntryPosition.Reset();

                        // Scans forward from this stream's first entry and adds up the samples of
                        // every entry passed. It stops on the first entry at or beyond the offset.
                        // If no entry reaches the offset, Entry stays on the last entry visited
                        // and that entry's samples are included.
                        IndexEntry indexEntryIterator = aviReader?.IndexEntries?.FindEntry(e => e.Value.id.StartsWith(id));
                        for (; indexEntryIterator != null; indexEntryIterator = indexEntryIterator.Next)
                        {
                            indexEntryPosition.Entry = indexEntryIterator;

                            if (fileOffset <= indexEntryIterator.ChunkOffset) break;
                            else
                            {
                                indexEntryPosition.SamplesCount += GetSamplesPerFrame(null, indexEntryIterator.ChunkLength);
                            }
                        }

                        currentSamples = indexEntryPosition.SamplesCount;
                        // Unlike the other setters, this does not replace an out-of-range sample
                        // count with DateTime.MaxValue.
                        currentTime = SamplesToTime(currentSamples);
                    }
                }
            }
        }
        
        /// <summary>
        /// -1 when the cursor has no entry.
        /// </summary>
        public virtual Int32 CurrentFrameSize { get { return indexEntryPosition?.Entry?.ChunkLength ?? -1; } }

        /// <summary>
        /// PCM frames always count as key frames; other formats use the entry's iFrame flag.
        /// </summary>
        public virtual Boolean IsCurrentFrameKey { get { return (Format == StreamFormat.PCM) ? true : (indexEntryPosition?.Entry != null) && (((indexEntryPosition.Entry.Flags) & AVIINDEXENTRY.iFrame) == AVIINDEXENTRY.iFrame); } }

        public DateTime StartTime
        {
            get { return startTime; }

            set
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                    if (value != startTime)
                    {
                        startTime = value;
                        // Keeps the same sample count and shifts currentTime to the new base.
                        currentTime = SamplesToTime(currentSamples);
                    }
                }
            }
        }

        /// <summary>
        /// Time of the sample just past the end of the stream, at index Length.
        /// </summary>
        public DateTime LastFrameTime { get { return (AviChunk != null) ? SamplesToTime(AviChunk.Length) : DateTime.MinValue; } }

        #endregion Properties

        #region Construct & Destruct

        public SharpAviReaderStream(SharpAviReader aviReader, StrlCHUNK aviChunk) : this(aviReader, aviChunk, 0)
        {
        }

        /// <summary>
        /// The fields are assigned first because RepairHeaders and InitCurrentPosition read them.
        /// On any failure the object disposes itself, ignores errors from that disposal, and
        /// rethrows the original exception.
        /// </summary>
        public SharpAviReaderStream(SharpAviReader aviReader, StrlCHUNK aviChunk, Int32 streamSequenceNumber)
        {
            if (aviReader == null) throw new ArgumentNullException("aviReader");
            if (aviChunk == null) throw new ArgumentNullException("aviChunk");

            try
            {
                this.aviReader = aviReader;
                this.AviChunk = aviChunk;
                this.StreamSequenceNumber = streamSequenceNumber;

                this.RepairHeaders();
                this.InitCurrentPosition();
            }
            catch
            {
                try
                {
                    Dispose();
                }
                catch { }

                throw;
            }
        }

        #endregion Construct & Destruct

        #region Public Methods

        #region Position Methods

        #region Samples <-> Time

        /// <summary>
        /// Any failure, such as AddMilliseconds leaving the DateTime range, is wrapped with the
        /// computed milliseconds. That value is still 0 if the conversion itself threw.
        /// </summary>
        public virtual DateTime SamplesToTime(Int32 sample)
        {
            Int32 milliseconds = 0;
            try
            {
                milliseconds = SamplesToMilliseconds(sample);
                return StartTime.AddMilliseconds(milliseconds);
            }
            catch (Exception ex)
            {
                throw new DateTimeMillisecondsIsOutOfRange(milliseconds, ex);
            }
        }

        /// <summary>
        /// A sample below the header's Start is raised to Start. Invalid Rate or Scale falls back
        /// to SamplesPerSecond. Rates under 1000 per Scale unit are truncated: sample 7 at Rate 25,
        /// Scale 1 gives 280. Higher rates round up: sample 1 at Rate 44100 gives 1 rather than 0.
        /// The math uses single precision.
        /// </summary>
        protected virtual Int32 SamplesToMilliseconds(Int32 samples)
        {
            if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (AviChunk == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk"));
                Int32 milliseconds = 0;

                if (samples < AviChunk.Start)
                {
                    samples = AviChunk.Start;
                }

                if ((AviChunk.Rate <= 0) || (AviChunk.Scale <= 0))
                {
                    milliseconds = (SamplesPerSecond != 0) ? (Int32)((samples * 1000.0f) / SamplesPerSecond) : 0;
                }
                else if ((AviChunk.Rate / AviChunk.Scale) < 1000)
                {
                    milliseconds = (Int32)((((Single)samples) * ((Single)AviChunk.Scale) * 1000.0f) / AviChunk.Rate);
                }
                else
                {
                    milliseconds = (Int32)(((((Single)samples) * ((Single)AviChunk.Scale) * 1000.0f) + (AviChunk.Rate - 1)) / AviChunk.Rate);
                }

                return milliseconds;
            }
        }

        /// <summary>
        /// Elapsed time is truncated to whole milliseconds before conversion.
        /// </summary>
        protected virtual Int32 TimeToSamples(DateTime time)
        {
            Int32 milliseconds = (Int32)(time - StartTime).TotalMilliseconds;
            return MillisecondsToSamples(milliseconds);
        }

        protected virtual Int32 MillisecondsToSamples(Double milliseconds)
        {
            if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (AviChunk == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk"));
                // Inverse of SamplesToMilliseconds without the Start clamp or rounding; for
                // example 280 ms at Rate 25, Scale 1 gives 7. A Scale of zero or less is taken
                // as 1, as in SamplesPerSecond.
                return (Int32)(milliseconds * AviChunk.Rate / 1000.0 / ((AviChunk.Scale <= 0) ? 1 : AviChunk.Scale));
            }
        }

        #endregion Samples <-> Time

        #region Extra Position Methods

        /// <summary>
        /// Puts the cursor on this stream's first index entry at sample 0. Because of the Start
        /// clamp, the time is StartTime plus the offset of the header's Start.
        /// </summary>
        public virtual void InitCurrentPosition()
        {
            String streamSequence = StreamIdToStrig();
            indexEntryPosition.Reset();
            indexEntryPosition.Entry = aviReader?.IndexEntries?.FindEntry(e => e.Value.id.StartsWith(streamSequence));

            this.currentSamples = 0;
            this.currentTime = SamplesToTime(this.currentSamples);
            this.nextCompensatingFrameCount = 0;
        }

        /// <summary>
        /// The base returns 0. Every cursor walk adds up this value per entry, so derived streams
        /// return the real per-frame sample count.
        /// </summary>
        public virtual Int32 GetSamplesPerFrame(Byte[] frameBuffer, Int32 frameLength)
        {
            return 0;
        }

        /// <summary>
        /// Returns true only when one of this stream's entries has exactly this offset. It takes
        /// the first entry at or beyond the offset and compares for equality.
        /// </summary>
        public Boolean ContainsPosition(Int64 position)
        {
            if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                String streamSequenceNumber = StreamIdToStrig();
                Int64 chunkOffset = position - aviReader.DataChunkCorrectionOffset;

                if (aviReader == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader"));
                if (aviReader.IndexEntries == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader.IndexEntries"));
                IndexEntry indentEntryIterator = aviReader.IndexEntries.FindEntry(e => (e.Value.id.StartsWith(streamSequenceNumber)) && (e.Value.chunkOffset >= chunkOffset));
                if (indentEntryIterator != null)
                {
                    if (indentEntryIterator.ChunkOffset == chunkOffset)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Going forward, adds each passed entry's samples until the count reaches the target.
        /// Going back, steps to the previous entry and subtracts its samples until the count is at
        /// or below the target. For example, with 1024 samples per frame, starting at 0 with a
        /// target of 2500, three entries are passed and the cursor lands on the fourth at 3072.
        /// </summary>
        protected void SetCurrentPositionBySample(Int32 settableSample)
        {
            if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (aviReader == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader"));
                // A cursor that ran off the end restarts from this stream's first entry.
                if (indexEntryPosition.Entry == null)
                {
                    String streamSequence = StreamIdToStrig();
                    indexEntryPosition.Reset();
                    indexEntryPosition.Entry = aviReader.IndexEntries?.FindEntry(e => e.Value.id.StartsWith(streamSequence));
                }
                IndexEntry indexEntry = indexEntryPosition.Entry;

                // Nothing to do when the cursor is already at the target or the stream has no
                // index entries.
                if ((indexEntryPosition.SamplesCount == settableSample) || (indexEntryPosition.Entry == null))
                    return;

                if (indexEntryPosition.SamplesCount < settableSample)
                {
                    while (indexEntry != null)
                    {
                        if (settableSample <= indexEntryPosition.SamplesCount)
                        {
                            break;
                        }
                        else
                        {
                            indexEntryPosition.SamplesCount += GetSamplesPerFrame(null, indexEntry.ChunkLength);
                            indexEntry = indexEntry.Next;
                        }
                    }
                }
                else
                {
                    while (indexEntry != null)
                    {
                        if (indexEntryPosition.SamplesCount <= settableSample)
                        {
                            break;
                        }
                        else
                        {
                            indexEntry = indexEntry.Previous;
                            // Stepping before the first entry subtracts 0.
                            indexEntryPosition.SamplesCount -= GetSamplesPerFrame(null, (indexEntry?.ChunkLength ?? 0));
                        }
                    }
                }

                if (currentSamples != indexEntryPosition.SamplesCount)
                {
                    currentSamples = indexEntryPosition.SamplesCount;

                    if (AviChunk == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk"));
                    // Text streams keep a real time even at or past Length.
                    currentTime = ((currentSamples > -1) && ((currentSamples < AviChunk.Length) || (Format == StreamFormat.Text))) ? SamplesToTime(currentSamples) : DateTime.MaxValue;
                }

                // This may be null after a forward walk past the last entry. The next call then
                // starts again from the first entry.
                indexEntryPosition.Entry = indexEntry;
            }
        }

        /// <summary>
        /// The base supplies no compensating frames.
        /// </summary>
        public virtual Byte[] GetNextCompensatingFrame()
        {
            return null;
        }

        #endregion Extra Position Methods

        #endregion Position Methods

        #region Miscellaneous Methods

        /// <summary>
        /// Hook that the constructor calls after the fields are set and before the position is
        /// initialised; the base does nothing.
        /// </summary>
        protected virtual void RepairHeaders()
        {
        }

        /// <summary>
        /// Clears the reader and header under the dispose lock after the base disposal. Members
        /// that read them afterwards throw or return their defaults.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
            lock (InternalDisposeLockObject)
            {
                aviReader = null;
                AviChunk = null;
            }
        }

        #endregion Miscellaneous Methods

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Stream 3 gives "03" and stream 12 gives "12"; this is used as a prefix match against
        /// index entry ids.
        /// </summary>
        protected String StreamIdToStrig()
        {
            return Convert.ToString(StreamSequenceNumber).PadLeft(2, '0');
        }

        #endregion Protected Methods
    }
}
