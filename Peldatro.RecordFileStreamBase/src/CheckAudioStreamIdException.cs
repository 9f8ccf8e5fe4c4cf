/*
 * Signals that an audio stream id failed a check for the named file, reporting maxStreamId
 * alongside it.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckAudioStreamIdException : DifferentPublishException
  {
    /// <summary>
    /// Unlike CheckAudioStreamException, the file name is {0} and maxStreamId is {1}, so ("a.avi",
    /// 3) fills them in that order.
    /// </summary>
    public CheckAudioStreamIdException(string fileName, int maxStreamId)
      : base(string.Format(ErrorMessages.CheckAudioStreamIdException, fileName, maxStreamId))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected CheckAudioStreamIdException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
