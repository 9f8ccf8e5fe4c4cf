using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: NET_ALARM_CONFIG
    /// Описание: Сетевая тревога
    /// </summary>
    public struct NET_ALARM_CONFIG
    {
        /// <summary>
        /// dwSize must match the marshaled size of this structure.
        /// </summary>
        public int dwSize;
        public int DetectOpen;
        /// <summary>
        /// The linkage block is embedded by value, so its size is part of this layout.
        /// </summary>
        public ALARM_LINKAGE stAlarmLink;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] reseved;
    }
}
