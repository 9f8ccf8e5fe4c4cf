/*
 * Signals a failure to close a numbered output contact on a camera. The contact number and the
 * camera HttpHost go into the ErrorMessages template, and both public constructors flag it as an
 * alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CloseOutputContactException : DifferentPublishException
	{
		/// <summary>
		/// numberContact is formatted as given, so 2 becomes "2". connParams must not be null.
		/// </summary>
		public CloseOutputContactException(ConString connParams, int numberContact) : base(string.Format(ErrorMessages.CloseOutputContactException, numberContact, connParams.HttpHost))
		{
			publishVariant = PublishVariants.alert;
		}

		public CloseOutputContactException(ConString connParams, int numberContact, Exception inner) : base(string.Format(ErrorMessages.CloseOutputContactException, numberContact, connParams.HttpHost), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected CloseOutputContactException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
