/*
 * Signals a failure to configure camera video settings, naming the camera HttpHost in the
 * ErrorMessages template.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class ConfigureVideoException : DifferentPublishException
	{
		/// <summary>
		/// Both constructors leave publishVariant at the base default. connParams must not be null.
		/// </summary>
		public ConfigureVideoException(ConString connectionParams) : base(string.Format(ErrorMessages.ConfigureVideoException, connectionParams.HttpHost))
		{
		}

		public ConfigureVideoException(ConString connectionParams, Exception inner) : base(string.Format(ErrorMessages.ConfigureVideoException, connectionParams.HttpHost), inner)
		{
		}

		protected ConfigureVideoException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
