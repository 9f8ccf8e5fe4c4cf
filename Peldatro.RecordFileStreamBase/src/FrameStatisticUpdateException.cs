/*
 * Wraps an error from updating frame statistics, identifying the camera by its IP string and the
 * file it was recording to.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class FrameStatisticUpdateException : DifferentPublishException
  {
    /// <summary>
    /// cameraIP fills {0} and fileName fills {1}; a null string argument is formatted as empty
    /// text.
    /// </summary>
    public FrameStatisticUpdateException(string cameraIP, string fileName, Exception inner)
      : base(string.Format(ErrorMessages.FrameStatisticUpdateException, cameraIP, fileName), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected FrameStatisticUpdateException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
