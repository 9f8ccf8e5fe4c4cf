/*
 * Builds a device record from a raw search reply by copying its bytes into unmanaged memory and
 * reading them back as the nested JBNV_* structures. Ports, channel count, device type, name, MAC
 * and network settings are taken from those structures. Each fragile conversion has its own empty
 * catch, and any other failure leaves the record holding only what was set before it.
 */
using Peldatro.NetworkDeviceInfo;
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using VideoSource;

namespace Peldatro.BSSeries
{
    [Serializable]
    public class BSSeriesDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Kept out of serialized copies; only the properties filled from it persist.
        /// </summary>
        [NonSerialized]
        private JBNV_SERVER_MSG_DATA jbnvServerMsgData;

        public BSSeriesDeviceInfo(string ipAddress, byte[] buffer, int bufferOffset, int bufferLength)
        {
            IPAddress = ipAddress;
            this.Series = CamType.BSSeries;
            if (buffer != null && buffer.Length != 0 && bufferLength > 0)
            {
                // The block is never smaller than the structure, so a short reply can still be
                // read as a whole one; a 100-byte reply into a larger structure leaves the tail of
                // the block beyond those bytes.
                int allocLength = Math.Max(bufferLength, Marshal.SizeOf(typeof(JBNV_SERVER_MSG_DATA)));
                IntPtr destination = Marshal.AllocHGlobal(allocLength);
                try
                {
                    // Zeroes the whole block first, because AllocHGlobal does not clear memory and
                    // bytes past the reply would otherwise be read as field values.
                    Marshal.Copy(new byte[allocLength], 0, destination, allocLength);
                    // Throws when bufferOffset plus bufferLength runs past the end of buffer; the
                    // outer catch then swallows it.
                    Marshal.Copy(buffer, bufferOffset, destination, bufferLength);
                    jbnvServerMsgData = (JBNV_SERVER_MSG_DATA)Marshal.PtrToStructure(destination, typeof(JBNV_SERVER_MSG_DATA));
                    // WebPort and DataPort both take the reply's web port field.
                    this.WebPort = this.DataPort = jbnvServerMsgData.jbServerPack.jspack.wWebPort;
                    this.ChannelTotal = jbnvServerMsgData.jbServerPack.jspack.wChannelCount;
                    this.Model = jbnvServerMsgData.jbServerPack.jspack.dwDeviceType.ToString();
                    try
                    {
                        this.MacAddress = this.jbnvServerMsgData.jbServerPack.bMac;
                    }
                    catch
                    { }
                    // The name is a fixed 32-byte field, so NUL padding is stripped after decoding
                    // with the default code page.
                    this.Name = Encoding.Default.GetString(jbnvServerMsgData.jbServerPack.jspack.szServerName).Replace("\0", "");
                    try
                    {
                        // The uint is widened to long for IPAddress(long); a failure here leaves
                        // only DNS unset.
                        this.DNS = new IPAddress(this.jbnvServerMsgData.jbServerPack.dwDNS).ToString();
                    }
                    catch
                    { }
                    try
                    {
                        this.Mask = new IPAddress(this.jbnvServerMsgData.jbServerPack.dwNetMask).ToString();
                    }
                    catch
                    { }
                    try
                    {
                        this.Gateway = new IPAddress(this.jbnvServerMsgData.jbServerPack.dwGateway).ToString();
                    }
                    catch
                    { }
                    // Returning inside try still runs finally, so the block is freed on success
                    // and on failure alike.
                    return;
                }
                catch
                {
                }
                finally
                {
                    if (destination != IntPtr.Zero)
                    {
                        try
                        {
                            Marshal.FreeHGlobal(destination);
                        }
                        catch { }
                    }
                }
            }
        }
        /// <summary>
        /// Structs default to sequential layout, so field order and sizes here fix which reply
        /// bytes each field reads; changing one shifts every later field, and the bool fields below
        /// marshal as 4-byte values by default.
        /// </summary>
        private struct JBNV_SERVER_MSG_DATA
        {
            internal int dwSize;
            internal int dwPackFlag;
            internal JBNV_SERVER_PACK_EX jbServerPack;
            internal JB_SERVER_MSG jbMsg;
        }
        private struct JBNV_SERVER_PACK
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            internal byte[] szIp;

            internal short wMediaPort;

            internal short wWebPort;

            internal short wChannelCount;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            internal byte[] szServerName;

            internal int dwDeviceType;

            internal int dwServerVersion;

            internal short wChannelStatic;

            internal short wSensorStatic;

            internal short wAlarmOutStatic;
        }
        private struct JBNV_SERVER_PACK_EX
        {
            internal JBNV_SERVER_PACK jspack;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            internal byte[] bMac;

            internal bool bEnableDHCP;

            internal bool bEnableDNS;

            internal uint dwNetMask;

            internal uint dwGateway;

            internal uint dwDNS;

            internal uint dwComputerIP;

            internal bool bEnableCenter;

            internal int dwCenterIpAddress;

            internal int dwCenterPort;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            internal byte[] csServerNo;

            internal int bEncodeAudio;
        }
        private struct JB_SERVER_MSG
        {
            internal int dwMsg;

            internal int dwChannel;

            internal SYSTEMTIME st;

            internal int cbSize;
        }
        private struct SYSTEMTIME
        {
            internal short wYear;

            internal short wMonth;

            internal short wDayOfWeek;

            internal short wDay;

            internal short wHour;

            internal short wMinute;

            internal short wSecond;

            internal short wMilliseconds;
        }
    }
}
