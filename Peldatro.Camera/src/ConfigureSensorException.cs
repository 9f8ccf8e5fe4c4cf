/*
 * Signals a failure to configure a camera sensor, with the camera HttpHost in the ErrorMessages
 * template. It derives from BaseApplicationException, so it carries no publish variant.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class ConfigureSensorException : BaseApplicationException
	{
		/// <summary>
		/// connParams must not be null, because HttpHost is read in the base call.
		/// </summary>
		public ConfigureSensorException(ConString connectionParams) : base(string.Format(ErrorMessages.ConfigureSensorException, connectionParams.HttpHost))
		{
		}

		public ConfigureSensorException(ConString connectionParams, Exception inner) : base(string.Format(ErrorMessages.ConfigureSensorException, connectionParams.HttpHost), inner)
		{
		}

		protected ConfigureSensorException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
