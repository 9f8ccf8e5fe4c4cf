/*
 * Defines a serializable exception for a frame-rate string that could not be converted. Only the
 * constructor taking the failed value and its cause marks the exception as critical.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Represents the conversion error string value Frame Rate
    /// </summary>
    [Serializable()]
    public class ParseFrameRateException : DifferentPublishException
    {
        /// <summary>
        /// No value is formatted in, so the template text is used exactly as stored.
        /// </summary>
        public ParseFrameRateException() : base(ErrorMessages.ParseFrameRateException) { }
        /// <summary>
        /// FailedValue fills the template, inner becomes the cause, and publishVariant is raised to
        /// Critical.
        /// </summary>
        public ParseFrameRateException(System.String FailedValue, Exception inner) : base(string.Format(ErrorMessages.ParseFrameRateException, FailedValue), inner) { this.publishVariant = PublishVariants.Critical;}
        protected ParseFrameRateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
