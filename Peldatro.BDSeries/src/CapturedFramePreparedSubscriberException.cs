namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Peldatro.DifferentPublishExceptions;

	/// <summary>
	/// Ошибка метода "CapturedFramePrepared".
	/// </summary>
	/// <remarks>
	/// Используется DifferentPublishException.
	/// </remarks>
	[Serializable]
    public class CapturedFramePreparedSubscriberException : DifferentPublishException
    {
        /// <summary>
        /// Initializes a new instance of the CapturedFramePreparedSubscriberException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected CapturedFramePreparedSubscriberException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
