/*
 * Raised when a check on a file's open state fails, carrying the file name and no inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckOpenException : DifferentPublishException
  {
    public CheckOpenException(string fileName)
      : base(string.Format(ErrorMessages.CheckOpenException, fileName))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    /// <summary>
    /// Restores base state only; this class adds no fields of its own to serialize.
    /// </summary>
    protected CheckOpenException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
