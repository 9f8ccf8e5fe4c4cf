namespace Peldatro.CameraStream
{
    /// <summary>
    /// Контейнер ошибки чтения потока детектора.
    /// </summary>
    public class ErrorContainer
    {
    }
}
