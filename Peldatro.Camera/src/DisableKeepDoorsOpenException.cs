/*
 * Signals a failure to disable the keep-doors-open mode for a numbered contact. The message names
 * the contact number and the camera HttpHost, and the exception is flagged as an alert.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class DisableKeepDoorsOpenException : DifferentPublishException
	{
		/// <summary>
		/// inner is optional and defaults to null. connParams must not be null.
		/// </summary>
		public DisableKeepDoorsOpenException(ConString connParams, int numberContact, Exception inner = null) : base(string.Format(ErrorMessages.DisableKeepDoorsOpenException, numberContact, connParams.HttpHost), inner)
		{
			publishVariant = PublishVariants.alert;
		}

		protected DisableKeepDoorsOpenException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
