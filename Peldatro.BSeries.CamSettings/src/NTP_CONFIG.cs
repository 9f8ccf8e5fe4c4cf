using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: NTP_CONFIG
    /// Описание: NTP
    /// </summary>
    public struct NTP_CONFIG
    {
        public int ntpOpen;
        /// <summary>
        /// Time zone as an int; ntpHost is a fixed 32-byte name buffer.
        /// </summary>
        public int ntpTimeZone;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ntpHost;
    }
}
