/*
 * Exception for a failed write of data into an archive file, with the file name in the message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неудачной записи данных в фаил архива
	/// </summary>
	[Serializable()]
	public class VideoFileWriteException : BaseApplicationException
	{
		/// <summary>
		/// fileName is the only format argument. The second constructor adds a cause while keeping
		/// the message.
		/// </summary>
		public VideoFileWriteException(string fileName) : base(string.Format(ErrorMessages.VideoFileWriteException, fileName))
		{
		}

		public VideoFileWriteException(string fileName, Exception inner) : base(string.Format(ErrorMessages.VideoFileWriteException, fileName), inner)
		{
		}

		protected VideoFileWriteException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
