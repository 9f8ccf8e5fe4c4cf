/*
 * Event data for a settings change: the new settings object and whether a reboot or reconnect is
 * needed. The one-argument constructor sets both flags to false.
 */
using System;

namespace Peldatro.BSeries.NetworkSettings
{
    public class SettingsChangedArgs : EventArgs
    {
        public bool IsNeedReboot { get; private set; }
        public bool IsNeedReconnect { get; private set; }
        public object Settings { get; private set; }

        public SettingsChangedArgs(object settings, bool isNeedReboot, bool isNeedReconnect)
        {
            Settings = settings;
            IsNeedReboot = isNeedReboot;
            IsNeedReconnect = isNeedReconnect;
        }

        public SettingsChangedArgs(object settings) : this(settings, false, false)
        {

        }
    }
}
