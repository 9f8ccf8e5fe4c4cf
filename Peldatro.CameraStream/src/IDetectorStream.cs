using Peldatro.DeviceStreamReceptionInterface;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Универсальный детектор: камера/датчик движения/со встроенным микрофоном и т.п.
    /// </summary>
    public interface IDetectorStream: ICheckDisposable
    {
        /// <summary>
        /// Тип детектора
        /// </summary>
        DeviceStreamType DetectorType { get;  }
        /// <summary>
        /// Событие, вызывыемое при изменении состояния детектора
        /// </summary>
        event DeviceStream.DeviceStreamStateChangedHandler StreamStateChanged;
        /// <summary>
        /// запускает детектор в работу
        /// </summary>
        void Start();
        /// <summary>
        /// Остановливает работу детектора
        /// </summary>
        void Stop();
        /// <summary>
        /// Текущее состояние детектора
        /// </summary>
        StreamState State { get; }
    }
}
