using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_SEARCH_REC_FILE 
    /// Описание: CУДИР 1.0
    /// </summary>
    public struct HH_SEARCH_REC_FILE
    {
        public uint dwClientID;		//登陆时返回的客户ID
        /// <summary>
        /// Fixed 260-byte directory buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] szDir;			//文件路径 Путь к файлу
        /// <summary>
        /// Six bytes each for the start and end moments, one byte per date or time part as in the
        /// sample shown.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] szTime1;		//开始时刻2000-01-01 01:01:01
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] szTime2;		//结束时刻
        /// <summary>
        /// Single byte, unlike the four-byte enum used by the extended search.
        /// </summary>
        public byte recType;			//录象类型 Тип записи
        //录象文件回调函数
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RecFileCallback funcSearchRecFileCallback;
    }
}
