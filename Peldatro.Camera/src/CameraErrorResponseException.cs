/*
 * Describes an error response from a camera and keeps the numeric HTTP status in ErrorCode. Each
 * constructor fills the same ErrorMessages.CameraErrorResponseException template with a host, a
 * port and a detail string; the constructors differ only in how that detail string is built.
 * GetObjectData copies ErrorCode into the serialization data and the protected constructor reads
 * it back, so the code survives a serialize and deserialize round trip.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraErrorResponseException : BaseApplicationException
	{
		/// <summary>
		/// Holds the numeric HTTP status, such as 404 for NotFound; it stays 0 when the constructor
		/// received no status.
		/// </summary>
		public int ErrorCode
		{
			get;
			private set;
		}

		/// <summary>
		/// conString may be null: the null-conditional access turns ip and port into null, and
		/// string.Format prints null as empty text.
		/// </summary>
		public CameraErrorResponseException(ConString conString, string response) : base(string.Format(ErrorMessages.CameraErrorResponseException, conString?.ip, conString?.port, response))
		{
		}

		/// <summary>
		/// Host and port are left empty. {1} formats the enum by name, so NotFound gives "text
		/// (HTTP code - NotFound)" with no number in the message, while ErrorCode still holds 404.
		/// </summary>
		public CameraErrorResponseException(string response, HttpStatusCode statusCode) : base(string.Format(ErrorMessages.CameraErrorResponseException, "", "", string.Format("{0} (HTTP code - {1})", response, statusCode)))
		{
			ErrorCode = (int)statusCode;
		}

		/// <summary>
		/// For NotFound the detail is " Response - text (HTTP code - 404 (NotFound))", with the
		/// number first and then the name.
		/// </summary>
		public CameraErrorResponseException(ConString conString, string response, HttpStatusCode statusCode) : base(string.Format(ErrorMessages.CameraErrorResponseException, conString?.ip, conString?.port, string.Format(" Response - {0} (HTTP code - {1} ({2}))", response, (int)statusCode, statusCode)))
		{
			ErrorCode = (int)statusCode;
		}

		public CameraErrorResponseException(ConString conString, string request, string response, HttpStatusCode statusCode) : base(string.Format(ErrorMessages.CameraErrorResponseException, conString?.ip, conString?.port, string.Format("\n\tRequest: {0}\n\tResponse: {1}\n\tHTTP code: {2} ({3})", request, response, (int)statusCode, statusCode)))
		{
			ErrorCode = (int)statusCode;
		}

		/// <summary>
		/// Uses the same request and response layout as the overload above, but the host string
		/// takes the ip's place and the port slot is left empty.
		/// </summary>
		public CameraErrorResponseException(string host, string request, string response, HttpStatusCode statusCode) : base(string.Format(ErrorMessages.CameraErrorResponseException, host, "", string.Format("\n\tRequest: {0}\n\tResponse: {1}\n\tHTTP code: {2} ({3})", request, response, (int)statusCode, statusCode)))
		{
			ErrorCode = (int)statusCode;
		}

		/// <summary>
		/// string.Concat treats a null response as empty. With status 404 the detail becomes "
		/// Response - text(HTTP code: 404 (NotFound))"; without a status it ends right after the
		/// response.
		/// </summary>
		public CameraErrorResponseException(ConString conString, string response, Exception inner, HttpStatusCode? statusCode = null) : base(string.Format(ErrorMessages.CameraErrorResponseException, conString?.ip, conString?.port, string.Concat(string.Concat(" Response - ", response), statusCode.HasValue ? string.Format("(HTTP code: {0} ({1}))", (int)statusCode.Value, statusCode.Value) : "")), inner)
		{
			if (statusCode.HasValue)
			{
				ErrorCode = (int)statusCode.Value;
			}
		}

		/// <summary>
		/// Reads ErrorCode under the same key that GetObjectData writes. GetInt32 throws
		/// SerializationException if that key is absent, so the two names must stay identical.
		/// </summary>
		protected CameraErrorResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			ErrorCode = info.GetInt32("ErrorCode");
		} 

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Stored before the base call, under the key that the deserialization constructor
			// reads.
			info.AddValue("ErrorCode", ErrorCode);
			base.GetObjectData(info, context);
		}
	}
}
