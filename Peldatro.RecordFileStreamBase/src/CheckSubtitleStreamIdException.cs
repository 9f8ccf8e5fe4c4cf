/*
 * Signals that a subtitle stream id failed a check against maxStreamId for the named file.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckSubtitleStreamIdException : DifferentPublishException
  {
    /// <summary>
    /// Here the file name is {0} and maxStreamId is {1}; for example ("s.avi", 3) fills them with
    /// "s.avi" and 3.
    /// </summary>
    public CheckSubtitleStreamIdException(string fileName, int maxStreamId)
      : base(string.Format(ErrorMessages.CheckSubtitleStreamIdException, fileName, maxStreamId))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected CheckSubtitleStreamIdException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
