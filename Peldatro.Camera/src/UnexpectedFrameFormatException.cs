/*
 * Exception for a frame whose format is not the one expected. It carries no details about the
 * frame.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неожиданного формата фрейма
	/// </summary>
	[Serializable()]
	public class UnexpectedFrameFormatException : BaseApplicationException
	{
		/// <summary>
		/// Passes the resource text through as the message without string.Format, so no arguments
		/// are filled and braces in the text stay literal.
		/// </summary>
		public UnexpectedFrameFormatException() : base(ErrorMessages.UnexpectedFrameFormatException)
		{
		}

		public UnexpectedFrameFormatException(Exception inner) : base(ErrorMessages.UnexpectedFrameFormatException, inner)
		{
		}

		protected UnexpectedFrameFormatException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
