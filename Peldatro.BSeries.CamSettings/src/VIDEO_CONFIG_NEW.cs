/*
 * Extended video settings in native order: two HH_VENC_CTRL_ST encoder blocks, picture settings,
 * five OSD items, a title, image adjustments and further image and OSD bytes, all laid inline.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Название структуры: VIDEO_CONFIG_NEW
    /// Описание: Улучшенные настройки кодера 
    /// </summary>
    public struct VIDEO_CONFIG_NEW
    {
        public int dwSize;
        public HH_VENC_CTRL_ST stMainVEncCtrl;
        public HH_VENC_CTRL_ST stMinVEncCtrl;
        public PICTURE_CONFIG stPictureCfg;

        public HH_OSD_CTRL_ST stDateOSD;
        public HH_OSD_CTRL_ST stTimeOSD;
        public HH_OSD_CTRL_ST stWeekOSD;
        public HH_OSD_CTRL_ST stTitleOSD;
        public HH_OSD_CTRL_ST stBitrateOSD;
        /// <summary>
        /// dwSize (4 bytes), two 72-byte encoder blocks, a 64-byte PICTURE_CONFIG and five 8-byte
        /// OSD items put Title at offset 252.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Title;

        public byte Brightness;
        public byte Hue;
        public byte Saturation;
        public byte Contrast;

        public short Protocol;		//Исправлено : 2014/.03/26 Формат данных парсера отличается от исходного кода.//BS7008没有
        public short YTAddr;

        public byte mtClear;
        public byte mtRed;
        public byte mtBlue;
        public byte mtGamma;

        public byte nOsdPrefer;
        public byte nOsdColor;
        public byte nScene;
        /// <summary>
        /// These 25 bytes bring the total marshalled size to 356 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public byte[] reseved;
    }
}
