/*
 * Exception types for failures in creating or starting video sources, reading stream data, unknown
 * video formats and connection limits. Each one fills a localized format string from ErrorMessages
 * with the device address, and mostly the channel, taken from the ConString, then hands the
 * message and any inner exception to BaseApplicationException. The [Serializable] attribute and
 * the protected SerializationInfo constructors let these exceptions be rebuilt after
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.WebSourceView
{
	[Serializable]
	public class RtspSourceCreateException : BaseApplicationException
	{
		/// <summary>
		/// conString may be null: the ?. operators then pass null arguments, which string.Format
		/// writes as empty text, so the message is still built.
		/// </summary>
		public RtspSourceCreateException(ConString conString, int rtspPort, string source, Exception inner = null)
			: base(string.Format(ErrorMessages.RtspSourceCreateException, conString?.ip, rtspPort, source), inner) { }
		protected RtspSourceCreateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class RtspSourceStartException : BaseApplicationException
	{
		/// <summary>
		/// ip is the first format argument and channel the second, so the resource string's
		/// placeholders must keep that order.
		/// </summary>
		public RtspSourceStartException(ConString conString, Exception inner)
			: base(string.Format(ErrorMessages.RtspSourceStartException, conString?.ip, conString?.channel), inner) { }
		protected RtspSourceStartException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class HttpSourceCreateException : BaseApplicationException
	{
		public HttpSourceCreateException(ConString conString, Exception inner)
			: base(string.Format(ErrorMessages.HttpSourceCreateException, conString?.ip, conString?.channel), inner) { }
		protected HttpSourceCreateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class SetVideoFrameTypeException : BaseApplicationException
	{
		public SetVideoFrameTypeException(ConString conString, Exception inner)
			: base(string.Format(ErrorMessages.SetVideoFrameTypeException, conString?.ip, conString?.channel), inner) { }
		protected SetVideoFrameTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class VideoExtraDataGetException : BaseApplicationException
	{
		/// <summary>
		/// dataName comes before ip and channel here, so this resource string numbers its
		/// placeholders differently from the other types.
		/// </summary>
		public VideoExtraDataGetException(string dataName, ConString conString, Exception inner)
			: base(string.Format(ErrorMessages.VideoExtraDataGetException, dataName, conString?.ip, conString?.channel), inner) { }
		protected VideoExtraDataGetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class UnknownStreamVideoFormatException : BaseApplicationException
	{
		public UnknownStreamVideoFormatException(ConString conString)
			: base(string.Format(ErrorMessages.UnknownStreamVideoFormatException, conString?.ip, conString?.channel)) { }
		protected UnknownStreamVideoFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class ConnectionLimitException : BaseApplicationException
	{
		/// <summary>
		/// Takes a bare ip instead of a ConString, so the message carries no channel.
		/// </summary>
		public ConnectionLimitException(string ip)
			: base(string.Format(ErrorMessages.ConnectionLimitException, ip)) { }
		protected ConnectionLimitException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
