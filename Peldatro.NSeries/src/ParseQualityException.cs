/*
 * Defines a serializable exception for a quality string that could not be converted. Critical
 * publishing is set only when the failed value and its cause are supplied.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Represents the conversion error string Quality
    /// </summary>
    [Serializable()]
    public class ParseQualityException : DifferentPublishException
    {
        /// <summary>
        /// The resource text is passed unformatted, so any braces in it remain literal.
        /// </summary>
        public ParseQualityException() : base(ErrorMessages.ParseQualityException) { }
        /// <summary>
        /// FailedValue is formatted into the message, and this path alone sets publishVariant to
        /// Critical.
        /// </summary>
        public ParseQualityException(System.String FailedValue, Exception inner) : base(string.Format(ErrorMessages.ParseQualityException, FailedValue), inner) { this.publishVariant = PublishVariants.Critical;}
        protected ParseQualityException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
