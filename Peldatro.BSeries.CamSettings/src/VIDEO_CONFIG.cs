using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Имя структуры: VIDEO_CONFIG
    /// Описание: Настройка кодера 
    /// </summary>
    public struct VIDEO_CONFIG
    {       
        /// <summary>
        /// Field sizes vary, so default sequential packing adds padding, for example before
        /// FrameRate after the Qulity byte.
        /// </summary>
        public uint      KeyInterval;		
        public uint      Bitrate;		

        public byte      Qulity;		
        /// <summary>
        /// A float after one byte starts at the next four-byte boundary.
        /// </summary>
        public float     FrameRate;		

        public byte      BitflowType;		
        /// <summary>
        /// OSD fields take 0 to hide, 1 to show and 2 to show all.
        /// </summary>
        public byte      DateOSD;		//Исправлено : 2014/.03/26 Формат данных парсера отличается от исходного кода.//BS7008没有 0-Hide,1-Show,2-showAll
        public byte      TimeOSD;		//Исправлено : 2014/.03/26 Формат данных парсера отличается от исходного кода.//BS7008没有 0-Hide,1-Show,2-showAll
        public byte      WeekOSD;		//Исправлено : 2014/.03/26 Формат данных парсера отличается от исходного кода.//BS7008没有 0-Hide,1-Show,2-showAll

        public byte      TitleOSD;		//Исправлено : 2014/.03/26 Формат данных парсера отличается от исходного кода.//BS7008没有 0-Hide,1-Show,2-showAll
        public byte      BitrateOSD;		//0-Hide,1-Show,2-showAll
        /// <summary>
        /// Title is a fixed 17-byte buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] Title;

        public byte      Brightness;		
        public byte      Hue;		
        public byte      Saturation;		
        public byte     Contrast;		

        /// <summary>
        /// Protocol and YTAddr are bytes here but shorts in VIDEO_CONFIG_NEW.
        /// </summary>
        public byte      Protocol;		//Исправлено : 2014/.03/26 Формат данных парсера отличается от исходного кода.//BS7008没有
        public byte      YTAddr;		
    }
}
