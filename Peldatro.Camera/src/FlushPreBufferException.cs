/*
 * Formats the FlushPreBufferException resource with a file name and raises it as a
 * BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class FlushPreBufferException : BaseApplicationException
    {
        /// <summary>
        /// Only the file name reaches the message; no connection data is involved. A null fileName
        /// formats as an empty string.
        /// </summary>
        public FlushPreBufferException(string fileName)
            : base(String.Format(ErrorMessages.FlushPreBufferException, fileName))
        { }

        public FlushPreBufferException(string fileName, Exception inner)
            : base(String.Format(ErrorMessages.FlushPreBufferException, fileName), inner)
        { }

        /// <summary>
        /// Deserialization constructor that forwards to the base.
        /// </summary>
        protected FlushPreBufferException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
