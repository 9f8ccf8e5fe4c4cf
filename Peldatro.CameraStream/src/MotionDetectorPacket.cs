using System;

namespace Peldatro.CameraStream
{
    public delegate void MotionDetectorPacketReceivedHandler(object sender, MotionDetectorPacketReceivedArgs args);

    /// <summary>
    /// Пакет детектора движения: номер пакета, номер зоны и уровень движения в ней.
    /// </summary>
    [Serializable]
    public class MotionDetectorPacket
    {
        public long PacketNumber { get; set; }
        public int ZoneNumber { get; set; }
        public int Level { get; set; }

        public MotionDetectorPacket() { }

        public MotionDetectorPacket(long packetNumber, int zoneNumber, int level)
        {
            PacketNumber = packetNumber;
            ZoneNumber = zoneNumber;
            Level = level;
        }
    }
}
