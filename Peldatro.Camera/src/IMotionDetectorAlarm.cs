using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управление сигналом детектора движения
    /// </summary>
    public interface IMotionDetectorAlarm : IGeneralAlarm
    {
        /// <summary>
        /// Вызывается при получении нового события сигнала детектора движения
        /// </summary>
        event EventHandler<MotionDetectorDataReceivedEventArgs> DataReceived;
        /// <summary>
        /// Поддерживает ли объект сигнализации DataReceived
        /// </summary>
        bool DataReceivedSupported { get; }
    }
}
