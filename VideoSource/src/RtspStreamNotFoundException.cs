/*
 * Raised when no RTSP stream is found at a server; the message embeds the server address and the
 * exception is published as an error message.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace VideoSource
{
  [Serializable]
  public class RtspStreamNotFoundException : DifferentPublishException
  {
    public RtspStreamNotFoundException( string serverAddress ) : base( string.Format( ErrorMessages.RtspStreamNotFoundExceptionMessage, serverAddress ) )
    {
      base.publishVariant = PublishVariants.ErrorMessage;
    }
    /// <summary>
    /// Rebuilds the exception during deserialization.
    /// </summary>
    protected RtspStreamNotFoundException( SerializationInfo info, StreamingContext context ) : base( info, context )
    {
    }
  }
}
