using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Исключение используется для описания ошибок, связанных с работой типа <see cref="VideoEncoder"/>
    /// </summary>
    [Serializable]
    public class VideoEncoderDisposeException : DifferentPublishException
    {
        /// <summary>
        /// Конструктор без внутреннего исключения
        /// </summary>
        /// <param name="resource">Наименование ресурса</param>
        public VideoEncoderDisposeException(string resource)
                    : base(string.Format(ErrorMessages.VideoEncoderDisposeException, resource)) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// Конструктор с внутренним исключением
        /// </summary>
        /// <param name="resource">Наименование ресурса</param>
        /// <param name="inner">Исключение подсистем</param>
        public VideoEncoderDisposeException(string resource, Exception inner)
            : base(string.Format(ErrorMessages.VideoEncoderDisposeException, resource), inner) => publishVariant = PublishVariants.onlyOnce;
        protected VideoEncoderDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
