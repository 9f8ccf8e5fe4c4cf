/*
 * Reports a failure to add an audio stream to a recording file, keeping the cause as the inner
 * exception and building the message from a localized template.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class AddAudioStreamException : DifferentPublishException
  {
    /// <summary>
    /// Arguments fill the template placeholders in parameter order, so ("a.avi", 2, 16, 44100)
    /// gives {0} = "a.avi" and {3} = 44100.
    /// </summary>
    public AddAudioStreamException(string fileName, int channels, int bitsPerSample,
      int samplesPerSec, Exception inner)
      : base(string.Format(ErrorMessages.AddAudioStreamException, fileName, channels, bitsPerSample,
      samplesPerSec), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected AddAudioStreamException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
