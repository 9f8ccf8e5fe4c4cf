/*
 * Wraps an error raised while a camera status change was being processed. The message names the
 * camera ip, and both public constructors set the publish variant to alert whether or not an inner
 * exception is given.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraStatusChangedProcessingException : DifferentPublishException
	{
		/// <summary>
		/// A null connParams throws NullReferenceException instead of this exception, because ip is
		/// read before the base constructor runs.
		/// </summary>
		public CameraStatusChangedProcessingException(ConString connParams) : base(string.Format(ErrorMessages.CameraStatusChangedProcessingException, connParams.ip))
		{
			publishVariant = PublishVariants.alert;
		}

		public CameraStatusChangedProcessingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraStatusChangedProcessingException, connParams.ip), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected CameraStatusChangedProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
