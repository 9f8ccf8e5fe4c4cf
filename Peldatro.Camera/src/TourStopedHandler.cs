namespace Peldatro.Camera
{
    /// <summary>
    /// Вызывается при остановке ptz-обхода
    /// </summary>
    public delegate void TourStopedHandler(IAMCamera sender);
}
