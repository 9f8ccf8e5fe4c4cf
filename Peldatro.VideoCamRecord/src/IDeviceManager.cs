using Peldatro.Camera;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Интерфейс менеджера срузства получения потоков с инфомрацией о камере
    /// </summary>
    public interface IDeviceManager
    {
        /// <summary>
        /// Возвращает класс реализующее активное сетевое устройство
        /// </summary>
        IAMCamera Device { get; }

        /// <summary>
        /// Возвращает группу, к которой относится данная камера
        /// </summary>
        string Group { get; }

        /// <summary>
        /// Возвращает едтиниственную точку получения опциональных кадров
        /// </summary>
        IOptionalFrameSource OptionalFrameSource { get; }
    }
}
