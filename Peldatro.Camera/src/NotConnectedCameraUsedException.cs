/*
 * A serializable application exception whose message is always the NotConnectedCameraUsedException
 * text from ErrorMessages.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.Camera
{
	[Serializable]
	public class NotConnectedCameraUsedException : BaseApplicationException
	{
		public NotConnectedCameraUsedException() : base(ErrorMessages.NotConnectedCameraUsedException)
		{
		}

		/// <summary>
		/// Used by serialization to rebuild the exception from stored data.
		/// </summary>
		protected NotConnectedCameraUsedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
