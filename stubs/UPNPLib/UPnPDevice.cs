// Stand-in for the device objects (IUPnPDevice, UPnPDevice) of Windows' COM library UPNPLib (upnp.dll),
// which no registry serves: a device as its description document (the LOCATION of its SSDP answer) gives it.
using System;
using System.Linq;
using System.Xml.Linq;

namespace UPNPLib
{
    public interface IUPnPDevice
    {
    }

    public class UPnPDevice : IUPnPDevice
    {
        private readonly XElement device;

        /// <summary>device is the description's device element; a relative presentation URL is
        /// resolved against the document's URLBase, else against its location.</summary>
        internal UPnPDevice(XElement device, string location)
        {
            this.device = device;
            string urlBase = Value(device.Document.Root, "URLBase");
            string presentation = Value(device, "presentationURL");
            if (presentation != null)
                PresentationURL = new Uri(new Uri(urlBase ?? location), presentation).ToString();
        }

        private static string Value(XElement parent, string name)
        {
            XElement element = parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return element == null ? null : element.Value.Trim();
        }

        public string Description { get { return Value(device, "modelDescription"); } }
        public string FriendlyName { get { return Value(device, "friendlyName"); } }
        public string ManufacturerName { get { return Value(device, "manufacturer"); } }
        public string ManufacturerURL { get { return Value(device, "manufacturerURL"); } }
        public string ModelName { get { return Value(device, "modelName"); } }
        public string ModelNumber { get { return Value(device, "modelNumber"); } }
        public string ModelURL { get { return Value(device, "modelURL"); } }
        public string PresentationURL { get; private set; }
        public string SerialNumber { get { return Value(device, "serialNumber"); } }
        public string UniqueDeviceName { get { return Value(device, "UDN"); } }
    }
}
