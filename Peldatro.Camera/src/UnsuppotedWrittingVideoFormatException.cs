/*
 * Exception for a video format that cannot be written into the chosen container.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неподдерживаемого для записи формата видео в контейнере
	/// </summary>
	[Serializable()]
	public class UnsuppotedWrittingVideoFormatException : BaseApplicationException
	{
		/// <summary>
		/// format fills slot 0 and container fills slot 1. Both are strings and are not checked, so
		/// nulls print as empty text.
		/// </summary>
		public UnsuppotedWrittingVideoFormatException(string format, string container) : base(string.Format(ErrorMessages.UnsuppotedWrittingVideoFormatException, format, container))
		{
		}

		public UnsuppotedWrittingVideoFormatException(string format, string container, Exception inner) : base(string.Format(ErrorMessages.UnsuppotedWrittingVideoFormatException, format, container), inner)
		{
		}

		protected UnsuppotedWrittingVideoFormatException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
