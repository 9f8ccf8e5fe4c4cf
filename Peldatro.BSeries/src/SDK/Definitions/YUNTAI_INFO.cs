/*
 * Holds a 33-byte name and a private COM_CONFIG, both marshalled.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    public struct YUNTAI_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)] public byte[] Name;	//云台产品名称
        private COM_CONFIG ComSet;
    }
}
