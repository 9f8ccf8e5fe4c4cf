// Stand-in for the device (UPnPDevice) of the UPnP search library UPnPSearch, which no registry serves:
// a device as its description document (the LOCATION of its SSDP answer) gives it.
using System;
using System.Linq;
using System.Xml.Linq;

namespace UPnPSearch
{
    public class UPnPDevice
    {
        private readonly XElement device;

        internal UPnPDevice(XElement device, string location)
        {
            this.device = device;
            string urlBase = Value(device.Document.Root, "URLBase") ?? location;
            string presentation = Value(device, "presentationURL");
            if (presentation != null)
                PresentationURL = new Uri(new Uri(urlBase), presentation).ToString();
            string model = Value(device, "modelURL");
            if (model != null)
                ModelURL = new Uri(new Uri(urlBase), model);
        }

        private static string Value(XElement parent, string name)
        {
            XElement element = parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return element == null ? null : element.Value.Trim();
        }

        public string ModelDescription { get { return Value(device, "modelDescription"); } }
        public string FriendlyName { get { return Value(device, "friendlyName"); } }
        public string Manufacturer { get { return Value(device, "manufacturer"); } }
        public string ManufacturerURL { get { return Value(device, "manufacturerURL"); } }
        public string ModelName { get { return Value(device, "modelName"); } }
        public string ModelNumber { get { return Value(device, "modelNumber"); } }
        public Uri ModelURL { get; private set; }
        public string PresentationURL { get; private set; }
        public string SerialNumber { get { return Value(device, "serialNumber"); } }
        public string UniqueDeviceName { get { return Value(device, "UDN"); } }
    }
}
