/*
 * Signals a failed file upload to a camera; the message names the file and the camera's HttpHost
 * from the connection parameters.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraUploadFileException : BaseApplicationException
	{
		/// <summary>
		/// The message uses HttpHost rather than ip. connParams must not be null, because HttpHost
		/// is read in the base call.
		/// </summary>
		public CameraUploadFileException(string fileName, ConString connParams) : base(string.Format(ErrorMessages.CameraUploadFileException, fileName, connParams.HttpHost))
		{
		}

		public CameraUploadFileException(string fileName, ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraUploadFileException, fileName, connParams.HttpHost), inner)
		{
		}

		protected CameraUploadFileException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
