/*
 * Exception for a failure while sending audio data to the camera.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее во время отправки аудио данных на камеру
    /// </summary>
    [Serializable()]
    public class TalkSendFrameToDeviceException : DifferentPublishException
    {
        /// <summary>
        /// It requires a cause, formats objectName into slot 0 and sets LogError, like the other
        /// Talk exceptions built on DifferentPublishException.
        /// </summary>
        public TalkSendFrameToDeviceException(string objectName, Exception inner)
            : base(string.Format(ErrorMessages.TalkSendFrameToDeviceException, objectName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected TalkSendFrameToDeviceException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    }
}
