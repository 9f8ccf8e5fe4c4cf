/*
 * Signals a problem receiving a camera's video stream, filling the ErrorMessages template with the
 * camera ip and a note.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraStreamReceivingException : BaseApplicationException
	{
		/// <summary>
		/// The note slot gets an empty string, so the template receives two arguments in every
		/// overload.
		/// </summary>
		public CameraStreamReceivingException(ConString connParams) : base(string.Format(ErrorMessages.CameraStreamReceivingException, connParams.ip, ""))
		{
		}

        /// <summary>
        /// Carries a note from the caller in the second slot but no inner exception; no overload
        /// takes both.
        /// </summary>
        public CameraStreamReceivingException(ConString connParams, string note) : base(string.Format(ErrorMessages.CameraStreamReceivingException, connParams.ip, note))
        {
        }

        public CameraStreamReceivingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.CameraStreamReceivingException, connParams.ip, ""), inner)
		{
		}

		protected CameraStreamReceivingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
