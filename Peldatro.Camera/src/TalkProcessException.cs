/*
 * Exception for a failure while two-way audio is running. It derives from BaseApplicationException
 * and carries no publish variant.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее во время работы двухсторонней связи
	/// </summary>
	[Serializable()]
	public class TalkProcessException : BaseApplicationException
	{
		/// <summary>
		/// The camera ip is the only format argument, and connParams must not be null.
		/// </summary>
		public TalkProcessException(ConString connParams) : base(string.Format(ErrorMessages.TalkProcessException, connParams.ip))
		{
		}

		public TalkProcessException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.TalkProcessException, connParams.ip), inner)
		{
		}

		protected TalkProcessException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
