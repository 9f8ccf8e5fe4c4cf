namespace Peldatro.Camera
{
    /// <summary>
    /// Возможности сетевых протоколов передачи данных
    /// </summary>
    public interface IMediaReceivingProtocolsCapabilities
    {
        /// <summary>
        /// Поддержка RtspTcp
        /// </summary>
        bool RtspTcpSupported { get; }
        /// <summary>
        /// Поддержка RtspUdp
        /// </summary>
        bool RtspUdpSupported { get; }
        /// <summary>
        /// Поддержка RtspAuto
        /// </summary>
        bool RtspAutoSupported { get; }
        /// <summary>
        /// Поддержка RtspMulticast
        /// </summary>
        bool RtspMulticastSupported { get; }
   }
}
