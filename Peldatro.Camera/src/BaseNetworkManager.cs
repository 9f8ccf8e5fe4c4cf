/*
 * Network manager that returns null for all four settings managers; each getter is virtual, so
 * only an overriding subclass yields a non-null manager, and callers must allow for null.
 */
using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
    public class BaseNetworkManager : INetworkManager
    {
        public virtual IEthernetSettingsManager EthernetSettings
        {
            get { return null; }
        }

        public virtual IMacSettingsManager MacSettings
        {
            get { return null; }
        }

        public virtual IRtspSettingsManager RtspSettings
        {
            get { return null; }
        }

        public virtual IWiFiSettingsManager WiFiSettings
        {
            get { return null; }
        }
    }
}
