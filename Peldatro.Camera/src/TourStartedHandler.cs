namespace Peldatro.Camera
{
    /// <summary>
    /// Вызывается при старте ptz-обхода
    /// </summary>
    public delegate void TourStartedHandler(IAMCamera sender, int tourNum);
}
