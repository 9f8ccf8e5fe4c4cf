/*
 * Exception for a two-way audio session whose time ran out.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае истечения времени сеанса двусторонней связи
	/// </summary>
	[Serializable()]
	public class TalkTimedOutException : BaseApplicationException
	{
		/// <summary>
		/// The message uses the ip in slot 0 and timeoutMS in slot 1. There is no overload with a
		/// cause.
		/// </summary>
		public TalkTimedOutException(ConString connParams, int timeoutMS) : base( string.Format(ErrorMessages.TalkTimedOutException, connParams.ip, timeoutMS))
		{
		}

		protected TalkTimedOutException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
