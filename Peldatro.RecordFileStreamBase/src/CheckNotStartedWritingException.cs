/*
 * Raised when a writing-state check on a file fails; the message holds only the file name as {0}.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckNotStartedWritingException : DifferentPublishException
  {
    public CheckNotStartedWritingException(string fileName)
      : base(string.Format(ErrorMessages.CheckNotStartedWritingException, fileName))
    {
      // Set in the constructor body because publishVariant is a field inherited from
      // DifferentPublishException, not a constructor argument.
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected CheckNotStartedWritingException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
