/*
 * Holds a camera's IP address, port and unique device name, and derives a 12-character-at-most
 * serial number from that name.
 */
using System;

namespace Peldatro.mDNS
{
    public class mDnsCameraInfo
    {
        private String ipAddress = "";
        /// <summary>
        /// Stays 0 until set through Port, because the constructor does not take it.
        /// </summary>
        private int port = 0;
        private String uniqueDeviceName = "";

        public mDnsCameraInfo(String ipAddress, String uniqueDeviceName)
        {
            this.uniqueDeviceName = uniqueDeviceName;
            this.ipAddress = ipAddress;
        }

        public String IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Серийный номер камеры - всегда 12 сиволов s/n или mac (для камер PELDATRO)
        /// </summary>
        public String SerialNumber
        {
            get {
                // Colons and dashes are removed and only the last 12 characters are kept. For
                // example, "aa-bb-0011-22334455aabb" becomes "22334455aabb", and shorter results
                // are returned whole. A null name makes this throw.
                String tmp = uniqueDeviceName.Replace(":", "").Replace("-", "");
                return tmp.Length > 12 ? tmp.Substring(tmp.Length - 12, 12) : tmp;
            }
        }

        public String UniqueDeviceName
        {
            get { return uniqueDeviceName; }
        }
    }
}
