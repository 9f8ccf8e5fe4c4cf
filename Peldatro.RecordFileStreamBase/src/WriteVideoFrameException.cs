/*
 * Wraps an error raised while writing a video frame to a file, keeping the original as
 * InnerException.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class WriteVideoFrameException : DifferentPublishException
  {
    /// <summary>
    /// The message carries only the file name; unlike the audio frame write, no stream id is
    /// included.
    /// </summary>
    public WriteVideoFrameException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.WriteVideoFrameException, fileName), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected WriteVideoFrameException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
