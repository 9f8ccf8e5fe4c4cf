/*
 * Reports a missing or bad camera response. Every constructor passes two values to the
 * ErrorMessages.CameraResponseException template: a description of the target and a detail string.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraResponseException : BaseApplicationException
	{
		/// <summary>
		/// Both parameters are optional. With a conString the target reads ip:port(channel), so
		/// port 80 and channel 2 give "ip:80(2)"; without one the target is empty.
		/// </summary>
		public CameraResponseException(ConString conString = null, string message = "") : base(string.Format(ErrorMessages.CameraResponseException, conString != null ? string.Format("{0}:{1}({2})", conString.ip, conString.port, conString.channel) : "", message))
		{
		}

		public CameraResponseException(Exception inner) : base(string.Format(ErrorMessages.CameraResponseException, "", ""), inner)		{ }

		/// <summary>
		/// A call with exactly host, request and inner binds to this overload, because C# prefers
		/// an overload that needs no default arguments over the longer one below.
		/// </summary>
		public CameraResponseException(string host, string request, Exception inner) : base(string.Format(ErrorMessages.CameraResponseException, host, ":\n\tRequest: " + (request)), inner)
		{
		}
		
		/// <summary>
		/// Null status values print as empty text after their labels, so leaving them out still
		/// gives all three labelled lines.
		/// </summary>
		public CameraResponseException(string host, string request, Exception inner, WebExceptionStatus? webExceptionStatus = null, HttpStatusCode? httpStatusCode = null) : base(string.Format(ErrorMessages.CameraResponseException, host, string.Format(":\n\tRequest: {0}\n\tWebExceptionStatus: {1}\n\tHttpStatusCode: {2}", request, webExceptionStatus, httpStatusCode)), inner)
		{
		}

		protected CameraResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		} 
	}
}
