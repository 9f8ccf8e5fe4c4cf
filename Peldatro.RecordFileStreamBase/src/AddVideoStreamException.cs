/*
 * Reports a failure to add a video stream, putting the requested frame size, compression and frame
 * rate into the message.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class AddVideoStreamException : DifferentPublishException
  {
    /// <summary>
    /// File name, width, height, compression and frame rate fill placeholders {0} to {4} in that
    /// order, each integer passed as a boxed value.
    /// </summary>
    public AddVideoStreamException(string fileName, int width, int height,
      int compression, int frameRate, Exception inner)
      : base(string.Format(ErrorMessages.AddVideoStreamException, fileName, width, height,
      compression, frameRate), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected AddVideoStreamException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
