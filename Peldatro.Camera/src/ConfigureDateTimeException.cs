/*
 * Signals a failure to configure a camera's date and time, naming its HttpHost in the message.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class ConfigureDateTimeException : DifferentPublishException
	{
		/// <summary>
		/// inner is optional, so this one constructor serves with or without a cause;
		/// publishVariant keeps the base default.
		/// </summary>
		public ConfigureDateTimeException(ConString connectionParams, Exception inner = null) : base(string.Format(ErrorMessages.ConfigureDateTimeException, connectionParams.HttpHost), inner)
		{
		}
		
		protected ConfigureDateTimeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
