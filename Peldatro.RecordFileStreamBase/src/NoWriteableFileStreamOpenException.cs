/*
 * Raised when no writeable file stream is open for the named file; it wraps nothing and carries
 * only the file name.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class NoWriteableFileStreamOpenException : DifferentPublishException
  {
    public NoWriteableFileStreamOpenException(string fileName)
      : base(string.Format(ErrorMessages.NoWriteableFileStreamOpenException, fileName))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    /// <summary>
    /// Rebuilds the exception from serialized data so it can cross serialization boundaries intact.
    /// </summary>
    protected NoWriteableFileStreamOpenException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
