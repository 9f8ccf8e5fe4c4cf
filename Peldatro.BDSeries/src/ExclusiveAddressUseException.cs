/*
 * Exception for a listening port the program already uses, with the localized
 * ExclusiveAddressUseException text as its message and the cause as inner exception. The public
 * constructor switches the base class's publish variant to SendInfo. The protected one rebuilds an
 * instance from serialized data through the base constructor only.
 */
namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Peldatro.DifferentPublishExceptions;

	/// <summary>
	/// Программой уже используется прослушивание порта {0}. Невозможно использовать один и тот же порт для получения ответа.
	/// </summary>
	/// <remarks>
	/// Используется DifferentPublishException.
	/// </remarks>
	[Serializable]
    public class ExclusiveAddressUseException : DifferentPublishException
    {
        /// <summary>
        /// Initializes a new instance of the ExclusiveAddressUseException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="inner">Inner exception.</param>
        public ExclusiveAddressUseException(Exception inner)
            : base(ErrorMessages.ExclusiveAddressUseException, inner)
        {
            // Set after the base constructor has stored message and inner exception; instances
            // built from serialized data get whatever the base restores instead.
            this.publishVariant = PublishVariants.SendInfo;
        }

        /// <summary>
        /// Initializes a new instance of the ExclusiveAddressUseException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected ExclusiveAddressUseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
