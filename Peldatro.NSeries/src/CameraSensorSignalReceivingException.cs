/*
 * Defines a serializable application exception for failed camera sensor signal reception, keeping
 * the original failure as the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.NSeries
{
    [Serializable]
    public class CameraSensorSignalReceivingException : BaseApplicationException
    {
        /// <summary>
        /// The message template receives conString.ip, so conString must be non-null when this
        /// constructor runs.
        /// </summary>
        public CameraSensorSignalReceivingException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.CameraSensorSignalReceivingException, conString.ip), inner)
        {
        }

        protected CameraSensorSignalReceivingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
