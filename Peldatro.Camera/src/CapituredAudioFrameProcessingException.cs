/*
 * Formats the CapituredAudioFrameProcessingException resource with the connection's ip. The
 * publish variant is set to Global on both public paths.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class CapituredAudioFrameProcessingException : DifferentPublishException
    {
        /// <summary>
        /// connParams and its ip are both null-checked, so either one being null yields an empty ip
        /// in the message rather than an exception while constructing.
        /// </summary>
        public CapituredAudioFrameProcessingException(ConString connParams)
            : base(String.Format(ErrorMessages.CapituredAudioFrameProcessingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public CapituredAudioFrameProcessingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.CapituredAudioFrameProcessingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization constructor. It forwards to DifferentPublishException and leaves
        /// publishVariant unassigned.
        /// </summary>
        protected CapituredAudioFrameProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
