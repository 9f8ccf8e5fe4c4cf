using Peldatro.Core;

namespace Peldatro
{
    /// <summary>
    /// Text form of hardware (MAC) addresses, e.g. "00-1A-2B-3C-4D-5E".
    /// </summary>
    public static class MACAddress
    {
        public static string MacAddressToString(byte[] macAddress, string separator)
        {
            return HexConvert.ByteArrayToString(macAddress, separator);
        }

        /// <summary>Accepts ':' or '-' between the bytes.</summary>
        public static byte[] StringToMacAddress(string macAddress)
        {
            return HexConvert.StringToByteArray(macAddress);
        }

        public static bool IsEmpty(byte[] macAddress)
        {
            return macAddress == null || macAddress.Length == 0;
        }
    }
}
