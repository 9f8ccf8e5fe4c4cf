using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    public struct ALARM_INOUT_NAME
    {
        /// <summary>
        /// Название входа тревоги
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
        public byte[] alarmInName;
        /// <summary>
        /// Название выхода тревоги
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
        public byte[] alarmOutName;
    }
}
