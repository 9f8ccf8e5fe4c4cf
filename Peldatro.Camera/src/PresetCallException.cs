/*
 * Raises the fixed PresetCallException resource text as a BaseApplicationException, with an
 * optional inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class PresetCallException : BaseApplicationException
    {
        /// <summary>
        /// The resource string goes to the base unformatted. No preset or camera detail is added
        /// here.
        /// </summary>
        public PresetCallException()
            : base(ErrorMessages.PresetCallException)
        { }

        public PresetCallException(Exception inner)
            : base(ErrorMessages.PresetCallException, inner)
        { }

        protected PresetCallException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
