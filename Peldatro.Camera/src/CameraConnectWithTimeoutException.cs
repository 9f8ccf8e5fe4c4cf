/*
 * Reports a camera connection that timed out, with the camera ip in the ErrorMessages template.
 * The two constructors set different publish variants on the DifferentPublishException base.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
	[Serializable]
	public class CameraConnectWithTimeoutException : DifferentPublishException
	{
		public CameraConnectWithTimeoutException(VideoSource.ConString connParams) : base(String.Format(ErrorMessages.CameraConnectWithTimeoutException, connParams.ip))
		{
			// When there is no underlying cause, the timeout is flagged as an alert.
			publishVariant = PublishVariants.alert;
		}

		public CameraConnectWithTimeoutException(VideoSource.ConString connParams, Exception inner) : base(String.Format(ErrorMessages.CameraConnectWithTimeoutException, connParams.ip), inner)
		{
			// When an inner exception is wrapped, the variant is NotPublish instead of alert, so
			// the same message is treated differently depending on which constructor was used.
			publishVariant = PublishVariants.NotPublish;
		}

		protected CameraConnectWithTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
