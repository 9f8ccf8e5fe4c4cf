/*
 * Exception for a failure while restoring from a repository, with the camera ip in the message and
 * no publish variant, since it derives from BaseApplicationException.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае ошибки при восстановлении из хранилища
	/// </summary>
	[Serializable()]
	public class RestoringFromRepositoryException : BaseApplicationException
	{

		/// <summary>
		/// connParams is dereferenced while the message is built, so a null argument fails with
		/// NullReferenceException before the base constructor runs.
		/// </summary>
		public RestoringFromRepositoryException(ConString connParams) : base(string.Format(ErrorMessages.RestoringFromRepositoryException, connParams.ip))
		{
		}

		public RestoringFromRepositoryException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.RestoringFromRepositoryException, connParams.ip), inner)
		{
		}

		protected RestoringFromRepositoryException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
