using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Параметры события <see cref="IMotionDetectorAlarm.DataReceived"/>.
    /// </summary>
    public class MotionDetectorDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Возвращает номер пакета данных.
        /// </summary>
        public long PacketNumber { get; }

        /// <summary>
        /// Возвращает номер зоны.
        /// </summary>
        public int ZoneNumber { get; }

        /// <summary>
        /// Возвращает номер уровня чувствительности.
        /// </summary>
        public int Level { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="packetNumber">Номер пакета данных.</param>
        /// <param name="zoneNumber">Номер зоны.</param>
        /// <param name="level">Номер уровня чувствительности.</param>
        public MotionDetectorDataReceivedEventArgs(long packetNumber, int zoneNumber, int level)
        {
            PacketNumber = packetNumber;
            ZoneNumber = zoneNumber;
            Level = level;
        }

        /// <summary>
        /// Возвращает текстовое представление текущего объекта.
        /// </summary>
        /// <returns>Текстовое представление текущего объекта.</returns>
        public override string ToString()
        {
            return $"{GetType().Name}({nameof(PacketNumber)}={PacketNumber}, {nameof(ZoneNumber)}={ZoneNumber}, {nameof(Level)}={Level})";
        }
    }
}
