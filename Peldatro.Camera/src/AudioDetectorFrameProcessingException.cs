/*
 * Exception whose message is the ErrorMessages.AudioDetectorFrameProcessingException text
 * formatted with the connection's ip. Both public constructors mark it for DisplayError
 * publishing. The protected constructor passes serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.Camera
{
    [Serializable]
    public class AudioDetectorFrameProcessingException : DifferentPublishException
    {
        /// <summary>
        /// Unlike the other constructors here, this one accepts a null connParams or a null ip. In
        /// that case an empty string is placed in the message, so building the message cannot fail
        /// on missing connection data.
        /// </summary>
        public AudioDetectorFrameProcessingException(ConString connParams)
            : base(String.Format(ErrorMessages.AudioDetectorFrameProcessingException,
                (connParams != null) && (connParams.ip != null) ? connParams.ip : ""))
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        public AudioDetectorFrameProcessingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AudioDetectorFrameProcessingException,
                (connParams != null) && (connParams.ip != null) ? connParams.ip : ""), inner)
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        protected AudioDetectorFrameProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
