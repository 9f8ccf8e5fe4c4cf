using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Возможности получения потоков аудио и видео с устройства.
    /// </summary>
    /// <remarks>
    /// Многие модели устройств, такие как IP-камеры и IP-домофоны, упаковывают видеоданные в RTSP-пакет, транслируемый через TCP/UDP, Multicast и т.д.
    /// </remarks>
    [Serializable]
    public sealed class MediaReceivingProtocolsCapabilities : IMediaReceivingProtocolsCapabilities
    {
        /// <summary>
        /// /// <see cref="IMediaReceivingProtocolsCapabilities.RtspTcpSupported"/>
        /// </summary>
        public bool RtspTcpSupported { get; set; }

        /// <summary>
        /// /// <see cref="IMediaReceivingProtocolsCapabilities.RtspUdpSupported"/>
        /// </summary>
        public bool RtspUdpSupported { get; set; }

        /// <summary>
        /// /// <see cref="IMediaReceivingProtocolsCapabilities.RtspAutoSupported"/>
        /// </summary>
        public bool RtspAutoSupported { get; set; }

        /// <summary>
        /// /// <see cref="IMediaReceivingProtocolsCapabilities.RtspMulticastSupported"/>
        /// </summary>
        public bool RtspMulticastSupported { get; set; }
    }
}
