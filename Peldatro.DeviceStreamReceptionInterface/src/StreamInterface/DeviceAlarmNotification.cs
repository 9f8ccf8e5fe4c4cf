using System.Text;

namespace Peldatro.StreamInterface
{
    /// <summary>
    /// Сообщение службы приёма потоков о смене состояния тревожного входа устройства:
    /// маркер "ALARM", затем три байта (0 - нет, иначе - да): тревога включена,
    /// сработал детектор движения, сработал датчик.
    /// </summary>
    public class DeviceAlarmNotification
    {
        private static readonly int markerLength = Encoding.ASCII.GetByteCount("ALARM");

        public bool IsAlarmOn { get; private set; }
        public bool IsMotionSwitch { get; private set; }
        public bool IsSensorSwitch { get; private set; }

        /// <summary>
        /// Заполняет сообщение из буфера; <paramref name="offset"/> указывает на маркер.
        /// </summary>
        public void Fill(byte[] buffer, int offset, int length)
        {
            if (length < markerLength + 3) throw new NotEnoughBufferDataException(length, markerLength + 3);
            offset += markerLength;
            IsAlarmOn = buffer[offset] != 0;
            IsMotionSwitch = buffer[offset + 1] != 0;
            IsSensorSwitch = buffer[offset + 2] != 0;
        }
    }
}
