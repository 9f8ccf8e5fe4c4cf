namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Peldatro.DifferentPublishExceptions;

	/// <summary>
	/// Не удалось установить приём широковещательных запросов на порту {0}. Возможно, на этом порту уже работает другое приложение. Причина: {1}.
	/// </summary>
	/// <remarks>
	/// Используется DifferentPublishException.
	/// </remarks>
	[Serializable]
    public class BindAsyncFindListenerException : DifferentPublishException
    {
        /// <summary>
        /// Initializes a new instance of the BindAsyncFindListenerException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="seachRecivePort">Порт, на котором достигнут предел.</param>
        public BindAsyncFindListenerException(int seachRecivePort)
            : base(string.Format(ErrorMessages.BindAsyncFindListenerException, seachRecivePort))
        {
        }

        /// <summary>
        /// Initializes a new instance of the BindAsyncFindListenerException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="inner">Inner exception.</param>
        public BindAsyncFindListenerException(int seachRecivePort, Exception inner)
            : base(string.Format(ErrorMessages.BindAsyncFindListenerException, seachRecivePort), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the BindAsyncFindListenerException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected BindAsyncFindListenerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
