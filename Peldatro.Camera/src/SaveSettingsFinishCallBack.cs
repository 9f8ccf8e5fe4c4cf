/*
 * Defines a parameterless, void callback type for the end of a settings save.
 */
namespace Peldatro.Camera
{
	public delegate void SaveSettingsFinishCallBack();
}
