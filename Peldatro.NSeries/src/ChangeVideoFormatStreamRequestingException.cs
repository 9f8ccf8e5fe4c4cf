/*
 * Defines a serializable exception for a failed video stream change, whose message is built by
 * formatting an ErrorMessages template with the camera IP taken from a ConString. It adds no state
 * beyond DifferentPublishException.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using VideoSource;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Представляет исключение, возникающее при смене видеопотока
    /// </summary>
    [Serializable()]
    public class ChangeVideoFormatStreamRequestingException : DifferentPublishException
    {
        /// <summary>
        /// conString must not be null, since its ip field is read while the base message is built.
        /// </summary>
        public ChangeVideoFormatStreamRequestingException(ConString conString) : base(string.Format(ErrorMessages.ChangeVideoFormatStreamRequestingException, conString.ip)) { }
        public ChangeVideoFormatStreamRequestingException(ConString conString, Exception inner) : base(string.Format(ErrorMessages.ChangeVideoFormatStreamRequestingException, conString.ip), inner) { }
        /// <summary>
        /// Deserialization constructor; rebuilds the exception through the base type from the
        /// serialized data.
        /// </summary>
        protected ChangeVideoFormatStreamRequestingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
