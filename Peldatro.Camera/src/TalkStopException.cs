/*
 * Exception for a failed attempt to stop two-way audio, with the camera ip in its message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее при попытке закрытия процесса обработки двухсторонней связи
	/// </summary>
	[Serializable()]
	public class TalkStopException : BaseApplicationException
	{
		/// <summary>
		/// connParams is read at once for its ip, so it must not be null. The inner overload below
		/// keeps the cause.
		/// </summary>
		public TalkStopException(ConString connParams) : base(string.Format(ErrorMessages.TalkStopException, connParams.ip))
		{
		}

		public TalkStopException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.TalkStopException, connParams.ip), inner)
		{
		}

		protected TalkStopException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
