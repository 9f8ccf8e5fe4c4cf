/*
 * Reports a failure to open a temporary file stream, either detected directly or wrapping a caught
 * error, with the file name and frame source type in the message.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class TmpFileStreamOpenException : DifferentPublishException
  {
    /// <summary>
    /// Form without an inner exception; both constructors format the same template with the file
    /// name as {0} and the frame source type as {1}.
    /// </summary>
    public TmpFileStreamOpenException(string fileName, string frameSourceType)
      : base(string.Format(ErrorMessages.TmpFileStreamOpenException, fileName, frameSourceType))
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;      
    }

    /// <summary>
    /// Keeps the caught error as InnerException; publishVariant is set the same way as in the first
    /// constructor.
    /// </summary>
    public TmpFileStreamOpenException(string fileName, string frameSourceType, Exception inner)
      : base(string.Format(ErrorMessages.TmpFileStreamOpenException, fileName, frameSourceType), inner)
    {

      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected TmpFileStreamOpenException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
