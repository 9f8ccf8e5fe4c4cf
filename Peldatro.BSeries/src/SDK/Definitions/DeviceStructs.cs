using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    public struct AREA_RECT
    {
        public short X;
        public short Y;
        public short W;
        public short H;
    }

    public struct AUTO_RESET_TIME
    {
        public byte open;
        public byte second;
        public byte minute;
        public byte hour;
        public byte week;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] res;
    }

    public struct CH_RECORD_CONFIG
    {
        /// <summary>
        /// Срок хранения зависит от типа диска, флэш-память 0-1 день, mmc / ssd0-7 день
        /// </summary>
        public ushort KeepTime; 
        /// <summary>
        /// Зарезервированный
        /// </summary>
        public short reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT[] tSchTable1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT[] tSchTable2;
    }

    public struct CH_TIMER_RECORD_CONFIG
    {
        /// <summary>
        /// Bit[8-15] - время хранения данных, в днях; (начиная с v18.03, минимальное время хранения составляет 2 дня)
        /// </summary>
        public ushort KeepTime;
        public ushort RecordSvaeMode;
        /// <summary>
        /// reserve[0]: 
        /// Bit[0] - if set to 1, the option "Keep time" works;
        /// Bit[1] - Remaining Disk Usage - 1-Display 0-Hide;
        /// 
        /// reserve[1]:Длительность тайм-аута ожидания отчета о завершении записи HTTP (0-0-5000 мсек);
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Int32[] reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable2;
    }

    public struct CH_TIMER_SHOOT_CONFIG
    {
        /// <summary>
        /// Время хранения
        /// Flash 0-1 день, iwm/ssd 0-30 дней (начиная с v18.03, минимальное время хранения составляет 2 дня)
        /// </summary>
        public ushort KeepTime;
        /// <summary>
        /// Тип таймерной фотографии
        /// </summary>
        public short ShootSaveMode;
        /// <summary>
        /// Сколько фотографий сделать
        /// </summary>
        public Int32 ShootNum;
        /// <summary>
        /// Интервал таймера фотографии.
        /// </summary>
        public Single ShootInterval;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable2;
    }

    public struct COM_CONFIG
    {
        public Int32 Baudrate;
        public Byte Databit;
        public Byte Stopbit;
        public Byte CheckType;
        public Byte Flowctrl;
    }

    public struct DISK_INFO
    {
        public Int32 DiskNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] DiskType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Int32[] TotalSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Int32[] FreeSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved;
    }

    public struct DVS_DATE
    {
        public Byte year;
        public Byte month;
        public Byte day;
        public Byte week;
        public Byte hour;
        public Byte minute;
        public Byte second;
    }

    public struct DVS_CONFIG
    {
        /// <summary>
        /// Device name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public Byte[] sysName;
        /// <summary>
        /// Счетчик видеовходов
        /// </summary>
        public Byte sysInputNum;
        /// <summary>
        /// Тип оборудования
        /// </summary>
        public Byte sysType;
        /// <summary>
        /// Video standard:PAL - 0, NTSC - 1
        /// </summary>
        public Byte sysVideoFormat;
        /// <summary>
        /// Язык системы, значения языка, как указано в перечислении DVS_LANGUAGE
        /// </summary>
        public Byte sysLanguage;
        /// <summary>
        /// Стандарт питания, 0-50HZ, 1-60HZ
        /// </summary>
        public Byte sysStandard;
        public UInt32 sysID;
        /// <summary>
        /// Версия прошивки, формат прошивки sysVer >> 24 like ...16...8...0
        /// </summary>
        public UInt32 sysVer;
    }
}
