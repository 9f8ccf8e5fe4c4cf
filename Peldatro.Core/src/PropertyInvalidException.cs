/*
 * Exception for a named property with an invalid value. The value can optionally be shown, with an
 * inner cause, and the Print publish variant is set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class PropertyInvalidException : DifferentPublishException
    {
        public PropertyInvalidException(string name) : base(string.Format(ErrorMessages.PropertyInvalidException, name))
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// A null value is formatted as the text "null" because string.Format would render it as an
        /// empty string; inner defaults to null.
        /// </summary>
        public PropertyInvalidException(string name, object value, Exception inner = null) : 
            base(string.Format(ErrorMessages.PropertyInvalidExceptionWithValue, name, value == null ? "null" : value), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        protected PropertyInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
