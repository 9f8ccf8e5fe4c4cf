using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Файл записи на устройстве (поиск и открытие файлов, версия 1), 444 байта.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public class HH_FILE_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szFileName = "";
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)] public string szServerIP = "";
        public ushort wServerPort;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string szUserName = "";
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string szUserPassword = "";
        public uint bRelay;

        public HH_FILE_INFO()
        {
        }

        public HH_FILE_INFO(HH_FILE_INFO source)
        {
            szFileName = source.szFileName;
            szServerIP = source.szServerIP;
            wServerPort = source.wServerPort;
            szUserName = source.szUserName;
            szUserPassword = source.szUserPassword;
            bRelay = source.bRelay;
        }

        public override string ToString()
            => $"{nameof(HH_FILE_INFO)}({nameof(szFileName)}=\"{szFileName}\")";
    }

    /// <summary>
    /// Запрос поиска файлов (HHNET_REC_SEARCH_FILE, версия 1): канал, типы записи, интервал (секунды от 1970 г.)
    /// и папка поиска; szDir передаётся только до конца строки, без дополнения до 260 байт.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct INNER_SEARCH_REC_FILE
    {
        public int nChannel;
        public HIDISK_RECTYPE_EX nRecType;
        public uint tmStart;
        public uint tmEnd;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDir;

        public override string ToString()
            => $"{nameof(INNER_SEARCH_REC_FILE)}({nameof(nChannel)}={nChannel}, {nameof(nRecType)}={nRecType}, {nameof(tmStart)}={tmStart}, {nameof(tmEnd)}={tmEnd}, {nameof(szDir)}=\"{szDir}\")";
    }

    /// <summary>
    /// Запрос поиска файлов (HHNET_REC_SEARCH_FILE_NEW, версия 2), 16 байт.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct INNER_SEARCH_REC_FILE_EX
    {
        public HIDISK_RECTYPE_EX nRecType;
        public byte nOpenChannel;
        public byte nSubChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] rsvd;
        public uint tmStart;
        public uint tmEnd;

        public override string ToString()
            => $"{nameof(INNER_SEARCH_REC_FILE_EX)}({nameof(nRecType)}={nRecType}, {nameof(nOpenChannel)}={nOpenChannel}, {nameof(nSubChannel)}={nSubChannel}, {nameof(tmStart)}={tmStart}, {nameof(tmEnd)}={tmEnd})";
    }

    /// <summary>
    /// Найденный файл (поиск версии 2), 280 байт; ответ на поиск - последовательность таких записей,
    /// последняя помечена mark &gt; 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class FILE_INFO_EX
    {
        public HIDISK_RECTYPE_EX nRecType;
        public byte nOpenChannel;
        public byte nSubChannel;
        public byte mark;
        public byte rsvd;
        public int tmStart;
        public int tmEnd;
        /// <summary>
        /// Размер файла: КБ для видео, байты для снимка.
        /// </summary>
        public int nRecSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)] public byte[] szFileName;

        public string GetFileName()
        {
            if (szFileName == null) return "";
            int length = Array.IndexOf(szFileName, (byte)0);
            return Encoding.Default.GetString(szFileName, 0, length < 0 ? szFileName.Length : length);
        }

        public override string ToString()
            => $"{nameof(FILE_INFO_EX)}({nameof(nRecType)}={nRecType}, {nameof(nOpenChannel)}={nOpenChannel}, {nameof(nSubChannel)}={nSubChannel}, {nameof(mark)}={mark}, " +
               $"{nameof(tmStart)}={tmStart}, {nameof(tmEnd)}={tmEnd}, {nameof(nRecSize)}={nRecSize}, {nameof(szFileName)}=\"{GetFileName()}\")";
    }

    /// <summary>
    /// Запрос открытия файла (HHNET_FILE_OPEN_NEW, версия 2), 16 байт.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct INNER_OPEN_FILE_INFO_EX
    {
        public byte nOpenChannel;
        public byte nSubChannel;
        public byte nPlayMode;
        public byte nPlaySpeed;
        public int nRecType;
        public int tmStart;
        public int tmEnd;
    }

    /// <summary>
    /// Запрос открытия файла (HHNET_FILE_OPEN, версия 1); устройство отвечает HHOPEN_FILE_RESPONSE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public class HHOPEN_FILE_INFO
    {
        public uint dwClientID;
        public uint nOpenChannel;
        public VideoSource.NET_PROTOCOL_TYPE protocolType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)] public string szDeviceName = "";
        public HH_FILE_INFO hhFile = new HH_FILE_INFO();
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)] public string szOpenMode = "rb";
        public uint dwSocketTimeOut;
        public uint dwFileSize;
        public uint dwStartTime;
        public uint dwEndTime;
        public uint nVideoEncodeType;
        public uint nAudioEncodeType;

        /// <summary>
        /// Переносит данные открытого файла из ответа устройства.
        /// </summary>
        public void UpdateFromDeviceResponse(HHOPEN_FILE_RESPONSE response)
        {
            dwFileSize = response.dwFileSize;
            dwStartTime = response.dwStartTime;
            dwEndTime = response.dwEndTime;
            nVideoEncodeType = response.nVideoEncodeType;
            nAudioEncodeType = response.nAudioEncodeType;
        }

        public override string ToString()
            => $"{nameof(HHOPEN_FILE_INFO)}(\"{hhFile.szFileName}\", {nameof(dwFileSize)}={dwFileSize}, {nameof(dwStartTime)}={dwStartTime}, {nameof(dwEndTime)}={dwEndTime}, " +
               $"{nameof(nVideoEncodeType)}={nVideoEncodeType}, {nameof(nAudioEncodeType)}={nAudioEncodeType})";
    }

    /// <summary>
    /// Ответ на HHNET_FILE_OPEN, 20 байт: размер файла, начало и конец записи, кодеки.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HHOPEN_FILE_RESPONSE
    {
        public uint dwFileSize;
        public uint dwStartTime;
        public uint dwEndTime;
        public uint nVideoEncodeType;
        public uint nAudioEncodeType;
    }

    /// <summary>
    /// Запрос чтения (HHNET_FILE_READ): число блоков и размер блока; ответ - прочитанные байты.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct FILE_READ
    {
        public uint nCount;
        public uint nSize;

        public FILE_READ(uint count, uint size)
        {
            nCount = count;
            nSize = size;
        }
    }

    /// <summary>
    /// Запрос перемещения по файлу (HHNET_FILE_SEEK): смещение и начало отсчёта (0 начало, 1 текущее место, 2 конец).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct FILE_SEEK
    {
        public int nOffset;
        public int nOrigin;

        public FILE_SEEK(int offset, SeekOrigin origin)
        {
            nOffset = offset;
            nOrigin = (int)origin;
        }
    }
}
