/*
 * Pairs a Name string with a VideoSource.ConString in one mutable value type.
 */
using Peldatro.RecordStorage;
using Peldatro.Core;
using Peldatro.CameraStream;

namespace Peldatro.FilePlayerEx
{
  public struct ChannelsListItem
  {
    public string Name;
    public VideoSource.ConString conString;
  }
}
