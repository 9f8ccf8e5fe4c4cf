/*
 * Mutable holder for one PTZ command: its text, when it was issued, its kind and the target
 * camera. The command starts empty and the type starts as None.
 */
using Peldatro.Camera;

namespace Peldatro.BSeries.API
{
  internal class PTZCommandDescription
  {
    private string command = "";
    private System.DateTime commandTime;
    private PTZCommandType type = PTZCommandType.None;

    public string Command { get => command; set => command = value; }
    public System.DateTime CommandTime { get => commandTime; set => commandTime = value; }
    public PTZCommandType Type { get => type; set => type = value; }
    public IAMCamera Device { get => device; set => device = value; }

    private IAMCamera device;
  }
}
