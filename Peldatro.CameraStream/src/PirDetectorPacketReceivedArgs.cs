using System;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Аргументы пришедшего пакета детектора
    /// </summary>
    public class PirDetectorPacketReceivedArgs : EventArgs
    {
        /// <summary>
        /// Пакет детектора
        /// </summary>
        public PirDetectorPacket Packet { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="packet"></param>
        public PirDetectorPacketReceivedArgs(PirDetectorPacket packet)
        {
            Packet = packet;
        }
    }
}
