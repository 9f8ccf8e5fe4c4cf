/*
 * Exception that wraps an inner error; its message is the ErrorMessages format of the same name,
 * filled with the IP from the given connection parameters.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraStreamFatalException : BaseApplicationException
	{
		public CameraStreamFatalException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraStreamFatalException, connParams.ip), inner)
		{
		}

		protected CameraStreamFatalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
