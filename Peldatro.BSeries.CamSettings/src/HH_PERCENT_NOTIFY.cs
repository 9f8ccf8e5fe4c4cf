using System;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_PERCENT_NOTIFY
    /// Описание: Количество копируемых
    /// </summary>
    public struct HH_PERCENT_NOTIFY
    {
        /// <summary>
        /// Progress report for a logon handle; dwPercent carries the percentage value.
        /// </summary>
        public IntPtr hLogon;
        public int dwClientID;
        public int dwPercent;
    }
}
