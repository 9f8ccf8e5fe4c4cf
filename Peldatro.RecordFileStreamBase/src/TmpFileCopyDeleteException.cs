/*
 * Wraps an error raised while copying or deleting a temporary file, naming the file and the frame
 * source type.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class TmpFileCopyDeleteException : DifferentPublishException
  {
    /// <summary>
    /// fileName is {0} and frameSourceType is {1}; frameSourceType is taken as a string, so callers
    /// pass its text form.
    /// </summary>
    public TmpFileCopyDeleteException(string fileName, string frameSourceType, Exception inner)
      : base(string.Format(ErrorMessages.TmpFileCopyDeleteException, fileName, frameSourceType), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected TmpFileCopyDeleteException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
