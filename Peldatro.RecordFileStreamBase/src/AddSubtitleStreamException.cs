/*
 * Reports a failure to add a subtitle stream to a file, keeping the underlying error as the inner
 * exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class AddSubtitleStreamException : DifferentPublishException
  {
    public AddSubtitleStreamException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.AddSubtitleStreamException, fileName), inner)
    {
      // Assigns the inherited publishVariant field after the base constructor runs, so every
      // instance carries the event-log variant.
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected AddSubtitleStreamException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
