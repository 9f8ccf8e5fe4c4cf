/*
 * Exception for a video stream that delivers no frames, with the camera's IP filled into the
 * localized message template. Both public constructors check connParams and its ip field for null
 * and substitute an empty string, so a missing address never stops the message from being built.
 * Both then pick the SendInfo publish variant, and one also keeps the cause. The serialization
 * constructor restores state through the base only.
 */
namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Peldatro.DifferentPublishExceptions;
	using VideoSource;

	/// <summary>
	/// По каким-то причинам видеопоток  не идет .. Проверьте правильность IP адреса, возможно на выходе потерялся пакет или вы используйте не правильную аутентификацию ( Добавьте логин/пароль ).
	///{0}.
	/// </summary>
	/// <remarks>
	/// Используется DifferentPublishException.
	/// </remarks>
	[Serializable]
    public class FrameReceivingException : DifferentPublishException
    {
        /// <summary>
        /// Initializes a new instance of the FrameReceivingException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="connParams">Адрес камеры</param>
		public FrameReceivingException(ConString connParams)
            : base(string.Format(ErrorMessages.FrameReceivingException, (connParams != null && connParams.ip != null) ? connParams.ip : string.Empty))
        {
            // Set after the base constructor has stored the formatted message, so this instance
            // takes the SendInfo publishing path.
            this.publishVariant = PublishVariants.SendInfo;
        }

        /// <summary>
        /// Initializes a new instance of the FrameReceivingException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="connParams">Адрес камеры</param>
        /// <param name="inner">Inner exception.</param>
		public FrameReceivingException(ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.FrameReceivingException, (connParams != null && connParams.ip != null) ? connParams.ip : string.Empty), inner)
        {
            // Same variant as the one-argument constructor, so wrapping a cause does not change
            // how the exception is published.
            this.publishVariant = PublishVariants.SendInfo;
        }

        /// <summary>
        /// Initializes a new instance of the FrameReceivingException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected FrameReceivingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
