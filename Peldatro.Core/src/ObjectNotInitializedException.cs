/*
 * Exception for using an object before it has been initialized; the object is formatted into the
 * message, an inner cause is optional, and the Print publish variant is set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class ObjectNotInitializedException : DifferentPublishException
    {
        public ObjectNotInitializedException(object obj, Exception inner = null) : base(string.Format(ErrorMessages.ObjectNotInitializedException, obj), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected ObjectNotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
