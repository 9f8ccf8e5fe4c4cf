using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Исключение используется для описания ошибок, связанных с работой типа <see cref="VideoDecoder"/>
    /// </summary>
    [Serializable]
    public class VideoDecoderDisposeException : DifferentPublishException
    {
        /// <summary>
        /// Конструктор без внутреннего исключения
        /// </summary>
        /// <param name="resource">Наименование ресурса</param>
        public VideoDecoderDisposeException(string resource)
            : base(string.Format(ErrorMessages.VideoDecoderDisposeException, resource))
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// Конструктор с внутренним исключением
        /// </summary>
        /// <param name="resource">Наименование ресурса</param>
        /// <param name="inner">Исключение подсистем</param>
        public VideoDecoderDisposeException(string resource, Exception inner)
            : base(string.Format(ErrorMessages.VideoDecoderDisposeException, resource), inner)
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        protected VideoDecoderDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
