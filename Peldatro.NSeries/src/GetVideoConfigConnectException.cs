using System;

using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.NSeries
{
	/// <summary>
	/// Сообщает о неудачном подключении а целью получения данных о видеопотоке
	/// </summary>
	[Serializable()]
	public class GetVideoConfigConnectException : DifferentPublishException
	{
		/// <summary>
		/// Serialization constructor used when the exception is deserialized.
		/// </summary>
		public GetVideoConfigConnectException(VideoSource.ConString conString, Exception inner)
			: base(string.Format(ErrorMessages.GetVideoConfigConnectException, conString.ip), inner)
		{ }

		protected GetVideoConfigConnectException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
