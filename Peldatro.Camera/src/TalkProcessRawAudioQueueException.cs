/*
 * Exception for a failure while processing the queue of audio data received from the camera,
 * always wrapping the cause.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее во время процесса обработки очереди аудио данных, полученных с камеры
    /// </summary>
    [Serializable()]
    public class TalkProcessRawAudioQueueException : DifferentPublishException
    {
        /// <summary>
        /// objectName fills slot 0 of the template, and LogError is set for the base publisher.
        /// </summary>
        public TalkProcessRawAudioQueueException(string objectName, Exception inner)
            : base(string.Format(ErrorMessages.TalkProcessRawAudioQueueException, objectName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected TalkProcessRawAudioQueueException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    }
}
