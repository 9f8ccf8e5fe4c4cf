using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// 文件结构: VIDEOMASK_CONFIG
    /// 描述:  Закрыть параметры конфигурации
    /// </summary>
    public struct VIDEOMASK_CONFIG
    {
        /// <summary>
        /// One flag byte, then 18 ints; alignment puts padding before the array.
        /// </summary>
        public byte MaskOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public int[] MaskArea;
    }
}
