/*
 * Exception raised while requesting a frame, reporting the camera ip. Both public constructors tag
 * it LogError for the DifferentPublishException base.
 */
using System;
using System.Runtime.Serialization;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее при запросе кадра 
	/// </summary>
	[Serializable()]
	public class VideobufferSemaphoreFullException : DifferentPublishException
	{
        /// <summary>
        /// cStr.ip is read while the message is built, so a null cStr throws NullReferenceException
        /// before this exception exists. The ip fills slot 0 of the
        /// VideobufferSemaphoreFullException template.
        /// </summary>
        public VideobufferSemaphoreFullException(ConString cStr) : base(string.Format(ErrorMessages.VideobufferSemaphoreFullException, cStr.ip)) 
        {
            this.publishVariant = PublishVariants.LogError;
        }

        public VideobufferSemaphoreFullException(ConString cStr, Exception inner) : base(string.Format(ErrorMessages.VideobufferSemaphoreFullException, cStr.ip), inner) 
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected VideobufferSemaphoreFullException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
