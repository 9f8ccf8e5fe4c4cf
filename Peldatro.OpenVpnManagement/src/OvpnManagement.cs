/*
 * Defines two serializable exception types that both derive from DifferentPublishException and
 * take their message text from ErrorMessages. One formats an IP and a port into its message
 * template, and the other uses a fixed message.
 */
using System;
namespace Peldatro.OpenVpnManagement
{
    [Serializable]
    public class OpenVpnConnectorException : DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// The ip and port strings are passed to string.Format, so the template's placeholders
        /// decide where they appear in the message.
        /// </summary>
        public OpenVpnConnectorException(string ip, string port) : base(string.Format(ErrorMessages.OpenVpnConnectorException, ip, port))
        {
        }
        public OpenVpnConnectorException(string ip, string port, Exception inner) : base(string.Format(ErrorMessages.OpenVpnConnectorException, ip, port), inner)
        {
        }
        /// <summary>
        /// This constructor rebuilds the exception from SerializationInfo during deserialization.
        /// </summary>
        protected OpenVpnConnectorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
    [Serializable]
    public class OpenVpnManagerCreateException : DifferentPublishExceptions.DifferentPublishException
    {
        public OpenVpnManagerCreateException() : base(ErrorMessages.OpenVpnManagerCreateException)
        {
        }
        /// <summary>
        /// The inner exception is kept as InnerException, and the message stays the fixed one.
        /// </summary>
        public OpenVpnManagerCreateException(Exception inner) : base(ErrorMessages.OpenVpnManagerCreateException, inner)
        {
        }
        protected OpenVpnManagerCreateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
