/*
 * Wraps an error raised while reading the next frame, naming the device by its IP string and the
 * file involved.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class ReadingNextFrameException : DifferentPublishException
  {
    /// <summary>
    /// deviceIP fills {0} and fileName fills {1}; the inner exception keeps its own stack trace.
    /// </summary>
    public ReadingNextFrameException(string deviceIP, string fileName, Exception inner)
      : base(string.Format(ErrorMessages.ReadingNextFrameException, deviceIP, fileName), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }


    #region Serializable

    protected ReadingNextFrameException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
