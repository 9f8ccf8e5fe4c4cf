using System;

namespace Peldatro.BSeries.SDK.MediaStream
{
    /// <summary>
    /// Данные события сборки очередного кадра из пакетов SDK.
    /// </summary>
    public class FrameCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Метка времени собранного кадра (NET_PACKET_HEAD.frameHead.nTimestamp), по которой его забирают из очереди.
        /// </summary>
        public uint TimeStamp { get; private set; }

        public FrameCompleteEventArgs(uint timeStamp)
        {
            TimeStamp = timeStamp;
        }
    }
}
