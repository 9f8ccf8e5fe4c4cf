using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Параметры события <see cref="IPirMotionDetectorAlarm.DataReceived"/>.
    /// </summary>
    public class PirMotionDetectorDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Возвращает номер пакета данных.
        /// </summary>
        public long PacketNumber { get; }

        /// <summary>
        /// Возвращает признак активности пассивного ИК датчика.
        /// </summary>
        public bool IsActive { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="packetNumber">Номер пакета данных.</param>
        /// <param name="isActive">Признак активности пассивного ИК датчика.</param>
        public PirMotionDetectorDataReceivedEventArgs(long packetNumber, bool isActive)
        {
            PacketNumber = packetNumber;
            IsActive = isActive;
        }

        /// <summary>
        /// Возвращает текстовое представление текущего объекта.
        /// </summary>
        /// <returns>Текстовое представление текущего объекта.</returns>
        public override string ToString()
        {
            return $"{GetType().Name}({nameof(PacketNumber)}={PacketNumber}, {nameof(IsActive)}={IsActive})";
        }
    }
}
