/*
 * Exception for a failed open of an archive file, reporting both the file name and its folder.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неудачного открытия файла архива
	/// </summary>
	[Serializable()]
	public class VideoFileOpenException : BaseApplicationException
	{
		/// <summary>
		/// fileName goes into slot 0 and folder into slot 1. Neither is checked, so a null prints
		/// as empty text.
		/// </summary>
		public VideoFileOpenException(string fileName, string folder) : base(string.Format(ErrorMessages.VideoFileOpenException, fileName, folder))
		{
		}

		public VideoFileOpenException(string fileName, string folder, Exception inner) : base(string.Format(ErrorMessages.VideoFileOpenException, fileName, folder), inner)
		{
		}

		protected VideoFileOpenException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
