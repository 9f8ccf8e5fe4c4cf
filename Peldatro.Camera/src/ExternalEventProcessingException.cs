/*
 * Reports a failure while an external event from a camera was being processed, with the camera ip
 * in the ErrorMessages template. Both public constructors flag it as an alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class ExternalEventProcessingException : DifferentPublishException
	{
		/// <summary>
		/// connParams must not be null, because ip is read before the base constructor runs.
		/// </summary>
		public ExternalEventProcessingException(ConString connParams) : base(string.Format(ErrorMessages.ExternalEventProcessingException, connParams.ip))
		{
			publishVariant = PublishVariants.alert;
		}

		public ExternalEventProcessingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.ExternalEventProcessingException, connParams.ip), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected ExternalEventProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
