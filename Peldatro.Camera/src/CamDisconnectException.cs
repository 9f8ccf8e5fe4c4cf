/*
 * Raised when a camera connection drops; the message fills the
 * ErrorMessages.CamDisconnectException template with the camera's ip, with or without the inner
 * exception that caused it.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.Camera
{
	[Serializable]
	public class CamDisconnectException : BaseApplicationException
	{
		/// <summary>
		/// connParams must not be null, because its ip is read in the base call and a null value
		/// throws NullReferenceException first.
		/// </summary>
		public CamDisconnectException(VideoSource.ConString connParams) : base(String.Format(ErrorMessages.CamDisconnectException, connParams.ip))
		{
		}

		public CamDisconnectException(VideoSource.ConString connParams, Exception inner) : base(String.Format(ErrorMessages.CamDisconnectException, connParams.ip), inner)
		{
		}

		protected CamDisconnectException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
