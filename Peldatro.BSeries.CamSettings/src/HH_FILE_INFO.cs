/*
 * Names a recording file together with the server, port, login and relay flag used to reach it;
 * HHOPEN_FILE_INFO embeds this struct.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Имя структуры: HH_FILE_INFO 
    /// Описание: Информация о файле 
    /// </summary>
    public struct HH_FILE_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] szFileName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] szServerIP;
        /// <summary>
        /// 260 and 129 bytes end at offset 389, so one pad byte comes before this ushort; two more
        /// pad bytes come before bRelay, for 432 bytes in all.
        /// </summary>
        public ushort wServerPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szUserName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szUserPassword;
        public uint bRelay;
    }
}
