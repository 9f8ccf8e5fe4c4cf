using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Запрос входа, который клиент шлёт первым по каждому TCP-сокету к порту SDK (по UDP - после COMM_HEAD(HHNET_LOGON_SERVER)),
    /// 104 байта, little-endian:
    /// <code>
    /// 0   char[32] szUserName   логин, UTF-8, дополнен нулями
    /// 32  char[32] szPassword   пароль, UTF-8, дополнен нулями (открытым текстом или, в первой попытке, SDKUtils.EncryptString)
    /// 64  char[32] szReserve    пусто (нули)
    /// 96  int32    nSockType    SOCK_TYPE: 0 вход/команды, 1 поток, 2 разговор, 3 файлы, 5 снимки
    /// 100 uint32   nMisc        для потока (stream &lt;&lt; 8) | channel, для снимка - канал, иначе 0
    /// </code>
    /// Устройство отвечает COMM_HEAD (nCommand HHNET_LOGON_SERVER, nErrorCode: 0 успех, HHERR_SDK_ERR_VERIFYNOPASS (10) -
    /// неверный логин/пароль, HHERR_NOACCESSRIGHTS (2) - нет прав) с данными по типу сокета: для SOCK_LOGON, SOCK_DATA и SOCK_PIC -
    /// LOGON_SERVER_INFO (132 байта) и числом каналов в nMisc, для SOCK_TALK - LOGON_TALK_INFO (8 байт), для SOCK_FILE - любые или без данных.
    /// После входа по SOCK_DATA устройство шлёт поток пакетами NET_PACKET_HEAD, по SOCK_PIC - снимок пакетами NET_PIC_HEAD
    /// в ответ на COMM_HEAD(HHNET_REQUEST_PIC), по SOCK_LOGON отвечает на команды COMM_HEAD, повторяя их nCommand.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ACCEPT_HEAD
    {
        public const int FieldLength = 32;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FieldLength)] public byte[] szUserName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FieldLength)] public byte[] szPassword;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FieldLength)] public byte[] szReserve;
        public SOCK_TYPE nSockType;
        public uint nMisc;

        public ACCEPT_HEAD(string userName, string password, string reserve)
        {
            szUserName = ToField(userName);
            szPassword = ToField(password);
            szReserve = ToField(reserve);
            nSockType = SOCK_TYPE.SOCK_LOGON;
            nMisc = 0;
        }

        private static byte[] ToField(string value)
        {
            var field = new byte[FieldLength];
            if (!string.IsNullOrEmpty(value))
            {
                var bytes = Encoding.UTF8.GetBytes(value);
                Array.Copy(bytes, field, Math.Min(bytes.Length, FieldLength - 1));
            }
            return field;
        }

        public override string ToString()
            => $"{nameof(ACCEPT_HEAD)}({nameof(szUserName)}=\"{FromField(szUserName)}\", {nameof(nSockType)}={nSockType}, {nameof(nMisc)}=0x{nMisc:X})";

        private static string FromField(byte[] field)
        {
            if (field == null) return "";
            int length = Array.IndexOf(field, (byte)0);
            return Encoding.UTF8.GetString(field, 0, length < 0 ? field.Length : length);
        }
    }

    /// <summary>
    /// Кодеки одного канала в ответе на вход (8 байт).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct LOGON_AV_INFO
    {
        public ENCODE_VIDEO_TYPE nVideoEncodeType;
        public ENCODE_VIDEO_TYPE nAudioEncodeType;
    }

    /// <summary>
    /// Данные ответа на вход по сокету SOCK_LOGON, 132 байта: int32 nMachineType (DVS_MACHINE_TYPE),
    /// затем LOGON_AV_INFO для каналов 0..15.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct LOGON_SERVER_INFO
    {
        public const int MaxChannels = 16;

        public DVS_MACHINE_TYPE nMachineType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxChannels)] public LOGON_AV_INFO[] avInfo;

        public override string ToString()
            => $"{nameof(LOGON_SERVER_INFO)}({nameof(nMachineType)}={nMachineType})";
    }

    /// <summary>
    /// Данные ответа на вход по сокету SOCK_TALK, 8 байт: кодек и частота дискретизации звука, который устройство принимает.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class LOGON_TALK_INFO
    {
        public ENCODE_VIDEO_TYPE nTalkAudioEncodeType;
        public int nTalkAudioSamples;

        public override string ToString()
            => $"{nameof(LOGON_TALK_INFO)}({nameof(nTalkAudioEncodeType)}={nTalkAudioEncodeType}, {nameof(nTalkAudioSamples)}={nTalkAudioSamples})";
    }
}
