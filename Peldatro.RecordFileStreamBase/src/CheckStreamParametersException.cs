/*
 * Wraps an error found while checking stream parameters for a file, keeping that error as the
 * inner exception and naming the file in the message.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CheckStreamParametersException : DifferentPublishException
  {
    /// <summary>
    /// inner may be null, since the Exception constructor accepts a null inner exception.
    /// </summary>
    public CheckStreamParametersException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.CheckStreamParametersException, fileName), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected CheckStreamParametersException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
