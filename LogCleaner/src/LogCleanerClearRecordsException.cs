/*
 * Exception published when a log cleanup run fails; it wraps the original error with a message
 * taken from the ErrorMessages resources.
 */
using System;

using System.Runtime.Serialization;


using Peldatro.DifferentPublishExceptions;

namespace LogCleaner
{
    [Serializable]
    public class LogCleanerClearRecordsException : DifferentPublishException
    {
        /// <summary>
        /// The caller's detail text is formatted into the longer resource message before it reaches
        /// the base class.
        /// </summary>
        public LogCleanerClearRecordsException(string message, Exception inner) : base(String.Format(Peldatro.ExceptionHandling.ErrorMessages.LogCleanerClearRecordsExceptionWithAdditionalMessage, message), inner)
        {

        }

        public LogCleanerClearRecordsException(Exception inner)
            : base(Peldatro.ExceptionHandling.ErrorMessages.LogCleanerClearRecordsException, inner)
        {
        }

        protected LogCleanerClearRecordsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
