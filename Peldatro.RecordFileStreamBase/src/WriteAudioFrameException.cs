/*
 * Wraps an error raised while writing an audio frame to a file, keeping the cause as
 * InnerException.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class WriteAudioFrameException : DifferentPublishException
  {
    /// <summary>
    /// fileName fills {0} and streamId fills {1}, the opposite order from
    /// CheckAudioStreamException; ("a.avi", 2) puts "a.avi" first.
    /// </summary>
    public WriteAudioFrameException(string fileName, int streamId, Exception inner)
      : base(string.Format(ErrorMessages.WriteAudioFrameException, fileName, streamId), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected WriteAudioFrameException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
