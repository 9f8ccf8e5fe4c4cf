/*
 * Exception raised when a buffer holds fewer bytes than an operation needs; the message gives both
 * the available length and the required length.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    [Serializable]
    public class NotEnoughBufferDataException : BaseApplicationException
    { 
        /// <summary>
        /// Takes no inner exception, and because the base is BaseApplicationException, no publish
        /// variant is set.
        /// </summary>
        public NotEnoughBufferDataException(int bufferLength, int requiredDataLength) : 
            base(string.Format(ErrorMessages.NotEnoughBufferDataException, bufferLength, requiredDataLength))
        { }
        protected NotEnoughBufferDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
