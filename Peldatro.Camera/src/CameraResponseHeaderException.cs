using System;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Ответ камеры не содержит нужного заголовка (или содержит неверный)
	/// </summary>
	[Serializable]
	public class CameraResponseHeaderException : CameraResponseException
	{
		public CameraResponseHeaderException(ConString conString, string header) : base(conString, ": " + header)
		{
		}

		protected CameraResponseHeaderException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
