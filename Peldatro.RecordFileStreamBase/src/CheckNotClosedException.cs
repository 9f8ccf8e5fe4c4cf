/*
 * Raised when a state check on a file fails, with only the file name in its message and no inner
 * exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckNotClosedException : DifferentPublishException
  {
    public CheckNotClosedException(string fileName)
      : base(string.Format(ErrorMessages.CheckNotClosedException, fileName))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    /// <summary>
    /// Serialization constructor; without it a [Serializable] exception cannot be rebuilt by the
    /// formatter.
    /// </summary>
    protected CheckNotClosedException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
