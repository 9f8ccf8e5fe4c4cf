/*
 * Exception for a parameter name that is not supported, built from an ErrorMessages format string,
 * with the Print publish variant set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class ParameterNotSupportedException : DifferentPublishException
    {
        public ParameterNotSupportedException(string name) : base(string.Format(ErrorMessages.ParameterNotSupportedException, name)) 
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected ParameterNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
