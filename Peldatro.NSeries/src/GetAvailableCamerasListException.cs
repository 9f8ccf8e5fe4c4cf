/*
 * Defines a serializable exception for a failed request for the camera list. It derives from
 * BaseApplicationException rather than DifferentPublishException and has a fixed, argument-free
 * message.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Exception thrown when the operation fails to get a list of cameras
    /// </summary>
    [Serializable()]
    public class GetAvailableCamerasListException : BaseApplicationException
    {
        /// <summary>
        /// The ErrorMessages text is passed without string.Format, so any braces in it stay
        /// literal.
        /// </summary>
        public GetAvailableCamerasListException() : base(ErrorMessages.GetAvailableCamerasListException) { }
        /// <summary>
        /// Same fixed message, with inner kept as the cause.
        /// </summary>
        public GetAvailableCamerasListException(Exception inner) : base(ErrorMessages.GetAvailableCamerasListException, inner) { }
        protected GetAvailableCamerasListException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
