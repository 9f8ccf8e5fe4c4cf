/*
 * Exception for a failed close of a file on remote storage. The message names the camera, the file
 * and the device error code, and both public constructors tag it LogError.
 */
using System;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее в случае неудачного закрытия удаленного файла
    /// </summary>
    [Serializable()]
    public class RemoteFileCloseException : DifferentPublishException
    {
       
        /// <summary>
        /// err is turned into text with ToString and goes into slot 2, after cameraIP and fileName.
        /// The overload with inner builds the same message and only adds the cause.
        /// </summary>
        public RemoteFileCloseException(string cameraIP, string fileName, HHERR_CODE err)
            : base(string.Format(ErrorMessages.RemoteFileCloseException, cameraIP, fileName, err.ToString()))
        {
            this.publishVariant = PublishVariants.LogError;
        }

        public RemoteFileCloseException(string cameraIP, string fileName, HHERR_CODE err, Exception inner)
            : base(string.Format(ErrorMessages.RemoteFileCloseException, cameraIP, fileName, err.ToString()), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Deserialization goes straight to the base and does not assign publishVariant here.
        /// </summary>
        protected RemoteFileCloseException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
