using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Peldatro.RTSP
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MainHeader
    {
        public int typeSpecific;
        public int fragmentOffset;
        public int type;
        public int q;
        public int width;
        public int height;
    }

    /// <summary>
    /// Byte-packed wire form of the header: one byte per field and a 3-byte offset, 8 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1), Serializable]
    public struct NativeMainHeader
    {
        public byte typeSpecific;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] fragmentOffset;
        public byte type;
        public byte q;
        public byte width;
        public byte height;
 
    }

    /// <summary>
    /// RTCP packet type values carried in the header's type byte.
    /// </summary>
    public enum RTCPType
    {
        SR = 200,
        RR = 201,
        SDES = 202,
        BYE = 203,
        APP = 204,
        RTPFB = 205,
        PSFB = 206
    }

    /// <summary>
    /// Обработчик функции получения данных
    /// </summary>
    /// <param name="buffer">Буфер данных</param>
    /// <param name="start">Начальный индекс в буфере данных</param>
    /// <param name="length">Количество байт, находящихся в буфере данных</param>
    /// <returns>Первое найденное значение SSRC</returns>
    public delegate uint RawDataReceiveDelegate(byte[] buffer, int start, int length);

    /// <summary>
    /// Обработчик события получения нового RTCP-пакета (передаётся в RtpParticipant)
    /// </summary>
    /// <param name="packet">Полученный пакет</param>
    /// <returns>True - пакет обработан, False - пакет будет заново обработан</returns>
    public delegate bool NewRTCPPacketHandler(RTCPCompoundPacket packet);

    /// <summary>
    /// Обработчик события получения нового RTP-пакета (передаётся в RtpReceiver)
    /// </summary>
    /// <param name="packet">Полученный пакет</param>
    /// <returns>True -  пакет обработан, False - пакет будет заново обработан</returns>
    public delegate bool NewRTPPacketHandler(RTPPacket packet);

    public delegate void NewSSRCHandler(uint SSRC);

    public delegate List<RTCPCompoundPacket> RTCPPacketsFormer(RtpReceiver receiver);

    public delegate List<RTCPCompoundPacket> RTCPTimerHandler(RtpParticipant participant);
}
