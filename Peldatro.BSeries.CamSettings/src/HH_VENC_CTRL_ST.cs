/*
 * Settings for one video encoder: on flag, type and format, width and height, key interval,
 * bitrate, frame rate, flow type, quality and reserved space; VIDEO_CONFIG_NEW embeds two of
 * these.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_VENC_CTRL_ST 
    /// Описание: Видео кодер
    /// </summary>
    public struct HH_VENC_CTRL_ST
    {
        public int Open;
        public int EncType;
        public int EncFormat;
        public int Width;
        public int Height;
        public int KeyInterval;
        public int Bitrate;
        /// <summary>
        /// Marshalled as a 4-byte float; with eight reserved ints the struct is 72 bytes.
        /// </summary>
        public float FrameRate;
        public int BitflowType;
        public int	Qulity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] Reserved;
    }
}
