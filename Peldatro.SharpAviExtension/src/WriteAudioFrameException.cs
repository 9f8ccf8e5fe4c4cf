using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Исключение о не получении записи аудиокадра в файл.
    /// </summary>
    [Serializable]
    public class WriteAudioFrameException : DifferentPublishException
    {
        /// <summary>
        /// Исключение о не получении записи аудиокадра в файл.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <param name="streamId">Идентификатор аудиопотока.</param>
        public WriteAudioFrameException(string fileName,
            int streamId,
            Exception inner)
            : base(string.Format(ErrorMessages.WriteAudioFrameException,
              fileName,
              streamId),
              inner)
        {
            // Published as FinishTask, keeping the inner exception. The file name is {0} and the
            // stream id is {1}; this order differs from CheckAudioStreamException.
            publishVariant = PublishVariants.FinishTask;
        }
        /// <summary>
        /// Конструктор исключения.
        /// </summary>
        /// <param name="info">Информация о сериализированном объекте.</param>
        /// <param name="context">Контекст экземпляра.</param>
        protected WriteAudioFrameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
