/*
 * Exception for a failed stop of two-way audio triggered by a timer.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее при попытке закрытия процесса обработки двухсторонней связи по таймеру
	/// </summary>
	[Serializable()]
	public class TalkStopByTimeoutException : BaseApplicationException
	{
		/// <summary>
		/// The ip fills slot 0 and timeoutMS fills slot 1 as a plain integer, so 5000 prints as
		/// 5000. A cause is mandatory.
		/// </summary>
		public TalkStopByTimeoutException(ConString connParams, int timeoutMS, Exception inner) : base(string.Format(ErrorMessages.TalkStopByTimeoutException, connParams.ip, timeoutMS), inner)
		{
		}

		protected TalkStopByTimeoutException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
