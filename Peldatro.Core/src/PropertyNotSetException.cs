/*
 * Exception for a named property that was read or needed before it was set; it uses the Print
 * publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class PropertyNotSetException : DifferentPublishException
    {
        public PropertyNotSetException(string name) : base(string.Format(ErrorMessages.PropertyNotSetException, name))
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected PropertyNotSetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
