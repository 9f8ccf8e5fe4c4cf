/*
 * Declares a callback carrying an audio file's full name and an integer duration.
 */
namespace Peldatro.Intercom.Controls
{
    public delegate void AudioSettingsChangedHandler(string fullFileName, int duration);
}
