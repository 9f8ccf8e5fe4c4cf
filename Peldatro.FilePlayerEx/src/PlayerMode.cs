/*
 * Enumerates player modes; Unknown has value zero, so an unset field reads as Unknown.
 */
namespace Peldatro.FilePlayerEx
{
  public enum PlayerMode
  {
    Unknown,
    Running,
    Waiting
  }
}
