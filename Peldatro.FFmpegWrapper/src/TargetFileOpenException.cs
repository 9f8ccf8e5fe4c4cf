using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// A class to describe errors related to opening a target file for writing.
    /// </summary>
    [Serializable]
    public class TargetFileOpenException : DifferentPublishException
    {
        /// <summary>
        /// A constructor that doesn't require an inner exception
        /// </summary>
        /// <param name="fileName">Target filename</param>
        public TargetFileOpenException(string fileName)
                    : base(string.Format(ErrorMessages.TargetFileOpenException, fileName))
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// A constructor that does require an inner exception
        /// </summary>
        /// <param name="fileName">Target filename</param>
        /// <param name="inner">Required exception from an underlying subsystem</param>
        public TargetFileOpenException(string fileName, Exception inner)
            : base(string.Format(ErrorMessages.TargetFileOpenException, fileName), inner)
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        protected TargetFileOpenException(SerializationInfo info, StreamingContext context)
                    : base(info, context) { }
    }
}
