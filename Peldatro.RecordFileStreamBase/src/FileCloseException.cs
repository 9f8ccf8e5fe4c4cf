/*
 * Wraps an error raised while closing a recording file, naming the file and keeping the original
 * error as InnerException.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class FileCloseException : DifferentPublishException
  {
    public FileCloseException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.FileCloseException, fileName), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    /// <summary>
    /// Deserialization constructor that restores the message and inner exception through the base
    /// class.
    /// </summary>
    protected FileCloseException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
