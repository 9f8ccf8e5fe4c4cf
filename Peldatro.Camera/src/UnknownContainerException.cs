/*
 * Exception for a container format that is not recognised, with the format text in the message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неизвестного формата контейнера
	/// </summary>
	[Serializable()]
	public class UnknownContainerException : BaseApplicationException
	{
		/// <summary>
		/// format is the single format argument. A null value prints as empty text instead of
		/// failing.
		/// </summary>
		public UnknownContainerException(string format) : base(string.Format(ErrorMessages.UnknownContainerException, format))
		{
		}

		public UnknownContainerException(string format, Exception inner) : base(string.Format(ErrorMessages.UnknownContainerException, format), inner)
		{
		}

		protected UnknownContainerException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
