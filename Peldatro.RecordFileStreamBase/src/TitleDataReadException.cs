/*
 * Reports a failure to read title data; no values are substituted, so the resource text is the
 * whole message.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class TitleDataReadException : DifferentPublishException
  {
    /// <summary>
    /// With nothing to format, the resource string is passed as is, so any braces in it stay
    /// literal.
    /// </summary>
    public TitleDataReadException()
      : base(ErrorMessages.TitleDataReadException)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    /// <summary>
    /// Same message, but wraps the caught error as InnerException.
    /// </summary>
    public TitleDataReadException(Exception inner)
      : base(ErrorMessages.TitleDataReadException, inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }
    #region Serializable

    protected TitleDataReadException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
