/*
 * Exception for a failed read of a file on remote storage. It has the same pair of forms as the
 * open and frame-read exceptions, with and without a device error code, and both are tagged
 * LogError.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее при чтении файла на удаленном хранилище
    /// </summary>
    [Serializable()]
    public class RemoteFileReadException : DifferentPublishException
    {
        /// <summary>
        /// Slots are camera ip, file name, then the error code as text. Passing inner is optional
        /// and does not change the message.
        /// </summary>
        public RemoteFileReadException(string cameraIP, string fileName, HHERR_CODE err, Exception inner = null)
            : base(string.Format(ErrorMessages.RemoteFileReadException, cameraIP, fileName, err.ToString()), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Overload for failures without a code. It formats only two arguments into the
        /// RemoteFileReadExceptionNoCode template.
        /// </summary>
        public RemoteFileReadException(string cameraIP, string fileName, Exception inner = null)
            : base(string.Format(ErrorMessages.RemoteFileReadExceptionNoCode, cameraIP, fileName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected RemoteFileReadException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
