/*
 * Reports a forbidden response from a camera. Every constructor fills the
 * ErrorMessages.CameraForbiddenResponseException template with host, query text and authorization
 * details, in that order. They differ in whether the host comes from a ConString or a plain
 * string, and whether the third value is the ConString login or text from the caller.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraForbiddenResponseException : BaseApplicationException
	{
		/// <summary>
		/// A null conString leaves host and login empty in the message instead of throwing.
		/// </summary>
		public CameraForbiddenResponseException(string queryText, ConString conString) : base(string.Format(ErrorMessages.CameraForbiddenResponseException, conString?.Host, queryText, conString?.login))
		{
		}

        public CameraForbiddenResponseException(string queryText, ConString conString, Exception inner) : base(string.Format(ErrorMessages.CameraForbiddenResponseException, conString?.Host, queryText, conString?.login), inner)
        {
        }

		/// <summary>
		/// inner defaults to null, so this overload also serves when there is no underlying
		/// exception.
		/// </summary>
		public CameraForbiddenResponseException(string queryText, string host, string authParams, Exception inner = null) : base(string.Format(ErrorMessages.CameraForbiddenResponseException, host, queryText, authParams), inner)
		{
		}
		
		public CameraForbiddenResponseException(string queryText, ConString conString, string authorizationParameters, Exception inner) : base(string.Format(ErrorMessages.CameraForbiddenResponseException, conString?.Host, queryText, authorizationParameters), inner)
        {
        }

        protected CameraForbiddenResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
