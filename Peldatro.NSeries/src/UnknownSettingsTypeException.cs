/*
 * Defines a serializable DifferentPublishException with a fixed ErrorMessages text for parameters
 * whose settings type is not recognised.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Exception thrown when trying to transfer parameters from an unknown type
    /// </summary>
    [Serializable()]
    public class UnknownSettingsTypeException : DifferentPublishException
    {
        /// <summary>
        /// The message takes no arguments and is passed without formatting.
        /// </summary>
        public UnknownSettingsTypeException() : base(ErrorMessages.UnknownSettingsTypeException) { }
        /// <summary>
        /// The caller's exception is kept as the cause; the message text does not change.
        /// </summary>
        public UnknownSettingsTypeException(Exception inner) : base(ErrorMessages.UnknownSettingsTypeException, inner) { }
        protected UnknownSettingsTypeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
