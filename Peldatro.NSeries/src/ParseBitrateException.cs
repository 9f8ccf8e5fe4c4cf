/*
 * Defines a serializable exception for a bitrate string that could not be converted. Only the
 * constructor that carries the failed value and its cause marks the exception as critical.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Represents the conversion error string value Bitrate
    /// </summary>
    [Serializable()]
    public class ParseBitrateException : DifferentPublishException
    {
        /// <summary>
        /// Uses the template without formatting, so any placeholder in it appears literally.
        /// </summary>
        public ParseBitrateException() : base(ErrorMessages.ParseBitrateException) { }
        /// <summary>
        /// FailedValue is inserted into the message, and publishVariant is set to Critical only in
        /// this constructor.
        /// </summary>
        public ParseBitrateException(System.String FailedValue, Exception inner) : base(string.Format(ErrorMessages.ParseBitrateException, FailedValue), inner) { this.publishVariant = PublishVariants.Critical;}
        protected ParseBitrateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
