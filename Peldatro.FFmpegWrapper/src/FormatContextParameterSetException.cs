/*
 * Application exception for a failed format-context parameter set, carrying a fixed ErrorMessages
 * text and, optionally, the underlying cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.FFmpegWrapper;

namespace Peldatro.FFmpegWrapper
{
    [Serializable()]
    public class FormatContextParameterSetException : BaseApplicationException
    {

        public FormatContextParameterSetException()
            : base(ErrorMessages.FormatContextParameterSetException)
        {
        }

        public FormatContextParameterSetException(Exception inner)
            : base(ErrorMessages.FormatContextParameterSetException, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor required by [Serializable]; the base class restores the
        /// message and inner exception.
        /// </summary>
        protected FormatContextParameterSetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
