/*
 * Exceptions around finding the machine's external IP address and its network interface.
 * GetMyIPException wraps a failed lookup, GetNetworkInterfaceException names an IP whose interface
 * could not be determined, and InvalidStatusCodeRequestMyIPException reports an unsuccessful HTTP
 * status with its error text. All three are tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class GetMyIPException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="inner">Внутреннее исключение.</param>
        public GetMyIPException(Exception inner)
            : base(ErrorMessages.GetMyIPException, inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        protected GetMyIPException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }

    [Serializable]
    public class GetNetworkInterfaceException : DifferentPublishException
    {
        /// <summary>
        /// A null ip formats as an empty placeholder rather than throwing.
        /// </summary>
        public GetNetworkInterfaceException(System.Net.IPAddress ip, Exception inner)
            : base(string.Format(ErrorMessages.GetNetworkInterfaceException, ip), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        protected GetNetworkInterfaceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class InvalidStatusCodeRequestMyIPException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="statusCode">Код состояния.</param>
        /// <param name="errorText">Текст ошибки.</param>
        public InvalidStatusCodeRequestMyIPException(System.Net.HttpStatusCode statusCode, string errorText)
            : base(string.Format(ErrorMessages.InvalidStatusCodeRequestMyIPException, statusCode, errorText))
        {
            // The HttpStatusCode enum formats by name, so HttpStatusCode.NotFound gives "NotFound"
            // in {0}, with errorText in {1}. This type keeps no inner exception.
            publishVariant = PublishVariants.FilePublish;
        }

        protected InvalidStatusCodeRequestMyIPException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
