/*
 * Reports a frame whose length was rejected for a file; no inner exception is involved.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class InvalidFrameSizeException : DifferentPublishException
  {
    /// <summary>
    /// frameLength is {0} and fileName is {1}, reversing the parameter order, so a 0-byte frame in
    /// "a.avi" formats as 0 then "a.avi".
    /// </summary>
    public InvalidFrameSizeException(string fileName, int frameLength)
      : base(string.Format(ErrorMessages.InvalidFrameSizeException, frameLength, fileName))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }


    #region Serializable

    protected InvalidFrameSizeException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
