namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Microsoft.ApplicationBlocks.ExceptionManagement;

	/// <summary>
	/// При поиске устройств произошла ошибка. 
	///
	///Обратитесь к системному администратору.
	/// </summary>
	/// <remarks>
	/// Используется BaseApplicationException.
	/// </remarks>
	[Serializable]
    public class DeviceFindException : BaseApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the DeviceFindException class.
        /// </summary>
        public DeviceFindException()
            : base(ErrorMessages.DeviceFindException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceFindException class.
        /// </summary>
        /// <param name="inner">Inner exception.</param>
        public DeviceFindException(Exception inner)
            : base(ErrorMessages.DeviceFindException, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceFindException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected DeviceFindException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
