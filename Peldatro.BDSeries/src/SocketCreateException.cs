namespace Peldatro.BDSeries
{
    using System;
    using System.Runtime.Serialization;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    /// <summary>
    /// Не удалось создать прослушиватель  с адресом {0} и портом {1}.
    /// </summary>
    /// <remarks>
    /// Используется BaseApplicationException.
    /// </remarks>
    [Serializable]
    public class SocketCreateException : BaseApplicationException
    {
        /// <summary>
        /// Create exception
        /// </summary>
        /// <param name="ip">IP address</param>
        /// <param name="port">IP port</param>
        public SocketCreateException(string ip, int port)
            : base(string.Format(ErrorMessages.ListenerCreateException, ip, port))
        {
        }

        /// <summary>
        /// Initializes a new instance of the SocketCreateException class.
        /// </summary>
        /// <param name="ip">IP address</param>
        /// <param name="port">IP port</param>
        /// <param name="inner">Inner exception.</param>
        public SocketCreateException(string ip, int port, Exception inner)
            : base(string.Format(ErrorMessages.ListenerCreateException, ip, port), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SocketCreateException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected SocketCreateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
