/*
 * Exception for a socket that could not be set up. Its message is the SocketCreateException
 * resource text formatted with the IP address and port, and it can wrap the underlying error.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.mDNS
{
    [Serializable()]
    public class SocketCreateException : BaseApplicationException
    {
        public SocketCreateException(string ip, int port) : base(string.Format(ErrorMessages.SocketCreateException,ip,port))
        {
        }

        /// <summary>
        /// Keeps the causing exception as the inner exception.
        /// </summary>
        public SocketCreateException(string ip, int port,Exception inner) : base(string.Format(ErrorMessages.SocketCreateException, ip, port),inner)
        {
        }

        //Внутренний конструктор класса Exception - нужен для сериализации 
        protected SocketCreateException(System.Runtime.Serialization.SerializationInfo info,
                                System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
