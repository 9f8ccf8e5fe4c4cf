/*
 * Defines a serializable exception for failures while handling a frame received from a camera.
 * Both public constructors tolerate a missing connection string and set the inherited publish
 * variant to Critical.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using VideoSource;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Представляет исключение, возникающее при попытке обработать полученный с камеры кадр. 
    /// </summary>
    [Serializable()]
    public class FrameReceivingException : DifferentPublishException
    {
        /// <summary>
        /// A null connParams or a null ip becomes an empty string in the message, so no null
        /// reference is followed here.
        /// </summary>
        public FrameReceivingException(ConString connParams) : base(string.Format(ErrorMessages.FrameReceivingException, (connParams != null && connParams.ip != null)? connParams.ip : "" )) 
        {
            // publishVariant is inherited from DifferentPublishException; only the two public
            // constructors set it, and the serialization constructor does not.
            this.publishVariant = PublishVariants.Critical;
        }
        public FrameReceivingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.FrameReceivingException, (connParams != null && connParams.ip != null)? connParams.ip : ""), inner) 
        {
            this.publishVariant = PublishVariants.Critical;
        }
        protected FrameReceivingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
