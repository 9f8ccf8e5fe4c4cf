using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_FILE_INFO_EX 
    /// Описание: Информация о файле (расширенная)
    /// </summary>
    public struct HH_FILE_INFO_EX
    {
        /* Информация о поиске */  
        public HIDISK_RECTYPE_EX nRecType;		//录象类型
        /// <summary>
        /// Four single bytes after the four-byte enum keep the two time fields aligned on four
        /// bytes.
        /// </summary>
        public byte nOpenChannel;		//通道码 - код канала
        public byte nSubChannel;		//子通道码
        public byte mark;				//标记 - Знак
        public byte rsvd;

        /// <summary>
        /// Start and end times are signed 32-bit here but unsigned in INNER_SEARCH_REC_FILE_EX.
        /// </summary>
        public int tmStart;	//开始时间
        public int tmEnd;	//结束时间
       
        //录象大小
        public int nRecSize;	//录象文件大小 Размер записанного файла
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] szFileName;
    }
}
