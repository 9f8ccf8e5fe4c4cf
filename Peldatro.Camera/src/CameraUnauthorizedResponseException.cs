/*
 * Reports an unauthorized camera response. The ErrorMessages template is filled with the
 * authorization parameters, query text and host, in that order.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraUnauthorizedResponseException : BaseApplicationException
	{
		/// <summary>
		/// The fourth template argument is always an empty string. inner defaults to null, so the
		/// exception can be raised without a cause.
		/// </summary>
		public CameraUnauthorizedResponseException(string queryText, string host, string authorizationParameters, Exception inner = null) : base(string.Format(ErrorMessages.CameraUnauthorizedResponseException, authorizationParameters, queryText, host, ""), inner)
		{
		}

		protected CameraUnauthorizedResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
