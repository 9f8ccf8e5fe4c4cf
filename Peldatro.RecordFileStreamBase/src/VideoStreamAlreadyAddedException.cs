/*
 * Raised when a video stream is added to a file that already has one; the message names the file.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class VideoStreamAlreadyAddedException : DifferentPublishException
  {
    /// <summary>
    /// The body is empty, so publishVariant stays as DifferentPublishException's own construction
    /// leaves it.
    /// </summary>
    public VideoStreamAlreadyAddedException(string fileName)
        : base(string.Format(ErrorMessages.VideoStreamAlreadyAddedException, fileName))
    {
    }

    #region Serializable

    protected VideoStreamAlreadyAddedException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
