/*
 * Raised by ExceptionWrapper.ToByteArray when copying or serializing fails, keeping that failure
 * as the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    /// <summary>
    /// Exception thrown when unable to output to BYTE array.
    /// </summary>
    [Serializable]
    public class ExceptionWrapperToByteArrayException : BaseApplicationException
    {
        public ExceptionWrapperToByteArrayException(Exception inner)
            : base(ErrorMessages.ExceptionWrapperToByteArrayException, inner)
        {
        }

        /// <summary>
        /// Restores an instance from serialized data through the base class.
        /// </summary>
        protected ExceptionWrapperToByteArrayException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
