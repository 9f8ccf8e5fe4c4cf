/*
 * Reports a milliseconds value outside the range accepted for a date and time, deriving directly
 * from the application block's BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class DateTimeMillisecondsIsOutOfRange : BaseApplicationException
  {
    /// <summary>
    /// No publish variant is set here, since this class does not derive from
    /// DifferentPublishException.
    /// </summary>
    public DateTimeMillisecondsIsOutOfRange(int milliseconds, Exception inner)
      : base(string.Format(ErrorMessages.DateTimeMillisecondsIsOutOfRange, milliseconds), inner)
    {

    }

    #region Serializable

    protected DateTimeMillisecondsIsOutOfRange(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
