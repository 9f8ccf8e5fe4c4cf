/*
 * Formats the AudioDetectorPacketReceivedException resource with the connection's Host and raises
 * it as a BaseApplicationException, so no publish variant is set.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class AudioDetectorPacketReceivedException : BaseApplicationException
    {
        /// <summary>
        /// This reads Host rather than ip. A null connParams puts an empty string in the message
        /// instead of throwing.
        /// </summary>
        public AudioDetectorPacketReceivedException(ConString connParams)
            : base(String.Format(ErrorMessages.AudioDetectorPacketReceivedException, (connParams != null) ? connParams.Host : ""))
        { }

        public AudioDetectorPacketReceivedException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AudioDetectorPacketReceivedException, (connParams != null) ? connParams.Host : ""), inner)
        { }

        /// <summary>
        /// Deserialization constructor that only forwards info and context to
        /// BaseApplicationException.
        /// </summary>
        protected AudioDetectorPacketReceivedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
