using System.Runtime.InteropServices;

namespace Peldatro.AVIWrapper
{
    /// <summary>
    /// Structures of the AVI file format.
    /// </summary>
    public static class Avi
    {
        /// <summary>
        /// BITMAPINFOHEADER: the format of a video stream (40 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;
        }
    }
}
