/*
 * Exception for a failure to create a named object. The three constructors choose between a format
 * string without parameters and one that also names a parameter, and an inner cause is optional.
 * Each of them sets the Print publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class ObjectCreatingException : DifferentPublishException
    {
        /// <summary>
        /// Uses the ObjectCreatingExceptionNoParams format, which takes only the object name; inner
        /// defaults to null.
        /// </summary>
        public ObjectCreatingException(string objName, Exception inner = null)
            : base(string.Format(ErrorMessages.ObjectCreatingExceptionNoParams, objName), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Same format as the next overload, but without an inner exception.
        /// </summary>
        public ObjectCreatingException(string objName, string param) : base(string.Format(ErrorMessages.ObjectCreatingException, objName, param))
        {
            publishVariant = PublishVariants.Print;
        }
        public ObjectCreatingException(string objName, string param, Exception inner)
            : base(string.Format(ErrorMessages.ObjectCreatingException, objName, param), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        protected ObjectCreatingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
