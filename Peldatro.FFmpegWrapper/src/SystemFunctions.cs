using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// The C runtime's printf family, for the decoder's printf-style log lines
    /// (Peldatro.FFmpegWrapper.dll.config maps msvcrt to the C library).
    /// </summary>
    internal static class SystemFunctions
    {
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
        static extern int snprintf(IntPtr buffer, UIntPtr size, string format, IntPtr a0, IntPtr a1, IntPtr a2, IntPtr a3, IntPtr a4, IntPtr a5);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
        public static extern int sprintf(StringBuilder buffer, string format, IntPtr a0, IntPtr a1, IntPtr a2, IntPtr a3, IntPtr a4, IntPtr a5);

        /// <summary>Length of the formatted text, without the terminating zero.</summary>
        public static int _scprintf(string format, IntPtr a0, IntPtr a1, IntPtr a2, IntPtr a3, IntPtr a4, IntPtr a5)
            => snprintf(IntPtr.Zero, UIntPtr.Zero, format, a0, a1, a2, a3, a4, a5);
    }
}
