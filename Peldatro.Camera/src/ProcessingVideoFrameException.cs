/*
 * Signals a failure while a video frame from a camera was being processed, naming the camera ip.
 * The caller may choose the publish variant, which defaults to alert.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class ProcessingVideoFrameException : DifferentPublishException
	{
		public ProcessingVideoFrameException(ConString connParams, PublishVariants publishVariant = PublishVariants.alert) : base(string.Format(ErrorMessages.ProcessingVideoFrameException, connParams.ip))
		{
			// this. is needed because the parameter has the same name as the field; without it the
			// parameter would be assigned to itself and the field would keep its base value.
			this.publishVariant = publishVariant;
		}
		
		public ProcessingVideoFrameException(ConString connParams, Exception inner, PublishVariants publishVariant = PublishVariants.alert) : base(string.Format(ErrorMessages.ProcessingVideoFrameException, connParams.ip), inner)
		{
			this.publishVariant = publishVariant;
		}

	}
}
