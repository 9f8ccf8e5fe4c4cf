using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: USERDATA_CONFIG
    /// Описание: Endpoint настройки обслуживания 
    /// </summary>
    public struct USERDATA_CONFIG
    {
        /// <summary>
        /// Count of bytes used in the fixed 252-byte buffer; it must not exceed 252.
        /// </summary>
        public int nDataLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 252)]
        public byte[] userData;		
    }
}
