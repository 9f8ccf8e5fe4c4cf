/*
 * Reports that copying or deleting a temporary file timed out for a given frame source type; it
 * has no inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class TmpFileCopyDeleteTimeoutException : DifferentPublishException
  {
    /// <summary>
    /// Uses the same argument order as TmpFileCopyDeleteException: file name as {0}, frame source
    /// type as {1}.
    /// </summary>
    public TmpFileCopyDeleteTimeoutException(string fileName, string frameSourceType)
      : base(string.Format(ErrorMessages.TmpFileCopyDeleteTimeoutException, fileName, frameSourceType))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected TmpFileCopyDeleteTimeoutException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
