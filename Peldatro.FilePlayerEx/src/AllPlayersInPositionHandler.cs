/*
 * Declares the event-handler signature that passes a sender and an AllPlayersInPositionArgs
 * payload.
 */
using Peldatro.FFmpegWrapper;
using Peldatro.FilePlayer;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FilePlayerEx
{
  public delegate void AllPlayersInPositionHandler(object sender, AllPlayersInPositionArgs e);
}
