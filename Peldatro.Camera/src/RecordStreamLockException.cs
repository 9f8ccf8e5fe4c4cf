/*
 * Exception reporting a locked recording stream, with the file name placed into the message
 * template. Unlike the DifferentPublishException types, it carries no publish variant.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае блокирования потока записи
	/// </summary>
	[Serializable()]
	public class RecordStreamLockException : BaseApplicationException
	{
		/// <summary>
		/// fileName is format argument 0. A null name leaves that slot empty; it does not fail.
		/// </summary>
		public RecordStreamLockException(string fileName)
			: base(string.Format(ErrorMessages.RecordStreamLockException, fileName))
		{
		}

		public RecordStreamLockException(string fileName, Exception inner)
			: base(string.Format(ErrorMessages.RecordStreamLockException, fileName), inner)
		{
		}

		protected RecordStreamLockException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
