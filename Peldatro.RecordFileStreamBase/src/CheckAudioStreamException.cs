/*
 * Signals that a check on an audio stream of a file failed; it takes no inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckAudioStreamException : DifferentPublishException
  {
    /// <summary>
    /// The template receives streamId as {0} and fileName as {1}, which is the reverse of the
    /// parameter order.
    /// </summary>
    public CheckAudioStreamException(string fileName, int streamId)
      : base(string.Format(ErrorMessages.CheckAudioStreamException, streamId, fileName))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected CheckAudioStreamException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
