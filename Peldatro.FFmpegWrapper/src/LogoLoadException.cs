/*
 * Application exception for a logo that could not be loaded, naming the file through the
 * ErrorMessages template and optionally keeping the cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.FFmpegWrapper;

namespace Peldatro.FFmpegWrapper
{
    [Serializable()]
    public class LogoLoadException : BaseApplicationException
    {

        public LogoLoadException(string fileName)
            : base(string.Format(ErrorMessages.LogoLoadException, fileName))
        {
        }

        public LogoLoadException(string fileName, Exception inner)
            : base(string.Format(ErrorMessages.LogoLoadException, fileName), inner)
        {
        }

        /// <summary>
        /// Deserialization constructor required by [Serializable]; state is restored by the base
        /// class.
        /// </summary>
        protected LogoLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
