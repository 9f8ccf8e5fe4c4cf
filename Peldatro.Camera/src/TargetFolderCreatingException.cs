/*
 * Exception for a failure to create the target folder.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее при ошибке создания целевой папки
	/// </summary>
	[Serializable()]
	public class TargetFolderCreatingException : BaseApplicationException
	{
		/// <summary>
		/// The parameter order differs from the slot order: folderName goes into slot 0 and the
		/// camera ip into slot 1, even though connParams comes first in the signature.
		/// </summary>
		public TargetFolderCreatingException(ConString connParams, string folderName) : base(string.Format(ErrorMessages.TargetFolderCreatingException, folderName, connParams.ip))
		{
		}

        public TargetFolderCreatingException(ConString connParams, string folderName, Exception inner) : base(string.Format(ErrorMessages.TargetFolderCreatingException, folderName, connParams.ip), inner)
		{
		}

		protected TargetFolderCreatingException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
