/*
 * Exception that wraps an inner error; its message is the ErrorMessages format of the same name,
 * filled with the camera IP from the connection parameters.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraMotionDetectionSignalReceivingException : BaseApplicationException
	{
		public CameraMotionDetectionSignalReceivingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraMotionDetectionSignalReceivingException, connParams.ip), inner)
		{
		}

		protected CameraMotionDetectionSignalReceivingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
