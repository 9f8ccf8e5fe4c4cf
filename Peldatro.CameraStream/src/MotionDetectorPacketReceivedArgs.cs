using System;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Аргументы пришедшего пакета детектора движения
    /// </summary>
    public class MotionDetectorPacketReceivedArgs : EventArgs
    {
        /// <summary>
        /// Пакет детектора движения
        /// </summary>
        public MotionDetectorPacket Packet { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="packet"></param>
        public MotionDetectorPacketReceivedArgs(MotionDetectorPacket packet)
        {
            Packet = packet;
        }
    }
}
