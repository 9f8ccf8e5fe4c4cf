/*
 * Raised when turning a frame index into bytes fails; it wraps the cause under a resource message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Dravinia
{
    [Serializable]
    public class DraviniaFrameIndexToByteArrayException : BaseApplicationException
    {
        public DraviniaFrameIndexToByteArrayException(Exception inner) : base(ErrorMessages.DraviniaFrameIndexToByteArrayException, inner)
        {
        }

        /// <summary>
        /// This constructor rebuilds the exception from serialized data, as a [Serializable]
        /// exception needs.
        /// </summary>
        protected DraviniaFrameIndexToByteArrayException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
