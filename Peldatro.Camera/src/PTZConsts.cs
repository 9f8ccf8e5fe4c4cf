/*
 * Callers copy this constant into their own code when they compile, so changing it means
 * rebuilding them.
 */
namespace Peldatro.Camera;

public abstract class PTZConsts
{
	/// <summary>
	/// Время переходя к пресету
	/// </summary>
	public const int TimeGoToPreset = 2500;
}
