/*
 * Signals a failure to configure camera image settings, with the camera HttpHost in the
 * ErrorMessages template and an optional inner cause.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class ConfigureImageException : DifferentPublishException
	{
		/// <summary>
		/// No publish variant is set, so the DifferentPublishException default applies. connParams
		/// must not be null.
		/// </summary>
		public ConfigureImageException(ConString connectionParams) : base(string.Format(ErrorMessages.ConfigureImageException, connectionParams.HttpHost))
		{
		}

		public ConfigureImageException(ConString connectionParams, Exception inner) : base(string.Format(ErrorMessages.ConfigureImageException, connectionParams.HttpHost), inner)
		{
		}

		protected ConfigureImageException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
