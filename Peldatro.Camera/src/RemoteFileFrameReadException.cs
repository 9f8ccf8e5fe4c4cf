/*
 * Exception for a failed frame read from a file on remote storage. One constructor is for reads
 * where the device returned an error code and one for reads where it did not; each picks its own
 * template and sets LogError.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее при чтении кадра из файла на удаленном хранилище
    /// </summary>
    [Serializable()]
    public class RemoteFileFrameReadException : DifferentPublishException
    {
        /// <summary>
        /// The code is rendered with ToString into slot 2, after cameraIP and fileName. inner
        /// defaults to null, so the cause is optional.
        /// </summary>
        public RemoteFileFrameReadException(string cameraIP, string fileName, HHERR_CODE err, Exception inner = null)
            : base(string.Format(ErrorMessages.RemoteFileFrameReadException, cameraIP, fileName, err.ToString()), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Uses the NoCode template with only the camera ip and the file name. That template must
        /// not reference a third slot, or string.Format throws FormatException.
        /// </summary>
        public RemoteFileFrameReadException(string cameraIP, string fileName, Exception inner = null)
            : base(string.Format(ErrorMessages.RemoteFileFrameReadExceptionNoCode, cameraIP, fileName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected RemoteFileFrameReadException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
