/*
 * Defines a serializable exception whose message is the
 * ErrorMessages.AudioFormatsDenotationException text formatted with the connection's ip, with or
 * without a wrapped inner exception.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class AudioFormatsDenotationException : BaseApplicationException 
{
        public AudioFormatsDenotationException(ConString connectionParams) : base(String.Format(ErrorMessages.AudioFormatsDenotationException, connectionParams.ip)) { }

        public AudioFormatsDenotationException(ConString connectionParams, Exception inner) : base(String.Format(ErrorMessages.AudioFormatsDenotationException, connectionParams.ip), inner) { }

        /// <summary>
        /// Called by the serialization runtime to rebuild the exception from stored data, which the
        /// Serializable attribute needs.
        /// </summary>
        protected AudioFormatsDenotationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
