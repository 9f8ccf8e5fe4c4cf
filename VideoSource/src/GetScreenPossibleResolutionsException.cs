/*
 * Raised when the possible resolutions of a screen cannot be read; the message embeds the screen
 * id and the exception is published as an error message.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace VideoSource
{
  [Serializable]
  public class GetScreenPossibleResolutionsException : DifferentPublishException
  {
    public GetScreenPossibleResolutionsException( int screenId, Exception inner ) : base( string.Format( ErrorMessages.GetScreenResolutionsException, screenId ), inner )
    {
      base.publishVariant = PublishVariants.ErrorMessage;
    }
    
    /// <summary>
    /// Rebuilds the exception during deserialization.
    /// </summary>
    public GetScreenPossibleResolutionsException( SerializationInfo info, StreamingContext context ) : base( info, context )
    {
    }
  }
}
