/*
 * Exception raised on an attempt to download a file that has already been downloaded.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае попытки скачать уже скачанный файл
	/// </summary>
	[Serializable()]
	public class TargetFileDuplicationException : BaseApplicationException
	{
		/// <summary>
		/// fileName is the single format argument. The second constructor adds a cause but keeps
		/// the same message.
		/// </summary>
		public TargetFileDuplicationException(string fileName)
		  : base(string.Format(ErrorMessages.TargetFileDuplicationException, fileName))
		{
		}

		public TargetFileDuplicationException(string fileName, Exception inner)
		  : base(string.Format(ErrorMessages.TargetFileDuplicationException, fileName), inner)
		{
		}

		protected TargetFileDuplicationException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
