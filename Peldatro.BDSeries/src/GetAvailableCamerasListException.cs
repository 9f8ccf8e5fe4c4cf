namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Microsoft.ApplicationBlocks.ExceptionManagement;

	/// <summary>
	/// Не удалось получить список доступных в сети камер.
	/// </summary>
	/// <remarks>
	/// Используется BaseApplicationException.
	/// </remarks>
	[Serializable]
    public class GetAvailableCamerasListException : BaseApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the GetAvailableCamerasListException class.
        /// </summary>
        public GetAvailableCamerasListException()
            : base(ErrorMessages.GetAvailableCamerasListException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GetAvailableCamerasListException class.
        /// </summary>
        /// <param name="inner">Inner exception.</param>
        public GetAvailableCamerasListException(Exception inner)
            : base(ErrorMessages.GetAvailableCamerasListException, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GetAvailableCamerasListException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected GetAvailableCamerasListException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
