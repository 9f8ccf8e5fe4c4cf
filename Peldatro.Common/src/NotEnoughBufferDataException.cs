/*
 * Reports a read past the end of a buffer by formatting the buffer length and a second number into
 * the ErrorMessages template; ReadBytes passes the offset it reached as that second number.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    [Serializable]
    public class NotEnoughBufferDataException : BaseApplicationException
    {
        public NotEnoughBufferDataException(int bufferLength, int requiredDataLength)
            : base(String.Format(ErrorMessages.NotEnoughBufferDataException, bufferLength, requiredDataLength))
        {
        }

        protected NotEnoughBufferDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
