using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Заголовок кадра (12 байт): 00 00, 01, флаг потока (FRAME_TYPE), длина кадра, метка времени.
    /// В файле .mp6 и в NET_PACKET_HEAD - little-endian; повтор в начале первого пакета кадра потока SDK - big-endian.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class HV_FRAME_HEAD
    {
        public ushort zeroFlag;
        public byte oneFlag;
        public FRAME_TYPE streamFlag;
        public uint nByteNum;
        public uint nTimestamp;

        public override string ToString()
            => $"{nameof(HV_FRAME_HEAD)}({nameof(zeroFlag)}={zeroFlag}, {nameof(oneFlag)}={oneFlag}, {nameof(streamFlag)}={streamFlag}, {nameof(nByteNum)}={nByteNum}, {nameof(nTimestamp)}={nTimestamp})";
    }

    /// <summary>
    /// Параметры видеопотока в расширенном заголовке кадра (16 байт).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EXT_FRAME_VIDEO
    {
        public HH_VIDEO_ENCODER nVideoEncodeType;
        public ushort nVideoWidth;
        public ushort nVideoHeight;
        public byte cPal;
        public byte cTwoFeild;
        public byte nFrameRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)] public byte[] szReserve;
    }

    /// <summary>
    /// Параметры аудиопотока в расширенном заголовке кадра (16 байт).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EXT_FRAME_AUDIO
    {
        public HH_AUDIO_ENCODER nAudioEncodeType;
        public ushort nAudioChannels;
        public ushort nAudioBits;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] szReserve;
        public int nAudioSamples;
        public uint nAudioBitrate;
    }

    /// <summary>
    /// Расширенный заголовок видеокадра (32 байта), следует за HV_FRAME_HEAD: 0x06070809, версия, длина,
    /// EXT_FRAME_VIDEO, метка времени (мс), 0x0A0B0C0D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EXT_FRAME_VIDEO_HEAD
    {
        public uint nStartFlag;
        public ushort nVer;
        public ushort nLength;
        public EXT_FRAME_VIDEO szFrameInfo;
        public uint nTimestamp;
        public uint nEndFlag;

        public bool CheckExtFlag() { return (nStartFlag == 0x06070809) && (nEndFlag == 0x0A0B0C0D); }
    }

    /// <summary>
    /// Расширенный заголовок аудиокадра (32 байта), следует за HV_FRAME_HEAD.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EXT_FRAME_AUDIO_HEAD
    {
        public uint nStartFlag;
        public ushort nVer;
        public ushort nLength;
        public EXT_FRAME_AUDIO szFrameInfo;
        public uint nTimestamp;
        public uint nEndFlag;

        public bool CheckExtFlag() { return (nStartFlag == 0x06070809) && (nEndFlag == 0x0A0B0C0D); }
    }

    /// <summary>
    /// Заголовок файла .mp6 (16 байт).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MP6_FILE_HEAD
    {
        public uint magicFlag;
        public byte majorVideoType;
        public byte minorVideoType;
        public byte majorAudioType;
        public byte minorAudioType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] reserved;
    }

    /// <summary>
    /// Заголовок пакета потока на сокете данных SDK (SOCK_DATA), 32 байта, little-endian:
    /// <code>
    /// 0  uint32 nNetFlag      0x4567
    /// 4  uint32 nFrameNo      номер кадра
    /// 8  int32  nPacketNo     номер пакета в кадре, с 0
    /// 12 int32  nPacketCount  число пакетов кадра (аудиокадр - один пакет)
    /// 16 HV_FRAME_HEAD        заголовок кадра (little-endian), streamFlag задаёт тип кадра
    /// 28 int32  nBufferSize   длина данных пакета: видео 1..1024, аудио 1..1400
    /// </code>
    /// Первый пакет кадра начинается с повтора HV_FRAME_HEAD и, если есть, EXT_FRAME_VIDEO_HEAD / EXT_FRAME_AUDIO_HEAD,
    /// все поля которых здесь big-endian; затем данные кадра (Annex-B H.264/H.265, G.711/G.726).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class NET_PACKET_HEAD
    {
        public uint nNetFlag;
        public uint nFrameNo;
        public int nPacketNo;
        public int nPacketCount;
        public HV_FRAME_HEAD frameHead = new HV_FRAME_HEAD();
        public int nBufferSize;

        public override string ToString()
            => $"{nameof(NET_PACKET_HEAD)}({nameof(nNetFlag)}=0x{nNetFlag:X}, {nameof(nFrameNo)}={nFrameNo}, {nameof(nPacketNo)}={nPacketNo}, " +
               $"{nameof(nPacketCount)}={nPacketCount}, {frameHead}, {nameof(nBufferSize)}={nBufferSize})";
    }

    /// <summary>
    /// Заголовок снимка (12 байт).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class HH_PIC_HEAD
    {
        public byte picZero;
        public byte picType;
        public ushort picSize;
        public ushort picWidth;
        public ushort picHeight;
        public uint nTimestamp;

        public override string ToString()
            => $"{nameof(HH_PIC_HEAD)}({nameof(picZero)}={picZero}, {nameof(picType)}={picType}, {nameof(picSize)}={picSize}, " +
               $"{nameof(picWidth)}={picWidth}, {nameof(picHeight)}={picHeight}, {nameof(nTimestamp)}={nTimestamp})";
    }

    /// <summary>
    /// Заголовок пакета снимка на сокете SOCK_PIC, 32 байта, little-endian: nNetFlag 0x4567, номер снимка,
    /// номер пакета, число пакетов, HH_PIC_HEAD (picZero 0), длина данных 1..1024 (JPEG по частям).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class NET_PIC_HEAD
    {
        public uint nNetFlag;
        public uint nFrameNo;
        public int nPacketNo;
        public int nPacketCount;
        public HH_PIC_HEAD frameHead = new HH_PIC_HEAD();
        public int nBufferSize;

        public override string ToString()
            => $"{nameof(NET_PIC_HEAD)}({nameof(nNetFlag)}=0x{nNetFlag:X}, {nameof(nFrameNo)}={nFrameNo}, {nameof(nPacketNo)}={nPacketNo}, " +
               $"{nameof(nPacketCount)}={nPacketCount}, {frameHead}, {nameof(nBufferSize)}={nBufferSize})";
    }
}
