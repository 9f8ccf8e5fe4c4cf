using VideoSource;

namespace Peldatro.CamManager
{
    /// <summary>
    /// Вызывается при изменении состояния подключения к устройству
    /// </summary>
    public delegate void ConnectionStateChangedHandler(CamConnection sender, ConStatus status);
}
