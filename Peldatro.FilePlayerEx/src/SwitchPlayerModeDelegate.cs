/*
 * Declares the handler signature for events that pass a sender and a SwitchPlayerModeEventArgs
 * payload.
 */
namespace Peldatro.FilePlayerEx
{
  public delegate void SwitchPlayerModeDelegate(object sender, SwitchPlayerModeEventArgs args);
}
