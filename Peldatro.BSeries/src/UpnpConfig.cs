/*
 * Holds the UPnP settings as eight plain fields that mirror the SDK's UPNP_CONFIG struct one to
 * one, with no validation or conversion. The constructor taking UPNP_CONFIG copies each struct
 * field in, InternalData copies each back out into a new struct, and Clone copies them into a new
 * instance. A field added to the struct stays unset unless it is added in all three places.
 */
using System;

namespace Peldatro.BSeries
{   
    /// <summary>
    /// Конфигурация UPnP.
    /// </summary>
    public class UpnpConfig : ICloneable
    {
        private short upnpOpen;
        private byte upnpEthNo;
        private byte upnpMode;
        private short upnpPortWeb;
        private short upnpPortData;
        private UInt32 upnpHost;
        private short upnpStatusWeb;
        private short upnpStatusData;

        public short UpnpOpen
        {
            get { return upnpOpen; }
            set { upnpOpen = value; }
        }

        public byte UpnpEthNo
        {
            get { return upnpEthNo; }
            set { upnpEthNo = value; }
        }

        public byte UpnpMode
        {
            get { return upnpMode; }
            set { upnpMode = value; }
        }

        public short UpnpPortWeb
        {
            get { return upnpPortWeb; }
            set { upnpPortWeb = value; }
        }

        public short UpnpPortData
        {
            get { return upnpPortData; }
            set { upnpPortData = value; }
        }

        public UInt32 UpnpHost
        {
            get { return upnpHost; }
            set { upnpHost = value; }
        }

        public short UpnpStatusWeb
        {
            get { return upnpStatusWeb; }
            set { upnpStatusWeb = value; }
        }

        public short UpnpStatusData
        {
            get { return upnpStatusData; }
            set { upnpStatusData = value; }
        }

        /// <summary>
        /// Внутреннее представление конфигурации.
        /// </summary>
        public BSeries.SDK.Definitions.UPNP_CONFIG InternalData
        {
            get
            {
                // Field-for-field copy; every value is a value type, so the returned struct shares
                // nothing with this object.
                BSeries.SDK.Definitions.UPNP_CONFIG data = new BSeries.SDK.Definitions.UPNP_CONFIG();
                data.upnpEthNo = upnpEthNo;
                data.upnpHost = upnpHost;
                data.upnpMode = upnpMode;
                data.upnpOpen = upnpOpen;
                data.upnpPortData = upnpPortData;
                data.upnpPortWeb = upnpPortWeb;
                data.upnpStatusData = upnpStatusData;
                data.upnpStatusWeb = upnpStatusWeb;
                return data;
            }
        }

        /// <summary>
        /// Leaves every field at zero.
        /// </summary>
        public UpnpConfig()
        {

        }
        /// <summary>
        /// Takes each field of startData unchanged; only value-type fields are read, so nothing
        /// from startData is referenced afterwards.
        /// </summary>
        public UpnpConfig(BSeries.SDK.Definitions.UPNP_CONFIG startData)
        {
            upnpEthNo = startData.upnpEthNo;
            upnpHost = startData.upnpHost;
            upnpMode = startData.upnpMode;
            upnpOpen = startData.upnpOpen;
            upnpPortData = startData.upnpPortData;
            upnpPortWeb = startData.upnpPortWeb;
            upnpStatusData = startData.upnpStatusData;
            upnpStatusWeb = startData.upnpStatusWeb;
        }

        /// <summary>
        /// Клонирует объект.
        /// </summary>
        /// <returns>Новый объект.</returns>
        public object Clone()
        {
            // The initializer sets the private fields directly rather than through the properties;
            // since all eight are value types, the clone is fully independent of the original.
            return new UpnpConfig()
            {
                upnpEthNo = upnpEthNo,
                upnpHost = upnpHost,
                upnpMode = upnpMode,
                upnpOpen = upnpOpen,
                upnpPortData = upnpPortData,
                upnpPortWeb = upnpPortWeb,
                upnpStatusData = upnpStatusData,
                upnpStatusWeb = upnpStatusWeb
            };
        }
    }
}
