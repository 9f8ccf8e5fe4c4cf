namespace Peldatro.Camera
{
    /// <summary>
    /// Вызывается после смены состояния потока
    /// </summary>
    public delegate void StreamStateChangedHandler(IAMCamera sender, Peldatro.CameraStream.StreamState state);
}
