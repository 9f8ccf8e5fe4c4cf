using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Структура: INNER_SEARCH_REC_FILE_EX
    /// Описание: (SUDIR 2.0 Доп. протокол- расширенные коды)
    /// </summary>
    public struct INNER_SEARCH_REC_FILE_EX
    {
        /// <summary>
        /// Record type is a set of HIDISK_RECTYPE_EX flags that can be combined.
        /// </summary>
        public HIDISK_RECTYPE_EX nRecType;	//录象类型	Матрица записи
        public byte nOpenChannel;	//通道码
        public byte nSubChannel;	//子通道码    Дополнительный код канала

        /// <summary>
        /// Two reserved bytes round the channel bytes out to four so that tmStart stays aligned.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] rsvd;

        public uint tmStart;	//开始时间 Время начала
        public uint tmEnd;	//结束时间  Время окончания
    }
}
