/*
 * Exception for a failure while disposing an object, naming the object in its message, with an
 * optional inner cause and the Print publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class DisposeException : DifferentPublishException
    { 
        public DisposeException(object obj, Exception inner = null) : base(string.Format(ErrorMessages.DisposeException, obj), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected DisposeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
