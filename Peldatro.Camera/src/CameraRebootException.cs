/*
 * Signals a failed camera reboot, with the camera ip in the ErrorMessages template, with or
 * without the inner exception that caused it.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraRebootException : BaseApplicationException
	{
		/// <summary>
		/// connParams must not be null, because its ip is read while the base message is built.
		/// </summary>
		public CameraRebootException(ConString connParams) : base(string.Format(ErrorMessages.CameraRebootException, connParams.ip))
		{
		}

		public CameraRebootException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraRebootException, connParams.ip), inner)
		{
		}

		protected CameraRebootException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
