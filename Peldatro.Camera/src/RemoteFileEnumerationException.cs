/*
 * Exception for a failed lookup of one file on remote storage. It is only ever built around an
 * inner exception and is tagged LogError.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение при поиске файла на удаленном хранилище
    /// </summary>
    [Serializable()]
    public class RemoteFileEnumerationException : DifferentPublishException
    {
        /// <summary>
        /// Unlike most sibling types, this constructor accepts a null conParams: the ip slot then
        /// reads "---" instead of throwing. fileName takes slot 0 and the ip takes slot 1.
        /// </summary>
        public RemoteFileEnumerationException(string fileName, ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.RemoteFileEnumerationException, fileName, conParams != null ? conParams.ip : "---"), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected RemoteFileEnumerationException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
