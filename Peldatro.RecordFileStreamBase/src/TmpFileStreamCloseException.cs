/*
 * Wraps an error raised while closing a temporary file stream, with the file name and frame source
 * type in the message.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class TmpFileStreamCloseException : DifferentPublishException
  {
    public TmpFileStreamCloseException(string fileName, string frameSourceType, Exception inner)
      : base(string.Format(ErrorMessages.TmpFileStreamCloseException, fileName, frameSourceType), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    /// <summary>
    /// Deserialization constructor; the message is restored as stored, not reformatted from the
    /// current culture's resource.
    /// </summary>
    protected TmpFileStreamCloseException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
