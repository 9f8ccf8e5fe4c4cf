/*
 * Holds per-camera settings that are serialized with the camera, and copies them so that a clone
 * shares no overlay or timeout object with its source.
 */
using System;
using VideoSource;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Параметры камеры, сохраняемые вместе с ней (транспорт, задержки тревог, наложение текста, таймауты).
    /// </summary>
    [Serializable]
    public class CameraTypeSpecificParameters : ICloneable
    {
        public NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.RTSP_AUTO;
        public ushort motionAlarmDelay = 0;
        public ushort sensorAlarmDelay = 0;
        public TextOverlay textOverlay = new TextOverlay();
        public INetworkTimeoutAggregator networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;

        public object Clone()
        {
            // MemberwiseClone copies the value fields, then the two reference fields are replaced
            // by their own clones, and a null one stays null.
            var value = (CameraTypeSpecificParameters)MemberwiseClone();
            value.textOverlay = (TextOverlay)textOverlay?.Clone();
            value.networkTimeouts = (INetworkTimeoutAggregator)networkTimeouts?.Clone();
            return value;
        }
    }
}
