/*
 * Exception for a failure while handling one audio frame received from the camera.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее в момент обработки полученного с камеры аудио кадра
    /// </summary>
    [Serializable()]
    public class TalkRawFrameReceivedException : DifferentPublishException
    {
        /// <summary>
        /// It always wraps the cause and tags itself LogError. objectName is the single format
        /// argument.
        /// </summary>
        public TalkRawFrameReceivedException(string objectName, Exception inner)
            : base(string.Format(ErrorMessages.TalkRawFrameReceivedException, objectName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected TalkRawFrameReceivedException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    }
}
