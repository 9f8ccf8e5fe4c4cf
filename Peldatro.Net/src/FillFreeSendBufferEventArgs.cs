/*
 * Carries the details of one fill or free of a send buffer region to event handlers: which
 * operation it was, where the region starts in the buffer, how many bytes it spans, and the id
 * given to it.
 */
using System;

namespace Peldatro.Net
{
    public class FillFreeSendBufferEventArgs : EventArgs
    {
        private SendBufferOperation operation;
        private int offset;
        private int length;
        private int chunkId = -1;
        public int Id { get => chunkId; }
        public SendBufferOperation Operation { get => operation; }
        public int Offset { get => offset; }
        public int Length { get => length; }
        public FillFreeSendBufferEventArgs(SendBufferOperation operation, int offset, int length, int chunkId)
        {
            this.chunkId = chunkId;
            this.operation = operation;
            this.offset = offset;
            this.length = length;
        }
    }
}
