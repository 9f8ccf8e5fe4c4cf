using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Временной отрезок расписания (старые структуры), 5 байт: включён, начало (час, минута), конец (час, минута).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TIME_SEGMENT
    {
        public byte bDetectOpen;
        public byte nBgnHour;
        public byte nBgnMinute;
        public byte nEndHour;
        public byte nEndMinute;
    }

    /// <summary>
    /// Временной отрезок расписания (новые структуры), 8 байт: int32 включён, начало (час, минута), конец (час, минута).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct TIME_SEGMENT_NEW
    {
        public int bDetectOpen;
        public byte nBgnHour;
        public byte nBgnMinute;
        public byte nEndHour;
        public byte nEndMinute;
    }
}
