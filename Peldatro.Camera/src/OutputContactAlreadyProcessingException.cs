/*
 * Signals that a numbered output contact on a camera is already being processed. The message names
 * the contact and the camera HttpHost, and the exception is flagged as an alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class OutputContactAlreadyProcessingException : DifferentPublishException
	{
		public OutputContactAlreadyProcessingException(ConString connParams, int numberContact) : base(string.Format(ErrorMessages.OutputContactAlreadyProcessingException, numberContact, connParams.HttpHost))
		{
			publishVariant = PublishVariants.alert;
		}

		protected OutputContactAlreadyProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
