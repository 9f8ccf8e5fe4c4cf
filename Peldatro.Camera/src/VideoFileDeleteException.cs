/*
 * Exception for a failed deletion of an archive file, with the file name in the message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неудачного удаления файла архива
	/// </summary>
	[Serializable()]
	public class VideoFileDeleteException : BaseApplicationException
	{
		/// <summary>
		/// fileName fills slot 0. The overload with inner keeps the same message and attaches the
		/// cause.
		/// </summary>
		public VideoFileDeleteException(string fileName) : base(string.Format(ErrorMessages.VideoFileDeleteException, fileName))
		{
		}

		public VideoFileDeleteException(string fileName, Exception inner) : base(string.Format(ErrorMessages.VideoFileDeleteException, fileName), inner)
		{
		}

		protected VideoFileDeleteException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
