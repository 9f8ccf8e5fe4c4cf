/*
 * Exception for starting an object that is already running; the object is formatted into the
 * message and the Print publish variant is set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class ObjectAlreadyRunningException : DifferentPublishException
    {
        public ObjectAlreadyRunningException(object obj) : base(string.Format(ErrorMessages.ObjectAlreadyRunningException, obj))
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected ObjectAlreadyRunningException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
