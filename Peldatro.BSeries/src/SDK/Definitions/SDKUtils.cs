using System;
using System.Net;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Вспомогательные преобразования протокола SDK.
    /// </summary>
    public static class SDKUtils
    {
        /// <summary>
        /// Команды настройки HHCMD_NET передаются в COMM_HEAD.nCommand со смещением, чтобы не совпадать с HHNET_CMD_TYPE.
        /// </summary>
        public const int ConfigCommandBase = 0x10000;

        /// <summary>
        /// Значение COMM_HEAD.nCommand для команды настройки.
        /// </summary>
        public static HHNET_CMD_TYPE To_HHNET_CMD_TYPE(this HHCMD_NET command)
            => (HHNET_CMD_TYPE)(ConfigCommandBase + (int)command);

        /// <summary>
        /// Имя команды COMM_HEAD.nCommand (HHNET_CMD_TYPE или HHCMD_NET) для журнала.
        /// </summary>
        public static string CommandToString(HHNET_CMD_TYPE command)
        {
            int value = (int)command;
            if (value >= ConfigCommandBase && Enum.IsDefined(typeof(HHCMD_NET), value - ConfigCommandBase))
                return ((HHCMD_NET)(value - ConfigCommandBase)).ToString();
            return command.ToString();
        }

        /// <summary>
        /// Имя команды заголовка для журнала.
        /// </summary>
        public static string CommandToString(this COMM_HEAD header)
            => CommandToString(header.nCommand);

        /// <summary>
        /// Шифрованный вид логина или пароля для первой попытки входа (ACCEPT_HEAD): Base64 от UTF-8.
        /// Кодирование самого устройства не описано; устройство, не принявшее этот вид, отвечает
        /// HHERR_SDK_ERR_VERIFYNOPASS, и вход повторяется с открытыми учётными данными.
        /// </summary>
        public static string EncryptString(string value)
            => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value ?? ""));

        /// <summary>
        /// Версия прошивки "a.b.c.d": по байту на уровень, старший байт - первый уровень.
        /// </summary>
        public static string VersionToString(uint version)
            => $"{(version >> 24) & 0xFF}.{(version >> 16) & 0xFF}.{(version >> 8) & 0xFF}.{version & 0xFF}";

        /// <summary>
        /// Тип кадра по флагу потока.
        /// </summary>
        public static FrameType ToFrameType(this FRAME_TYPE streamFlag)
        {
            switch (streamFlag)
            {
                case FRAME_TYPE.FRAME_FLAG_A: return FrameType.Audio;
                case FRAME_TYPE.FRAME_FLAG_VI:
                case FRAME_TYPE.FRAME_FLAG_VIA: return FrameType.VideoI;
                case FRAME_TYPE.FRAME_FLAG_VP: return FrameType.VideoP;
                default: return FrameType.Unknown;
            }
        }

        /// <summary>
        /// Тип кадра, которому принадлежит пакет потока.
        /// </summary>
        public static FrameType GetFrameType(this NET_PACKET_HEAD header)
            => header.frameHead.streamFlag.ToFrameType();

        public static StreamFormat ToStreamFormat(this HH_VIDEO_ENCODER encoder)
        {
            switch (encoder)
            {
                case HH_VIDEO_ENCODER.HH_VENC_H264: return StreamFormat.H264;
                case HH_VIDEO_ENCODER.HH_VENC_H265: return StreamFormat.H265;
                case HH_VIDEO_ENCODER.HH_VENC_MPEG4: return StreamFormat.MPEG4;
                case HH_VIDEO_ENCODER.HH_VENC_MJPEG:
                case HH_VIDEO_ENCODER.HH_VENC_JPEG: return StreamFormat.MJPEG;
                default: return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// Видеокодек по типу кодирования устройства: группы по 16 значений - без указания кодека (H.264), H.264, MPEG-4, MJPEG, JPEG.
        /// </summary>
        public static StreamFormat ToStreamFormatForVideo(this ENCODE_VIDEO_TYPE type)
        {
            int value = (int)type;
            if (value < 0 || value >= 0x50) return StreamFormat.NONE;
            switch (value >> 4)
            {
                case 2: return StreamFormat.MPEG4;
                case 3:
                case 4: return StreamFormat.MJPEG;
                default: return StreamFormat.H264;
            }
        }

        /// <summary>
        /// Аудиокодек по типу кодирования устройства.
        /// </summary>
        public static StreamFormat ToStreamFormatForAudio(this ENCODE_VIDEO_TYPE type)
        {
            switch (type)
            {
                case ENCODE_VIDEO_TYPE.EA_G722_S16B16C1: return StreamFormat.G722;
                case ENCODE_VIDEO_TYPE.EA_G711A_S16B16C1: return StreamFormat.PCMA;
                case ENCODE_VIDEO_TYPE.EA_G711MU_S16B16C1: return StreamFormat.PCMU;
                case ENCODE_VIDEO_TYPE.EA_ADPCM_S16B16C1: return StreamFormat.ADPCM;
                case ENCODE_VIDEO_TYPE.EA_G726_S16B16C1: return StreamFormat.G726;
                default: return StreamFormat.NONE;
            }
        }

        public static StreamFormat ToStreamFormat(this HH_AUDIO_ENCODER encoder)
        {
            switch (encoder)
            {
                case HH_AUDIO_ENCODER.HH_AENC_G726: return StreamFormat.G726;
                case HH_AUDIO_ENCODER.HH_AENC_G722: return StreamFormat.G722;
                case HH_AUDIO_ENCODER.HH_AENC_G711A: return StreamFormat.PCMA;
                case HH_AUDIO_ENCODER.HH_AENC_G711U: return StreamFormat.PCMU;
                case HH_AUDIO_ENCODER.HH_AENC_ADPCM: return StreamFormat.ADPCM;
                case HH_AUDIO_ENCODER.HH_AENC_MP3: return StreamFormat.MP3;
                case HH_AUDIO_ENCODER.HH_AENC_PCM: return StreamFormat.PCM;
                case HH_AUDIO_ENCODER.HH_AENC_AAC: return StreamFormat.AAC;
                default: return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// IPv4-адрес из поля структуры устройства (первый октет в младшем байте).
        /// </summary>
        public static string IntToIP(uint ip)
            => ToolsClass.IntToIP(ip);

        /// <summary>
        /// IPv4-адрес в виде поля структуры устройства (первый октет в младшем байте).
        /// </summary>
        public static uint IPtoInt(string ip)
            => BitConverter.ToUInt32(IPAddress.Parse(ip).GetAddressBytes(), 0);
    }
}
