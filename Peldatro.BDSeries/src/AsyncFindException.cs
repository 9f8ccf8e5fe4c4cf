/*
 * Exception raised for a failure of the asynchronous find, carrying the localized
 * AsyncFindException text as its message and wrapping the causing exception. The inner-exception
 * constructor also sets the base class's publish variant. The serialization constructor leaves
 * restoring state to the base.
 */
namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Peldatro.DifferentPublishExceptions;

	/// <summary>
	/// Ошибка функции "Asynch Find".
	/// </summary>
	/// <remarks>
	/// Используется DifferentPublishException.
	/// </remarks>
	[Serializable]
    public class AsyncFindException : DifferentPublishException
    {
        /// <summary>
        /// Constructor of AsyncFindException.
        /// </summary>
        /// <param name="inner">Inner exception.</param>
        public AsyncFindException(Exception inner)
            : base(ErrorMessages.AsyncFindException, inner)
        {
            // Selects the SendInfo publish variant of the base class; only this constructor sets
            // it, after the base has stored message and inner exception.
            this.publishVariant = PublishVariants.SendInfo;
        }

        /// <summary>
        /// Initializes a new instance of the AsyncFindException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected AsyncFindException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
