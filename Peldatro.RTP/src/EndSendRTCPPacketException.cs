/*
 * Exception for a failed RTCP packet send to a server, carrying the server endpoint in its message
 * and the send error as its inner exception.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RTP
{
    /// <summary>
    /// Ошибка окончания передачи RTCP сообщения
    /// </summary>
    [Serializable]
    public class EndSendRTCPPacketException :
        DifferentPublishException
    {
        /// <summary>
        /// A null endpoint throws while the message is formatted.
        /// </summary>
        public EndSendRTCPPacketException(System.Net.IPEndPoint serverEndPoint, Exception inner) :
            base(string.Format(ErrorMessages.EndSendRTCPPacketException, serverEndPoint.ToString()), inner)
        {
            // Runs after the base constructor, so this value replaces any variant set there.
            publishVariant = PublishVariants.PublishOnlyToServer;
        }

        /// <summary>
        /// Rebuilds the exception during deserialization and sets no publish variant of its own.
        /// </summary>
        protected EndSendRTCPPacketException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
