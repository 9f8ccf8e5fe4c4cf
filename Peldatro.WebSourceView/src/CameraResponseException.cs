/*
 * Exception for camera response failures whose message fills the
 * ErrorMessages.CameraResponseException format with an endpoint text and a detail message; it can
 * also wrap an inner exception or be deserialized.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.WebSourceView
{
	[Serializable]
	public class CameraResponseException : BaseApplicationException
	{
		#region Constructors


		public CameraResponseException(ConString conString = null, string message = "")
			: base(string.Format(ErrorMessages.CameraResponseException, conString != null ? string.Format("{0}:{1}({2})", conString.ip, conString.port, conString.channel) : "", message))
		{
		}

		/// <summary>
		/// Both format arguments are empty, so details stay only in the inner exception.
		/// </summary>
		public CameraResponseException(Exception inner)
			: base(string.Format(ErrorMessages.CameraResponseException, "", ""), inner)
		{
		}

		protected CameraResponseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion

	}
}
