/*
 * Raised when parsing a frame index fails; it carries the inner exception under a resource
 * message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Dravinia
{
    [Serializable]
    public class DraviniaFrameIndexParseException : BaseApplicationException
    {
        public DraviniaFrameIndexParseException(Exception inner) : base(ErrorMessages.DraviniaFrameIndexParseException, inner)
        {
        }

        /// <summary>
        /// This constructor rebuilds the exception from serialized data.
        /// </summary>
        protected DraviniaFrameIndexParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
