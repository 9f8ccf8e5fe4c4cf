/*
 * Formats the IncorrectOptionalAudioStreamException resource with an integer stream item and
 * raises it as a BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class IncorrectOptionalAudioStreamException : BaseApplicationException
    {
        /// <summary>
        /// streamItem is boxed and formatted as a plain number, for example 3 as "3". Any int
        /// value, negative or zero included, is accepted without a check.
        /// </summary>
        public IncorrectOptionalAudioStreamException(int streamItem)
            : base(String.Format(ErrorMessages.IncorrectOptionalAudioStreamException, streamItem))
        { }

        public IncorrectOptionalAudioStreamException(int streamItem, Exception inner)
            : base(String.Format(ErrorMessages.IncorrectOptionalAudioStreamException, streamItem), inner)
        { }

        /// <summary>
        /// Deserialization constructor that forwards to the base.
        /// </summary>
        protected IncorrectOptionalAudioStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
