using System;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Таймауты операций устройства в зависимости от прошивки.
    /// </summary>
    public class TimeoutDefinitions
    {
        /// <summary>
        /// Время до готовности устройства после загрузки прошивки.
        /// </summary>
        public TimeSpan FirmwareUpdateReadyTimeout { get; private set; }

        public static TimeoutDefinitions Distribute(SVFirmwareVersion firmware)
        {
            return new TimeoutDefinitions
            {
                FirmwareUpdateReadyTimeout = TimeSpan.FromMinutes(3)
            };
        }
    }
}
