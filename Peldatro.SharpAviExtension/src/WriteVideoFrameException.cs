using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Исключение о не получении записи видеокадра в файл.
    /// </summary>
    [Serializable]
    public class WriteVideoFrameException : DifferentPublishException
    {
        /// <summary>
        /// Исключение о не получении записи видеокадра в файл.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        public WriteVideoFrameException(string fileName, Exception inner)
            : base(string.Format(ErrorMessages.WriteVideoFrameException,
              fileName),
              inner)
        {
            // Published as FinishTask, keeping the inner exception as the cause. The file name
            // fills {0}.
            publishVariant = PublishVariants.FinishTask;
        }
        /// <summary>
        /// Конструктор исключения.
        /// </summary>
        /// <param name="info">Информация о сериализированном объекте.</param>
        /// <param name="context">Контекст экземпляра.</param>
        protected WriteVideoFrameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
