/*
 * Wraps a failure to create frame stream metadata, naming the container in the message and keeping
 * the cause as the inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class FrameStreamMetadataCreateException : DifferentPublishException
  {
    public FrameStreamMetadataCreateException(string container, Exception inner)
      : base(string.Format(ErrorMessages.FrameStreamMetadataCreateException, container), inner)
    {
      // Set after the base constructor runs, so this value replaces whatever the base class left
      // in the inherited field.
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected FrameStreamMetadataCreateException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
