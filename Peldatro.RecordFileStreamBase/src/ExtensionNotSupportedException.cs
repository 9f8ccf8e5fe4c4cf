/*
 * Reports that a class does not support a file extension; the class name fills {0} and the
 * extension fills {1}.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
    [Serializable]
    public class ExtensionNotSupportedException : DifferentPublishException
    {
        /// <summary>
        /// Takes no inner exception, so it reports a condition found directly rather than wrapping
        /// another error.
        /// </summary>
        public ExtensionNotSupportedException(string className, string extension)
          : base(string.Format(ErrorMessages.ExtensionNotSupportedException, className, extension))
        {
            this.publishVariant = PublishVariants.WriteExceptionEventLog;
        }

        #region Serializable

        protected ExtensionNotSupportedException(SerializationInfo info, StreamingContext context)
          : base(info, context) { }

        #endregion
    }
}
