/*
 * Raises the fixed OptionalAudioStreamCreatingException resource text as a
 * BaseApplicationException, without formatting any values into it.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class OptionalAudioStreamCreatingException : BaseApplicationException
    {
        /// <summary>
        /// The message takes no arguments, so it carries no connection or stream detail; those must
        /// come from inner.
        /// </summary>
        public OptionalAudioStreamCreatingException()
            : base(ErrorMessages.OptionalAudioStreamCreatingException)
        { }

        public OptionalAudioStreamCreatingException(Exception inner)
            : base(ErrorMessages.OptionalAudioStreamCreatingException, inner)
        { }

        protected OptionalAudioStreamCreatingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
