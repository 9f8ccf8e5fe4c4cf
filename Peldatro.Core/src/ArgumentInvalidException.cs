/*
 * Exception for an argument that is invalid, named and optionally shown with its value. Its
 * message is built from an ErrorMessages format string, and it sets the Print publish variant on
 * its DifferentPublishException base.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class ArgumentInvalidException : DifferentPublishException
    {
        public ArgumentInvalidException(string name) : base(string.Format(ErrorMessages.ArgumentInvalidException, name)) 
        {
            // The base constructor has already run, so this assignment replaces whatever value it
            // left in the inherited publishVariant field.
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// A null value is passed as the text "null" because string.Format would otherwise print it
        /// as an empty string.
        /// </summary>
        public ArgumentInvalidException(string name, object value) : base(string.Format(ErrorMessages.ArgumentInvalidExceptionWithValue, name, value == null ? "null" : value))
        {
            publishVariant = PublishVariants.Print;
        }

        protected ArgumentInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
