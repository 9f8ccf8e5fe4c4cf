/*
 * Application exception for a format guess that timed out, with the codec name placed into the
 * ErrorMessages template and an optional cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable()]
    public class GuessFormatTimeoutException : BaseApplicationException
    {

        /// <summary>
        /// string.Format puts codec into the template; a null codec becomes empty text.
        /// </summary>
        public GuessFormatTimeoutException(string codec)
            : base(string.Format(ErrorMessages.GuessFormatTimeoutException, codec))
        {
        }

        public GuessFormatTimeoutException(string codec, Exception inner)
            : base(string.Format(ErrorMessages.GuessFormatTimeoutException, codec), inner)
        {
        }

        protected GuessFormatTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
