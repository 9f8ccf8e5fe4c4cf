namespace Peldatro.Camera
{
    /// <summary>
    /// Коды возврата методов устройства (StartAudio, StartOutAudio ...)
    /// </summary>
    public static class PeldatroSDKResult
    {
        public const int Succeeded = 0;
    }
}
