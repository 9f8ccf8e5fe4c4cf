/*
 * Reports that a camera's settings changed, with the camera ip in the ErrorMessages template. Both
 * public constructors flag it as an alert through the DifferentPublishException base.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraSettingsChangedException : DifferentPublishException
	{
		/// <summary>
		/// connParams must not be null, because its ip is read in the base call.
		/// </summary>
		public CameraSettingsChangedException(ConString connParams) : base(string.Format(ErrorMessages.CameraSettingsChangedException, connParams.ip))
		{
			publishVariant = PublishVariants.alert;
		}

		public CameraSettingsChangedException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraSettingsChangedException, connParams.ip), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected CameraSettingsChangedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
