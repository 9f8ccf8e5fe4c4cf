/*
 * Formats the FillCamMACException resource with a compact camera identifier and always wraps an
 * inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class FillCamMACException : BaseApplicationException
    {
        /// <summary>
        /// The identifier has the form ip:port(channel)_login. For example, port 80 and channel 2
        /// give "...:80(2)_" followed by the login. A null conString gives an empty identifier.
        /// </summary>
        public FillCamMACException(ConString conString, Exception inner)
            : base(String.Format(ErrorMessages.FillCamMACException, (conString == null) ? "" : conString.ip + ":" + conString.port + "(" + conString.channel + ")_" + conString.login), inner)
        { }

        protected FillCamMACException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
