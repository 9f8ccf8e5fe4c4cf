using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_DOOM_CONFIG
    /// Описание: Структура параметров управления устройством (OCX)
    /// </summary>
    public struct HH_DOOM_CONFIG
    {
        /// <summary>
        /// Size field written by the caller, as for the other dwSize structures; its value must
        /// match the marshaled size.
        /// </summary>
        public int dwSize;
        public byte bZoomSpeed;	//自动调焦 Автоматическое уточнение фокуса
        public byte bFocusManl;	//手动调焦
        public byte bIrisCtrl;	//自动光圈
        public byte bAWB;		//白平衡控制 Управление балансом белого
        /// <summary>
        /// Two-byte red and blue gains follow two single bytes, so default sequential packing
        /// decides their offsets.
        /// </summary>
        public ushort nAWBRed;
        public ushort nAWBBlue;
        public byte bBLC;		//背光补偿 Компенсация встречной подсветки
        public byte nBLCValue;

        public byte bWDRMode;
        public byte bMirror;
        public byte bImageMode;//Режим объектива: зума или питч
        /* IRCF*/
        public byte bIRCFMode;	//监控模式 Режим наблюдения
        /* 红外 */
        public byte bIRLight;	//红外灯 ИК-подсветка
        /* 快门 */
        public byte nPgmAE;		//AE模式
        /* 快门优先 */
        public int nShutterPriValue;	/* 快门优先:快门速度定义 */ 
        /* 光圈优先 */
        public int nExposurePriValue;	/* 光圈优先:光圈定义 */
        /// <summary>
        /// Three int priority values sit between byte fields; alignment padding before them must
        /// match the native layout.
        /// </summary>
        public int nAGCPriValue;	/* 增益优先:增益定义 */
        /* Якорная функция */
        public byte nVideoHZ;	//电源频率 Частота источника питания
        public byte bAutoFlip;	//自动翻转
        public byte bAutoSpeed;
        public byte bManualLimit;	//手动
        public byte bScanLimit;	//自动
        public byte bAux1;
        public byte bAux2;
        public byte nHSpeed;	//水平速度
        public byte nVSpeed;	//垂直速度
        public byte nWatchMode;	//守望 Смотровая
        public byte nWatchTime;	//守望 Смотровая
        public byte nReserved;	//保留
        /* Автоматический поиск */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public HH_DOOM_AUTOSCAN[] szDoomAutoScan;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public TIME_SEGMENT_NEW[] tSchTable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 52)]
        public char[] szReserved;
    }
}
