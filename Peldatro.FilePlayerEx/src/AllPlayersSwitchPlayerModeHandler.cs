
/*
 * Declares the handler signature whose events pass a sender and an AllPlayersSwitchPlayerModeArgs
 * payload.
 */
namespace Peldatro.FilePlayerEx
{
  public delegate void AllPlayersSwitchPlayerModeHandler(object sender, AllPlayersSwitchPlayerModeArgs e);
}
