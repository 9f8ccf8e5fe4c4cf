/*
 * Reports that frame stream metadata for a container could not be parsed, either as a failure
 * found directly or by wrapping an underlying error.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class FrameStreamMetadataParsingException : DifferentPublishException
  {
    /// <summary>
    /// Form without an inner exception, for failures detected by the parsing code's own checks.
    /// </summary>
    public FrameStreamMetadataParsingException(string container)
      : base(string.Format(ErrorMessages.FrameStreamMetadataParsingException, container))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    /// <summary>
    /// Same message and publish variant as the constructor above, but keeps the caught error as
    /// InnerException.
    /// </summary>
    public FrameStreamMetadataParsingException(string container, Exception inner)
      : base(string.Format(ErrorMessages.FrameStreamMetadataParsingException, container), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected FrameStreamMetadataParsingException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
