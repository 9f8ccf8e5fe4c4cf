/*
 * Defines a serializable exception for a camera that timed out, with a message formatted from both
 * the IP address and the port of the connection string.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Exception thrown after a timeout response from the camera
    /// </summary>
    [Serializable()]
    public class DeviceConnectTimeoutException : DifferentPublishException
    {
        /// <summary>
        /// ip fills the template's first placeholder and port the second; conString must be
        /// non-null.
        /// </summary>
        public DeviceConnectTimeoutException(VideoSource.ConString conString)
            : base(string.Format(ErrorMessages.DeviceConnectTimeoutException, conString.ip, conString.port)) { }

        protected DeviceConnectTimeoutException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
