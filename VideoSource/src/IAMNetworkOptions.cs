/*
 * Groups a device's addressing, DHCP, DNS, dynamic DNS, PPPoE, multicast and push-notification
 * settings as read-write properties, with a Changed flag that callers can set.
 */
namespace VideoSource {
    /// <summary>
    /// Network options interface with camera network data
    /// </summary>
    public interface  IAMNetworkOptions {
        bool Changed { get; set; }
        bool DHCPOn { get; set; }
        bool DefaultDHCPOn { get; set; }
        bool AutoDNS { get; set; }
        string IP { get; set; }
        string Subnet { get; set; }
        string Gateway { get; set; }
        /// <summary>
        /// Nullable, so an unset data port can be told apart from port 0; the other port properties
        /// are plain int.
        /// </summary>
        int? DataPort { get; set; }
        int WebPort { get; set; }
        int WebPortLowBound { get; set; }
        int WebPortHighBound { get; set; }
        /// <summary>
        /// The interface fixes no length for the MAC byte array.
        /// </summary>
        byte[] MAC { get; set; }
        bool DDNSOn { get; set; }
        byte DDNSSelection { get; set; }
        string DDNSProvider { get; set; }
        int DDNSDataPort { get; set; }
        int DDNSWebPort { get; set; }
        bool PPPOEOn { get; set; }
        bool PPPOEAutoDNS { get; set; }
        string PPPOELogin { get; set; }
        string PPPOEPwd { get; set; }
        string PPPOEIP { get; set; }
        /// <summary>
        /// Unsigned, so a retry count cannot be negative.
        /// </summary>
        uint PPPOERetries { get; set; }
        string PPPOEDNS1 { get; set; }
        string PPPOEDNS2 { get; set; }
        string DDNSRegname { get; set; }
        string DDNSPass { get; set; }
        int DDNSServerPort { get; set; }
        string DDNSDomainName { get; set; }
        string DNS { get; set; }
        string DNS2 { get; set; }
        string MulticastIP { get; set; }
        int MulticastPort { get; set; }
        PushNotificationOptions PushNotificationOptions { get; set; }
    }
}
