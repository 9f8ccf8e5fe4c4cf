/*
 * Picture encoding settings: a size field, encoder type and format, width and height, then 44
 * reserved bytes, 64 bytes in all.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: PICTURE_CONFIG
    /// Описание: Настройка изображения
    /// </summary>
    public struct PICTURE_CONFIG
    {
        public int dwSize;
        public int EncType;
        public int EncFormat;
        public int Width;
        public int Height;
        /// <summary>
        /// Private, but it still takes part in the layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
        private byte[] reseved;
    }
}
