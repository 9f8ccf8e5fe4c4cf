/*
 * Turns a UPnP device description XML document into a DeviceInfo that carries both the raw
 * description fields and the generic name, model, address, web port and MAC address. Parse walks
 * every element, keeps the text of the ones whose local names match the constants, and hands the
 * values to the constructor. The constructor stores them and then derives the address and port
 * from the presentation link through IPandPort. PresentationIPAddress and Port both read that
 * result.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Peldatro.NetworkDeviceInfo;

namespace Peldatro.UPnP
{
    public class UPnPDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These start empty but are overwritten by the constructor, so after Parse any of them is
        /// null when its element was absent.
        /// </summary>
        string description = "";
        string friendlyName = "";
        string manufacturerName = "";
        string manufacturerURL = "";
        string modelName = "";
        string modelNumber = "";
        string modelURL = "";
        string presentationURL = "";
        string serialNumber = "";
        string uniqueDeviceName = "";

        /// <summary>
        /// Local element names that Parse matches, ignoring namespaces; the description comes from
        /// modelDescription and the unique name from UDN.
        /// </summary>
        const string descriptionElement = "modelDescription";
        const string friendlyNameElement = "friendlyName";
        const string manufacturerNameElement = "manufacturer";
        const string manufacturerURLElement = "manufacturerURL";
        const string modelNameElement = "modelName";
        const string modelNumberElement = "modelNumber";
        const string modelURLElement = "modelURL";
        const string presentationURLElement = "presentationURL";
        const string serialNumberElement = "serialNumber";
        const string uniqueDeviceNameElement = "UDN";

        /// <summary>
        /// Stores the values as given. Parse can pass nulls here. The device name, model, address
        /// and web port come from the friendly name, model number and presentation link; the MAC
        /// address from a serial number written as one ("00408C1A2B3C").
        /// </summary>
        public UPnPDeviceInfo(string description, 
            string friendlyName,
            string manufacturerName,
            string manufacturerURL,
            string modelName,
            string modelNumber,
            string modelURL,
            string presentationURL,
            string serialNumber,
            string uniqueDeviceName)
        {
            this.description = description;
            this.friendlyName = friendlyName;
            this.manufacturerName = manufacturerName;
            this.manufacturerURL = manufacturerURL;
            this.modelName = modelName;
            this.modelNumber = modelNumber;
            this.modelURL = modelURL;
            this.presentationURL = presentationURL;
            this.serialNumber = serialNumber;
            this.uniqueDeviceName = uniqueDeviceName;           
            // This must follow the field assignments, because PresentationIPAddress and Port read
            // presentationURL through IPandPort.
            Name = friendlyName;
            Model = modelNumber;
            IPAddress = PresentationIPAddress;
            // Port is read here, so a non-numeric text after the colon in the presentation link
            // makes Convert.ToInt32 throw out of the constructor.
            WebPort = Port;
            // A serial number that StringToMacAddress rejects with HexConvertException is ignored
            // and leaves MacAddress unassigned.
            try { MacAddress = string.IsNullOrEmpty(serialNumber) ? null : MACAddress.StringToMacAddress(serialNumber); }
            catch (HexConvertException) { }
        }

        /// <summary>
        /// Returns the modelDescription text, or null when Parse found none.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
        }

        public string FriendlyName
        {
            get
            {
                return friendlyName;
            }
        }

        public string ManufacturerName
        {
            get
            {
                return manufacturerName;
            }
        }

        public string ManufacturerURL
        {
            get
            {
                return manufacturerURL;
            }
        }

        public string ModelName
        {
            get
            {
                return modelName;
            }
        }

        public string ModelNumber
        {
            get
            {
                return modelNumber;
            }
        }

        public string ModelURL
        {
            get
            {
                return modelURL;
            }
        }

        private string IPandPort
        {
            get
            { 
                if (!string.IsNullOrEmpty(presentationURL))
                {
                    string ipandport = presentationURL.Replace("http://", "");
                    int slash = ipandport.IndexOf("/");
                    // A slash at index 0 is not used as a cut point, so the whole remaining string
                    // is returned.
                    return slash > 0 ? ipandport.Substring(0, slash) : ipandport;
                }
                return "";
            }
        }

        private string PresentationIPAddress
        {
            get
            {
                string ipandport = IPandPort;
                if ( ipandport != "")
                {
                    if( ipandport.IndexOf(":") > 0)
                    {
                        ipandport = ipandport.Substring(0, ipandport.IndexOf(":"));
                    }
                    // Removes any slash left in the host part.
                    return ipandport.Replace("/","");
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the port written in the presentation link, or 0 when the link is empty or has no
        /// colon after its first character.
        /// </summary>
        public int Port
        {

            get
            {
                int port = 0;
                string ipandport = IPandPort;
                if (ipandport != "")
                {
                    if (ipandport.IndexOf(":") > 0)
                    {
                        port = Convert.ToInt32(ipandport.Substring(ipandport.IndexOf(":")+1, ipandport.Length-ipandport.IndexOf(":")-1).Replace("/",""));
                    }                    
                }
                return port;
            }
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
        }

        public string UniqueDeviceName
        {
            get
            {
                return uniqueDeviceName;
            }
        }

        /// <summary>
        /// XDocument.Parse throws on malformed XML, so no device info is built for such input.
        /// </summary>
        public static UPnPDeviceInfo Parse( string xmlString )
        {
            XDocument doc = XDocument.Parse(xmlString);

            // Descendants lists every element in document order at any depth, so elements of
            // nested devices are visited too.
            IEnumerable<XElement> elements = doc.Descendants();

            string deviceDescription = null;
            string friendlyName = null;
            string manufacturerName = null;
            string manufacturerURL = null;
            string modelName = null;
            string modelNumber = null;
            string modelUrl = null;
            string presentationUrl = null;
            string serialNumber = null;
            string uniqueDeviceName = null;

            foreach ( XElement element in elements )
            {
                // When a name occurs more than once, the last one in document order overwrites the
                // earlier values. Value joins the text of all child nodes.
                switch (element.Name.LocalName)
                { 
                    case descriptionElement:
                        deviceDescription = element.Value;
                        break;
                    case friendlyNameElement:
                        friendlyName = element.Value;
                        break;
                    case manufacturerNameElement:
                        manufacturerName = element.Value;
                        break;
                    case manufacturerURLElement:
                        manufacturerURL = element.Value;
                        break;
                    case modelNameElement:
                        modelName = element.Value;
                        break;                    
                    case modelNumberElement:
                        modelNumber = element.Value;
                        break;
                    case modelURLElement:                   
                        modelUrl = element.Value;
                        break;
                    case presentationURLElement:  
                        presentationUrl = element.Value;
                        break;
                    case serialNumberElement:
                        serialNumber = element.Value;
                        break;
                    case uniqueDeviceNameElement:                                        
                        uniqueDeviceName = element.Value;
                        break;                    
                }
            }

            // Fields whose elements never appeared are passed as null.
            return new UPnPDeviceInfo(deviceDescription, friendlyName, manufacturerName, manufacturerURL,
                modelName, modelNumber, modelUrl, presentationUrl, serialNumber, uniqueDeviceName);
        }
    }
}
