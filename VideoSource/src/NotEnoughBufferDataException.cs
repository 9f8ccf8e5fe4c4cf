/*
 * Defines an exception for a buffer holding less data than is required, with its message built
 * from the format string in ErrorMessages, filled with the buffer length and the required length.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;

namespace VideoSource
{
    [System.Serializable]
    public class NotEnoughBufferDataException : BaseApplicationException
    {
        public NotEnoughBufferDataException(int bufferLength, int requiredDataLength)
            : base(string.Format(ErrorMessages.NotEnoughBufferDataException, bufferLength, requiredDataLength)) { }

        /// <summary>
        /// Builds the same message as the two-argument constructor and keeps the causing exception
        /// as the inner exception.
        /// </summary>
        public NotEnoughBufferDataException(int bufferLength, int requiredDataLength, System.Exception inner)
            : base(string.Format(ErrorMessages.NotEnoughBufferDataException, bufferLength, requiredDataLength), inner) { }

        /// <summary>
        /// Serialization constructor, which lets a serializable exception be rebuilt when it is
        /// deserialized.
        /// </summary>
        protected NotEnoughBufferDataException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
