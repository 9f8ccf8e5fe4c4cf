/*
 * Exception for a failed request of a single frame. Its message carries the camera ip and the
 * requested frame time, and both public constructors tag it LogError.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее при ошибке получения кадра
	/// </summary>
	[Serializable()]
    public class RequestFrameException : DifferentPublishException
    {
        /// <summary>
        /// A null connParams or a null ip is replaced by an empty string, so this constructor does
        /// not throw on either. frameTime is written with ToLongTimeString, so only the time of day
        /// appears, in the current culture's long time pattern, and the date is dropped.
        /// </summary>
        public RequestFrameException(ConString connParams, DateTime frameTime) 
                    : base(string.Format(ErrorMessages.RequestFrameException, (connParams != null && connParams.ip != null) ? connParams.ip : "", frameTime.ToLongTimeString()))
        {
            this.publishVariant = PublishVariants.LogError;
        }

        public RequestFrameException(ConString connParams, DateTime frameTime, Exception inner) 
                    : base(string.Format(ErrorMessages.RequestFrameException, (connParams != null && connParams.ip != null) ? connParams.ip : "", frameTime.ToLongTimeString()), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Deserialization leaves publishVariant to whatever the base restores.
        /// </summary>
        protected RequestFrameException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
