using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управление сигналом детектора Pir
    /// </summary>
    public interface IPirMotionDetectorAlarm : IGeneralAlarm
    {
        /// <summary>
        /// Вызывается при получении нового события сигнала детектора Pir
        /// </summary>
        event EventHandler<PirMotionDetectorDataReceivedEventArgs> DataReceived;
        /// <summary>
        /// Поддерживает ли объект сигнализации DataReceived
        /// </summary>
        bool DataReceivedSupported { get; }
    }
}
