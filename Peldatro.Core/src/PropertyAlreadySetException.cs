/*
 * Exception for an attempt to set a named property that already holds a value; it uses the Print
 * publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class PropertyAlreadySetException : DifferentPublishException
    {
        public PropertyAlreadySetException(string name) : base(string.Format(ErrorMessages.PropertyAlreadySetException, name)) 
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected PropertyAlreadySetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
