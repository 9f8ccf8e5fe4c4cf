/*
 * Exception raised when scanning for the implementers of a named interface fails; the interface
 * name is formatted into its message and the underlying failure kept as the inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro
{
    [Serializable]
    public class GetInterfaceImplementsTypesException : DifferentPublishException
    {
        public GetInterfaceImplementsTypesException(string interfaceName, Exception inner) : base(string.Format(ErrorMessages.GetInterfaceImplementsTypesException, interfaceName), inner)
        {
            publishVariant = PublishVariants.RussA;
        }

        /// <summary>
        /// Deserialization constructor, which restores state through the base class.
        /// </summary>
        protected GetInterfaceImplementsTypesException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
