/*
 * Wraps a failure caused by invalid camera connection parameters. The message is the fixed
 * ErrorMessages text, passed to the base together with the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraConnectParamsInvalidException : BaseApplicationException
	{
		public CameraConnectParamsInvalidException(VideoSource.ConString connParams, Exception inner) : base(ErrorMessages.CameraConnectParamsInvalidException, inner)
		{
		}

		/// <summary>
		/// Runs when the exception is deserialized; this class adds no fields, so nothing is read
		/// here.
		/// </summary>
		protected CameraConnectParamsInvalidException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
