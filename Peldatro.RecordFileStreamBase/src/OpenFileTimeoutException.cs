/*
 * Reports that opening a file did not complete in time; it derives from BaseApplicationException
 * and so has no publish variant.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class OpenFileTimeoutException : BaseApplicationException
  {
    /// <summary>
    /// Both constructors share one message: this one for a timeout detected directly, the next for
    /// wrapping a caught error.
    /// </summary>
    public OpenFileTimeoutException(string fileName)
      : base(string.Format(ErrorMessages.OpenFileTimeoutException, fileName))
    {

    }

    public OpenFileTimeoutException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.OpenFileTimeoutException, fileName), inner)
    {

    }

    #region Serializable

    protected OpenFileTimeoutException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
