/*
 * Exception for a failed open of a file on remote storage, in two forms that differ only in
 * whether an error code is part of the message. Both forms are tagged LogError.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее пр открытии файла на удаленном хранилище
	/// </summary>
	[Serializable()]
	public class RemoteFileOpeningException : DifferentPublishException
    {
        /// <summary>
        /// Builds the message from cameraIP, fileName and err.ToString(), in that order. The inner
        /// cause is optional.
        /// </summary>
        public RemoteFileOpeningException(string cameraIP, string fileName, HHERR_CODE err, Exception inner = null)
            : base(string.Format(ErrorMessages.RemoteFileOpeningException, cameraIP, fileName, err.ToString()), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Taken when no code is passed. The NoCode template receives just two arguments, so it can
        /// only use slots 0 and 1.
        /// </summary>
        public RemoteFileOpeningException(string cameraIP, string fileName, Exception inner = null)
            : base(string.Format(ErrorMessages.RemoteFileOpeningExceptionNoCode, cameraIP, fileName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected RemoteFileOpeningException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
