/*
 * Exception whose message is the ErrorMessages.AudioDetectorStartException text formatted with the
 * connection's ip. Both public constructors mark it for DisplayError publishing. The protected
 * constructor passes serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.Camera
{
    [Serializable]
    public class AudioDetectorStartException : DifferentPublishException
    {
        /// <summary>
        /// connParams must not be null. No empty-text fallback is used here, so a null argument
        /// fails while the base constructor arguments are built.
        /// </summary>
        public AudioDetectorStartException(ConString connParams)
            : base(String.Format(ErrorMessages.AudioDetectorStartException,
                connParams.ip))
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        public AudioDetectorStartException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AudioDetectorStartException,
                connParams.ip), inner)
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        protected AudioDetectorStartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
