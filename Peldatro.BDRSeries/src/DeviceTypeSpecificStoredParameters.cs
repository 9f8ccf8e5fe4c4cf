using System;

namespace Peldatro.BDRSeries
{
    /// <summary>Параметры для конкретных устройств</summary>
    [Serializable]
    public class DeviceTypeSpecificStoredParameters : ICloneable {
        /// <summary>Протокол передачи потоков данных о видеопотоке</summary>
        public VideoSource.NET_PROTOCOL_TYPE transportProtocolType = VideoSource.NET_PROTOCOL_TYPE.UDP;

        /// <summary>Текущий profile uri</summary>
        public string currentProfileUri = "";

        /// <summary>Таймауты при запросах к видеоустройству</summary>
        public VideoSource.INetworkTimeoutAggregator networkTimeouts = VideoSource.NetworkTimeoutAggregator.MaximumDefault;

        #region ICloneable Members
        /// <summary>
        /// MemberwiseClone shares networkTimeouts, so it is cloned separately to keep copies
        /// independent. It must implement ICloneable or the cast throws. The enum and string fields
        /// need no deep copy.
        /// </summary>
        public object Clone() {
            var result = (DeviceTypeSpecificStoredParameters)this.MemberwiseClone();

            result.networkTimeouts = (VideoSource.INetworkTimeoutAggregator)networkTimeouts.Clone();

            return result;
        }
        #endregion
    }
}
