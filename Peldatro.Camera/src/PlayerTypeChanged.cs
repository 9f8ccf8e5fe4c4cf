namespace Peldatro.Camera
{
    /// <summary>
    /// Вызывается после смены плеера
    /// </summary>
    public delegate void PlayerTypeChangedHandler(IAMCamera sender);
}
