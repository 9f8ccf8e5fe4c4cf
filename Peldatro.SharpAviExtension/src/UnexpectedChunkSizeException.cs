using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Исключение о непредполагаемом размере раздела avi-файла.
    /// </summary>
    [Serializable]
    public class UnexpectedChunkSizeException : DifferentPublishException
    {
        /// <summary>
        /// Исключение о непредполагаемом размере раздела avi-файла.
        /// </summary>
        /// <param name="chunkName">Имя раздела.</param>
        /// <param name="actualSize">Актуальное значение размера раздела.</param>
        /// <param name="expectedSize">Ожидаемый размер раздела.</param>
        public UnexpectedChunkSizeException(string chunkName,
            int actualSize,
            int expectedSize)
            : base(string.Format(ErrorMessages.UnexpectedChunkSizeException,
                chunkName,
                actualSize,
                expectedSize))
        {
            // Published as FinishTask. The arguments fill {0} chunk name, {1} actual size and {2}
            // expected size; keep this order in step with the resource string.
            publishVariant = PublishVariants.FinishTask;
        }
        /// <summary>
        /// Конструктор исключения.
        /// </summary>
        /// <param name="info">Информация о сериализированном объекте.</param>
        /// <param name="context">Контекст экземпляра.</param>
        protected UnexpectedChunkSizeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
