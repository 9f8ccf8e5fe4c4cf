using System;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Данные по остановке записи: экстренный или нормальный останов.
    /// </summary>
    public class StopRecordEventArgs : EventArgs
    {
        public StopRecordType StopRecordType { get; private set; }

        public StopRecordEventArgs(StopRecordType stopRecordType)
        {
            StopRecordType = stopRecordType;
        }
    }
}
