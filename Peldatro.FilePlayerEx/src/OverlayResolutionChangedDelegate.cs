/*
 * Declares the handler signature for events that pass a sender and a
 * VideoResolutionChangeEventArgs payload.
 */
using Peldatro.AudioVideoFormats;

namespace Peldatro.FilePlayerEx
{
  public delegate void OverlayResolutionChangedDelegate(object sender, VideoResolutionChangeEventArgs args);

}
