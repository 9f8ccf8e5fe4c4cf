/*
 * Signals that a check on a subtitle stream of a file failed, without an inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckSubtitleStreamException : DifferentPublishException
  {
    /// <summary>
    /// streamId is passed as {0} and fileName as {1}, so the template must place them in that
    /// order.
    /// </summary>
    public CheckSubtitleStreamException(string fileName, int streamId)
      : base(string.Format(ErrorMessages.CheckSubtitleStreamException, streamId, fileName))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected CheckSubtitleStreamException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
