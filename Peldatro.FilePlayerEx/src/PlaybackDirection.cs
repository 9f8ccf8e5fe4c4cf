/*
 * Enumerates Forward, Backward and Undefined; Forward has value zero, so it is the default.
 */
namespace Peldatro.FilePlayerEx
{
  public enum PlaybackDirection
  {
    Forward,
    Backward,
    Undefined
  }
}
