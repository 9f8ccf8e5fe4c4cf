namespace Peldatro.ApplicationEnviroment
{
    /// <summary>
    /// The hotkey is passed as text rather than a ShortcutKeys value.
    /// </summary>
    public delegate bool UserShortcutPressedHandler( string hotkey );
}
