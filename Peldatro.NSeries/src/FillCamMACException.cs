/*
 * Builds an application exception whose message fills an error template with a camera connection's
 * address, port, channel and login, keeping the original exception as its inner cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.NSeries
{
    [System.Serializable]
    public class FillCamMACException : BaseApplicationException
    {
        /// <summary>
        /// A null conString fills the template with an empty string; otherwise the text reads
        /// ip:port(channel)_login.
        /// </summary>
        public FillCamMACException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.FillCamMACException, conString == null ? "" : conString.ip + ":" + conString.port + "(" + conString.channel + ")_" + conString.login), inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception during deserialization, as the Serializable attribute requires.
        /// </summary>
        protected FillCamMACException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
