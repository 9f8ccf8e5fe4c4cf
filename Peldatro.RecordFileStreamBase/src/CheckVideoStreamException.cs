/*
 * Raised when a video stream check on a file fails; unlike the audio and subtitle checks, it takes
 * no stream id.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckVideoStreamException : DifferentPublishException
  {
    public CheckVideoStreamException(string fileName)
      : base(string.Format(ErrorMessages.CheckVideoStreamException, fileName))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    /// <summary>
    /// Called during deserialization to rebuild the exception from its stored data.
    /// </summary>
    protected CheckVideoStreamException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
