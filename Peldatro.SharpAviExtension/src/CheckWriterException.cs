using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Исключение об ошибках проверки avi-файла.
    /// </summary>
    [Serializable]
    public class CheckWriterException : DifferentPublishException
    {
        /// <summary>
        /// Исключение об ошибках проверки avi-файла.
        /// </summary>
        public CheckWriterException()
            : base(string.Format(ErrorMessages.CheckWriterException))
        {
            // Published as FinishTask. The resource string has no placeholders, so no arguments
            // are passed.
            publishVariant = PublishVariants.FinishTask;
        }
        /// <summary>
        /// Конструктор исключения.
        /// </summary>
        /// <param name="info">Информация о сериализированном объекте.</param>
        /// <param name="context">Контекст экземпляра.</param>
        protected CheckWriterException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
