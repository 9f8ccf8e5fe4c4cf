/*
 * Wraps an error raised while reading a temporary file stream, reporting how far the read got.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class TmpFileStreamReadException : DifferentPublishException
  {
    /// <summary>
    /// Formats readBytes and totalBytes as {2} and {3}, so a failure after 4096 of 10000 bytes
    /// shows both numbers after the file name and frame source type.
    /// </summary>
    public TmpFileStreamReadException(string fileName, string frameSourceType, long readBytes,
      long totalBytes, Exception inner)
      : base(string.Format(ErrorMessages.TmpFileStreamReadException, fileName, frameSourceType,
        readBytes, totalBytes), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected TmpFileStreamReadException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
