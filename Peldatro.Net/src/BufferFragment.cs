using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.Net
{
    /// <summary>
    /// A fragment of the buffer, represented by the used bytes, with the possibility of jumping over unfilled areas.
    /// </summary>
    public class BufferFragment
    {
        /// <summary>
        /// Operation Id
        /// </summary>
        public Int32 OperationId { get; private set; }
        /// <summary>
        /// Start position
        /// </summary>
        public Int32 Offset { get; private set; }
        /// <summary>
        /// Fragment size
        /// </summary>
        public Int32 Length { get; private set; }
        /// <summary>
        /// Buffer segments containing the data
        /// </summary>
        public List<ArraySegment<Byte>> Segments { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Offset</param>
        /// <param name="length">Length</param>
        /// <param name="segments">Contiguous areas</param>
        /// <param name="operationId">Operation Id</param>
        public BufferFragment(Int32 offset, Int32 length, List<ArraySegment<Byte>> segments = null, Int32 operationId = SendBufferEconomical.defaultOperationId)
        {
            this.Offset = offset;
            this.Length = length;
            this.Segments = segments;
            OperationId = operationId;
        }

        /// <summary>
        /// Fill the buffer
        /// </summary>
        /// <param name="contentFragments">Data sources</param>
        public void Fill( List<ContentSource> contentFragments )
        {
            int handlingContentId = 0;
            Byte[] chunk = this.Segments[handlingContentId].Array;
            int chunkOffset = this.Segments[handlingContentId].Offset;
            int chunkRemainder = this.Segments[handlingContentId].Count;
            foreach ( ContentSource contentFragment in contentFragments )
            {
                int contentCopyRemainder = contentFragment.Length;
                contentFragment.PrepareCopy();
                while ( contentCopyRemainder > 0 )
                {
                    int copyLength = Math.Min( chunkRemainder, contentCopyRemainder );
                    contentFragment.CopyTo( chunk, chunkOffset, copyLength );
                    contentCopyRemainder -= copyLength;
                    chunkRemainder -= copyLength;
                    chunkOffset += copyLength;
                    if ( contentCopyRemainder > 0 && chunkRemainder == 0 )
                    {
                        // available into another chunk
                        handlingContentId++;
                        chunk = Segments[handlingContentId].Array;
                        chunkOffset = Segments[handlingContentId].Offset;
                        chunkRemainder = Segments[handlingContentId].Count;
                    }
                }
            }
        }
    }
}
