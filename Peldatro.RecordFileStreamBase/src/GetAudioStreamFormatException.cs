/*
 * Wraps an error from reading the audio format of a stream in a file.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class GetAudioStreamFormatException : DifferentPublishException
  {
    /// <summary>
    /// streamId goes to {0} and fileName to {1}, so ("a.avi", 1) puts 1 first; the inner error is
    /// preserved.
    /// </summary>
    public GetAudioStreamFormatException(string fileName, int streamId, Exception inner)
      : base(string.Format(ErrorMessages.GetAudioStreamFormatException, streamId, fileName), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected GetAudioStreamFormatException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
