using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Исключение о невозможности проверить аудиопоток.
    /// </summary>
    [Serializable]
    public class CheckAudioStreamException : DifferentPublishException
    {
        /// <summary>
        /// Исключение о невозможности проверить аудиопоток.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <param name="streamId">Идентификатор аудиопотока.</param>
        public CheckAudioStreamException(string fileName,
            int streamId)
            : base(string.Format(ErrorMessages.CheckAudioStreamException,
              streamId,
              fileName))
        {
            // An error built here is published as FinishTask. The stream id is placeholder {0} and
            // the file name is {1}, as in the resource string.
            publishVariant = PublishVariants.FinishTask;
        }
        /// <summary>
        /// Конструктор исключения.
        /// </summary>
        /// <param name="info">Информация о сериализированном объекте.</param>
        /// <param name="context">Контекст экземпляра.</param>
        protected CheckAudioStreamException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
