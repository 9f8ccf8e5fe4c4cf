// Stand-in for the device collection (IUPnPDevices, UPnPDevices) of Windows' COM library UPNPLib (upnp.dll),
// which no registry serves: the devices a synchronous search found.
using System.Collections;
using System.Collections.Generic;

namespace UPNPLib
{
    public interface IUPnPDevices : IEnumerable
    {
    }

    public class UPnPDevices : IUPnPDevices
    {
        private readonly List<UPnPDevice> devices = new List<UPnPDevice>();

        internal void Add(UPnPDevice device) { devices.Add(device); }

        public IEnumerator GetEnumerator() { return devices.GetEnumerator(); }
    }
}
