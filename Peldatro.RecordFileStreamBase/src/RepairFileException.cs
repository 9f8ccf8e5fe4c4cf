/*
 * Wraps an error raised while repairing a recording file, keeping it as the inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class RepairFileException : DifferentPublishException
  {
    public RepairFileException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.RepairFileException, fileName), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    /// <summary>
    /// Protected, so outside code cannot call it directly; the formatter reaches it through
    /// reflection during deserialization.
    /// </summary>
    protected RepairFileException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
