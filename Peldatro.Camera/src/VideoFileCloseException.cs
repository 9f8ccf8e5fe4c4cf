/*
 * Exception for a failed close of an archive file, with the file name in the message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неудачного закрытия файла архива
	/// </summary>
	[Serializable()]
	public class VideoFileCloseException : BaseApplicationException
	{
		/// <summary>
		/// fileName is the single format argument. The inner overload adds a cause without changing
		/// the text.
		/// </summary>
		public VideoFileCloseException(string fileName) : base(string.Format(ErrorMessages.VideoFileCloseException, fileName))
		{
		}

		public VideoFileCloseException(string fileName, Exception inner) : base(string.Format(ErrorMessages.VideoFileCloseException, fileName), inner)
		{
		}

		protected VideoFileCloseException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
