/*
 * One user account: a level, a 17-byte name buffer and a 16-byte password buffer.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Имя структуры: USER_CONFIG
    /// Описание: Настройки пользователей
    /// </summary>
    public struct USER_CONFIG
    {
        public int Level;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] Name;
        /// <summary>
        /// 4 + 17 + 16 makes 37 bytes, which int alignment pads to 40.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Password;
    }
}
