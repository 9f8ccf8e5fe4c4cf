/*
 * Formats the NewFrameProcessingException resource with the connection's ip. Both public
 * constructors set the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class NewFrameProcessingException : DifferentPublishException
    {
        /// <summary>
        /// Null connParams or null ip are tolerated and produce an empty ip, so the exception can
        /// be built even when connection data is missing.
        /// </summary>
        public NewFrameProcessingException(ConString connParams)
            : base(String.Format(ErrorMessages.NewFrameProcessingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public NewFrameProcessingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.NewFrameProcessingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization constructor. It forwards to the base and leaves publishVariant
        /// unassigned.
        /// </summary>
        protected NewFrameProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
