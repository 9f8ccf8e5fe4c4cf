/*
 * Wraps an error from the frame repair subscriber handling for a file, keeping the original as
 * InnerException.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class OnFrameRepairSubscriberException : DifferentPublishException
  {
    public OnFrameRepairSubscriberException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.OnFrameRepairSubscriberException, fileName), inner)
    {
      // The file name is the message's only placeholder value, {0}.
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected OnFrameRepairSubscriberException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
