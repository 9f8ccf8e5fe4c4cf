/*
 * Wraps an error raised while writing title data to a file, naming the file.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class WriteTitleDataException : DifferentPublishException
  {
    /// <summary>
    /// The body is empty, so publishVariant keeps whatever value the base constructor left.
    /// </summary>
    public WriteTitleDataException(string fileName, Exception inner)
      : base(string.Format(ErrorMessages.WriteTitleDataException, fileName), inner)
    {
    }

    #region Serializable

    protected WriteTitleDataException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
