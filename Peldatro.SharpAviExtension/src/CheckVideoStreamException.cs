using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Исключение о невозможности проверить видеопоток.
    /// </summary>
    [Serializable]
    public class CheckVideoStreamException : DifferentPublishException
    {
        /// <summary>
        /// Исключение о невозможности проверить видеопоток.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        public CheckVideoStreamException(string fileName)
            : base(string.Format(ErrorMessages.CheckVideoStreamException,
              fileName))
        {
            // An error built here is published as FinishTask. The file name fills placeholder {0}
            // of the resource string.
            publishVariant = PublishVariants.FinishTask;
        }
        /// <summary>
        /// Конструктор исключения.
        /// </summary>
        /// <param name="info">Информация о сериализированном объекте.</param>
        /// <param name="context">Контекст экземпляра.</param>
        protected CheckVideoStreamException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
