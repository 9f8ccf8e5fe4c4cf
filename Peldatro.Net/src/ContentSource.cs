using System;
using System.Runtime.InteropServices;

using System.Runtime.CompilerServices;

namespace Peldatro.Net
{
    /// <summary>
    /// Buffer filling source
    /// </summary>
    public class ContentSource
    {
        /// <summary>
        /// Size of filled data
        /// </summary>
        public Int32 Length { get; protected set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="length">Data size</param>
        public ContentSource( Int32 length )
        {
            Length = length;
        }

        /// <summary>
        /// Preparing the source to copy
        /// </summary>
        public virtual void PrepareCopy()
        {
        }

        /// <summary>
        /// Copying in the buffer
        /// </summary>
        /// <param name="buffer">Target struct</param>
        /// <param name="offset">Offset to write</param>
        /// <param name="copyCount">Amount to copy</param>
        public virtual void CopyTo( Byte[] buffer, Int32 offset, Int32 copyCount )
        {
        }


    }

    /// <summary>
    /// Buffer filling source - byte array
    /// </summary>
    public class ContentByteSource : ContentSource
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content">data</param>
        /// <param name="contentLength">Token size to copy</param>
        /// <param name="contentOffset">Starting position</param>
        public ContentByteSource( Byte[] content, int contentLength, int contentOffset = 0 ) : base( contentLength )
        {
            this.content = content;
            this.offset = contentOffset;
        }

        /// <summary>
        /// Initial filling
        /// </summary>
        public override void PrepareCopy()
        {
            currentOffset = this.offset;
        }
        /// <summary>
        /// Copying in the buffer
        /// </summary>
        /// <param name="buffer">Target struct</param>
        /// <param name="bufferOffset">Offset to write</param>
        /// <param name="copyCount">Amount to copy</param>
        public override void CopyTo( Byte[] buffer, Int32 bufferOffset, Int32 copyCount )
        {
            System.Buffer.BlockCopy( this.content, currentOffset, buffer, bufferOffset, copyCount );
            currentOffset += copyCount;
        }

        /// <summary>
        /// Starting position
        /// </summary>
        private Int32 offset;
        /// <summary>
        /// Current position
        /// </summary>
        private Int32 currentOffset;
        /// <summary>
        /// Data
        /// </summary>
        private Byte[] content;

    }

    /// <summary>
    /// Buffer filling source - pointer
    /// </summary>
    public class ContentPtrSource : ContentSource
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="contentPtr">Data source pointer</param>
        /// <param name="contentLength">Data size</param>
        public ContentPtrSource( IntPtr contentPtr, int contentLength ) : base( contentLength )
        {
            this.contentPtr = contentPtr;
        }
        /// <summary>
        /// Initial filling
        /// </summary>
        public override void PrepareCopy()
        {
            currentPtr = this.contentPtr;
        }
        /// <summary>
        /// Copying in the buffer
        /// </summary>
        /// <param name="buffer">Target struct</param>
        /// <param name="bufferOffset">Offset to write</param>
        /// <param name="copyCount">Amount to copy</param>
        public override void CopyTo( Byte[] buffer, Int32 bufferOffset, Int32 copyCount )
        {
            Marshal.Copy( currentPtr, buffer, bufferOffset, copyCount );
            // pointer offset to the size of the layer per unit memory
            currentPtr = currentPtr + copyCount;
        }

        /// <summary>
        /// Starting position
        /// </summary>
        private IntPtr contentPtr = IntPtr.Zero;
        /// <summary>
        /// Current position
        /// </summary>
        private IntPtr currentPtr = IntPtr.Zero;
    }
}
