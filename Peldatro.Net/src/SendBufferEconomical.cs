/*
 * Hands out regions of one logical buffer of MaxBufferLength bytes, backed by chunk arrays that
 * are allocated as needed, and copies caller data into those regions. Fill adds up the sources'
 * lengths, and GetUnusedFragment finds the first gap large enough among the used fragments, which
 * are sorted by offset. GetBufferSegments then maps that logical range onto one or more chunk
 * slices, and BufferFragment.Fill copies the sources across them. A region stays reserved until
 * Free is called with its offset, and each of Fill and Free can raise OnFillFreeSendBuffer. The
 * isDisposed object is both the disposal flag and the lock taken before usedFragments, and after
 * Dispose both Fill and Free return without effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;

namespace Peldatro.Net
{
    /// <summary>
    /// Short buffer
    /// </summary>
    public class SendBufferEconomical : IDisposable
    {
        /// <summary>
        /// Shared by all instances and locked in the constructor because Random is not thread-safe;
        /// it only supplies bufferId, which appears in BufferId and in log messages.
        /// </summary>
        private static Random random = new Random();
        private int bufferId;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );
        /// <summary>
        /// Kept when the constructor gets a chunkSize of zero or less; a logical offset o lives in
        /// chunks[o / chunkSize] at position o % chunkSize.
        /// </summary>
        private int chunkSize = 0x0c000; // 49 152
        /// <summary>
        /// Grows on demand in GetBufferSegments and does not shrink before Dispose; fragments'
        /// segments point straight into these arrays.
        /// </summary>
        private List<byte[]> chunks = new List<byte[]>();
        /// <summary>
        /// Keyed by each reserved region's logical offset; the sorted order lets GetUnusedFragment
        /// scan gaps from offset 0 upward. The list is also the lock for its own access.
        /// </summary>
        private SortedList<int, BufferFragment> usedFragments = new SortedList<int, BufferFragment>();

        /// <summary>
        /// Milliseconds GetUnusedFragment keeps retrying when no gap fits; 0 means fail on the
        /// first miss.
        /// </summary>
        private uint getUnusedFragmentTimeout;

        /// <summary>
        /// Buffer id
        /// </summary>
        public int BufferId => bufferId;

        /// <summary>
        /// Maximum size
        /// </summary>
        public int MaxBufferLength { get; private set; }

        /// <summary>
        /// Used size
        /// </summary>
        public int UsedSize
        {
            get
            {
                // Read into a local because Dispose sets the field to null; a null list reports 0
                // used bytes.
                SortedList<int, BufferFragment> fragments = this.usedFragments;
                if ( fragments == null )
                {
                    return 0;
                }
                lock ( fragments )
                {
                    // Sum of reserved lengths, not the highest end offset, so the gaps between
                    // fragments are not counted.
                    return fragments.Values.Sum( f => f.Length );
                }
            }
        }

        /// <summary>
        /// Patience factor when waiting for the finished buffer (to avoid infinite waits)
        /// </summary>
        public uint GetUnusedFragmentTimeout { get => getUnusedFragmentTimeout; set => getUnusedFragmentTimeout = value; }

        /// <summary>
        /// Marks a fill with no operation; Fill raises OnFillFreeSendBuffer only for other ids,
        /// while Free raises it for any id.
        /// </summary>
        public const int defaultOperationId = -1;

        /// <summary>
        /// Event filling in the buffer
        /// </summary>
        public event FillFreeSendBufferDelegate OnFillFreeSendBuffer;
        /// <summary>
        /// Filling event delegate in the buffer
        /// </summary>
        public delegate void FillFreeSendBufferDelegate( FillFreeSendBufferEventArgs eventArgs );


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxBufferLength">Maximum buffer size</param>
        /// <param name="chunkSize">Segment size</param>
        /// <param name="getUnusedFragmentTimeout">Maximum waiting time for a buffer segment (0 - no Timeout)</param>
        public SendBufferEconomical( Int32 maxBufferLength, Int32 chunkSize = 0, UInt32 getUnusedFragmentTimeout = 0 )
        {
            lock ( random )
                this.bufferId =  random.Next();
            this.MaxBufferLength = maxBufferLength;
            // A positive chunkSize is capped at maxBufferLength, e.g. chunkSize 100000 with
            // maxBufferLength 65536 gives chunks of 65536 bytes; zero or negative keeps the
            // default.
            if ( chunkSize > 0 )
            {
                this.chunkSize = Math.Min( chunkSize, maxBufferLength );
            }
            this.getUnusedFragmentTimeout = getUnusedFragmentTimeout;
        }

        /// <summary>
        /// Fill the buffer data from pointer
        /// </summary>
        /// <param name="contentPtr">Source address</param>
        /// <param name="contentLength">Data size</param>
        /// <param name="operationId">Operation Id</param>
        /// <returns>Buffer segment containing the data</returns>
        public BufferFragment Fill( IntPtr contentPtr, Int32 contentLength, Int32 operationId = defaultOperationId)
        {
            // Wraps the pointer as a single source; contentLength bytes are read from contentPtr
            // onward during the copy, after the region is reserved.
            return Fill( new List<ContentSource>() { new ContentPtrSource( contentPtr, contentLength ) }, operationId );
        }

        /// <summary>
        /// Fill the buffer data from the array
        /// </summary>
        /// <param name="content">The array</param>
        /// <param name="contentOffset">Offset in the array where to get the data</param>
        /// <param name="contentLength">Data size</param>
        /// <param name="operationId">Operation Id</param>
        /// <returns>Buffer segment containing the data</returns>
        public BufferFragment Fill( Byte[] content, Int32 contentOffset, Int32 contentLength, Int32 operationId = defaultOperationId )
        {
            return Fill( new List<ContentSource>() { new ContentByteSource( content, contentLength, contentOffset ) }, operationId );
        }

        
        /// <summary>
        /// Fill the buffer fragment
        /// </summary>
        /// <param name="contentFragments">Data sources</param>
        /// <param name="operationId">Operation Id</param>
        /// <returns>Buffer segment containing the data</returns>
        public BufferFragment Fill( List<ContentSource> contentFragments, Int32 operationId = defaultOperationId )
        {
            // Dynamically changing the Dispose of the object                    
            if( (bool)isDisposed )
            {
                // Early exit without the lock; the check is repeated under the lock once the
                // region is reserved.
                return null;
            }
            BufferFragment segment = null;
            // The region size is the total of all sources, so several sources land back to back in
            // one fragment, in list order.
            int contentLength = contentFragments.Sum( f => f.Length );
            // withException is true, so a buffer that stays full past the timeout throws
            // SendBufferOverflow from here rather than returning null.
            segment = GetUnusedFragment( contentLength, true, operationId);
            lock ( isDisposed )
            {
                if ( (bool)isDisposed )
                {
                    // If disposal happened while waiting, null is returned and nothing is copied
                    // into the reserved region.
                    return null;
                }
                if ( segment != null )
                {
                    // filling buffer
                    segment.Fill( contentFragments );
                    if(operationId!= defaultOperationId)
                    {
                        FillFreeSendBufferDelegate eventHandler = OnFillFreeSendBuffer;
                        if ( eventHandler != null )
                        {
                            // The copy finishes before handlers run, so a subscriber sees the
                            // final contents of segment.Length bytes at segment.Offset.
                            eventHandler( new FillFreeSendBufferEventArgs( SendBufferOperation.Fill, segment.Offset, segment.Length, operationId) );
                        }
                    }
                }
            }
            if ( segment != null && log.IsDebugEnabled )
            {
                log.Debug( String.Format( LogMessages.Log_FillBuffer, bufferId, operationId, contentLength, segment.Offset ) );
            }
            return segment;
        }

        /// <summary>
        /// Returns the buffer fragment specified by length
        /// </summary>
        /// <param name="fragmentLength">Fragment size</param>
        /// <param name="withException">Produce an exception on buffer overflow</param>
        /// <param name="operationId">Operation Id</param>
        /// <returns>Buffer fragment</returns>
        private BufferFragment GetUnusedFragment( Int32 fragmentLength, Boolean withException = true, Int32 operationId = defaultOperationId )
        {
            // Dynamically changing the Dispose of the object                    
            if ( (bool)isDisposed )
            {
                return null;
            }
            Int32 lastPosition = 0;
            DateTime getTimer = DateTime.Now;
            while ( true )
            {
                lock ( isDisposed )
                {
                    if ( (bool)isDisposed )
                    {
                        return null;
                    }
                    lock ( this.usedFragments )
                    {
                        // First-fit scan: lastPosition moves to the end of each fragment that
                        // leaves too small a gap before it. Example: fragments at 0 (length 100)
                        // and 150 (length 50); a request of 40 stops at key 150 with lastPosition
                        // 100, while a request of 60 passes it, ends at 200 and then needs 260 <=
                        // MaxBufferLength.
                        foreach ( Int32 position in this.usedFragments.Keys )
                        {
                            if ( lastPosition + fragmentLength <= position )
                            {
                                break;
                            }
                            else
                            {
                                lastPosition = position + this.usedFragments[position].Length;
                            }
                        }
                        if ( lastPosition + fragmentLength <= MaxBufferLength )
                        {
                            BufferFragment segment = new BufferFragment( lastPosition
                                                                           , fragmentLength
                                                                           , GetBufferSegments( lastPosition, fragmentLength )
                                                                           , operationId
                                                                           );
                            // The add happens under the same lock as the scan, so the gap found is
                            // still free when it is recorded.
                            this.usedFragments.Add( lastPosition, segment );

                            return segment;
                        }
                    }

                    // With a timeout of 0 a miss fails at once; otherwise the loop sleeps 1 ms
                    // outside the locks, so Free can release space, and retries until more than
                    // getUnusedFragmentTimeout ms have passed.
                    if ( getUnusedFragmentTimeout == 0 || ( DateTime.Now - getTimer ).TotalMilliseconds > getUnusedFragmentTimeout )
                    {
                        if ( !withException )
                        {
                            return null;
                        }
                        else
                        {
                            throw new SendBufferOverflow( fragmentLength );
                        }
                    }
                }
                Thread.Sleep( 1 );
            }
        }

        /// <summary>
        /// Splits a segment section in a buffer into chunks of a specified string
        /// Produces a list of pointers to the received buffer segments
        /// </summary>
        /// <param name="contentOffset">Offset stripes</param>
        /// <param name="contentLength">Length stripes</param>
        /// <returns>A list of pointers to the buffer segments</returns>
        private List<ArraySegment<Byte>> GetBufferSegments( Int32 contentOffset, Int32 contentLength )
        {
            // Maps the logical range to chunk slices. Example with chunkSize 100, offset 150 and
            // length 120: begin_chunk 1, end_chunk 2, chunks grown to three, and the slices are
            // chunk 1 from 50 for 50 bytes and chunk 2 from 0 for 70 bytes.
            Int32 begin_chunk = contentOffset / chunkSize;
            Int32 end_chunk = ( contentOffset + contentLength ) / chunkSize;
            lock ( this.chunks )
            {
                while ( this.chunks.Count <= end_chunk )
                {
                    this.chunks.Add( new Byte[this.chunkSize] );
                }
            }

            List<ArraySegment<Byte>> segments = new List<ArraySegment<Byte>>();
            Int32 remainderCopy = contentLength;
            Int32 current_chunk = begin_chunk;
            Int32 chunkOffset = contentOffset - begin_chunk * chunkSize;
            while ( remainderCopy > 0 )
            {
                // Each slice runs to the chunk end or to the remaining length, whichever is
                // smaller; only the first slice can start inside a chunk.
                Int32 chunkSpace = Math.Min( chunks[current_chunk].Length - chunkOffset, remainderCopy );
                segments.Add( new ArraySegment<Byte>( this.chunks[current_chunk], chunkOffset, chunkSpace ) );
                remainderCopy -= chunkSpace;
                current_chunk++;
                chunkOffset = 0;
            }
            return segments;
        }

        /// <summary>
        /// Frees the buffer fragment specified by offset
        /// </summary>
        /// <param name="offset">Offset</param>
        public void Free( Int32 offset )
        {
            // A value of -1 means no fragment was found at offset; in that case neither the event
            // nor the log line is produced.
            Int32 fragmentLength = -1;
            Int32 operationId = -1;
            if ( (bool)this.isDisposed )
            {
                return;
            }

            BufferFragment fragment = null;
            lock ( isDisposed )
            {
                if ( (bool)isDisposed )
                {
                    return;
                }

                lock ( this.usedFragments )
                {
                    if ( usedFragments.ContainsKey( offset ) )
                    {
                        fragment = usedFragments[offset];
                        fragmentLength = usedFragments[offset].Length;
                        operationId = usedFragments[offset].OperationId;
                        // Only the exact starting offset given in BufferFragment.Offset frees a
                        // region; any other value is ignored.
                        usedFragments.Remove( offset );
                    }
                }
                if ( fragmentLength != -1 && OnFillFreeSendBuffer != null )
                {
                    OnFillFreeSendBuffer( new FillFreeSendBufferEventArgs( SendBufferOperation.Free, offset, fragmentLength, operationId ) );
                }
            }

            if ( fragment != null )
            {
                // Empties the fragment's segment list, so a BufferFragment still held by a caller
                // no longer refers to the chunks; the chunk bytes themselves are left as they are.
                fragment.Segments.Clear();

                if ( log.IsDebugEnabled )
                {
                    log.Debug( String.Format( LogMessages.Log_FreeBuffer, operationId, fragment.Length, fragment.Offset, this.bufferId ) );
                }
            }
        }

        public bool IsDisposed { get => (bool)isDisposed; }
        /// <summary>
        /// A boxed bool used both as the disposal flag and as the lock object; readers cast it to
        /// bool.
        /// </summary>
        private volatile Object isDisposed = false;
        


        public void Dispose()
        {
            if( (bool)isDisposed )
            {
                return;
            }
            lock ( isDisposed )
            {
                if ( (bool)isDisposed )
                {
                    return;
                }
                // The flag is set under the lock, so code holding the lock when Dispose starts
                // finishes before the lists below are dropped.
                isDisposed = true;
            }

            // Once the lists are null, UsedSize reports 0, and a second Dispose returns at the
            // flag check.
            chunks.Clear();
            chunks = null;

            usedFragments.Clear();
            usedFragments = null;
        }
    }
}
