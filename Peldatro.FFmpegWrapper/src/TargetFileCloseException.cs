using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// The exception is used to indicate errors in closing the target file
    /// </summary>
    [Serializable]
    public class TargetFileCloseException : DifferentPublishException
    {
        /// <summary>
        /// A constructor for throwing an exception without an inner subsystem exception
        /// </summary>
        /// <param name="fileName">Target file name</param>
        /// <param name="function">Function name</param>
        public TargetFileCloseException(string fileName, string function) 
            : base(string.Format(ErrorMessages.TargetFileCloseException, fileName, function)) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// A constructor for throwing an exception with an inner exception of a subsystem
        /// </summary>
        /// <param name="fileName">Target file name</param>
        /// <param name="function">Function name</param>
        /// <param name="inner">Inner exception of subsystems</param>
        public TargetFileCloseException(string fileName, string function, Exception inner)
            : base(string.Format(ErrorMessages.TargetFileCloseException, fileName, function), inner) => publishVariant = PublishVariants.onlyOnce;
        protected TargetFileCloseException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
