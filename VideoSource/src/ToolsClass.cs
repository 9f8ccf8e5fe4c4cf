using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;

namespace VideoSource
{
    /// <summary>
    /// Shared helpers: memory, byte strings, MAC and IP addresses, screens and files.
    /// </summary>
    public static class ToolsClass
    {
        public static unsafe void memcpy(IntPtr dst, IntPtr src, int count)
        {
            // Overlapping blocks are allowed (UnmanagedByteQueue moves its tail down).
            Buffer.MemoryCopy((void*)src, (void*)dst, count, count);
        }

        public static unsafe void memset(IntPtr dst, int value, int count)
        {
            byte* p = (byte*)dst;
            for (int i = 0; i < count; i++)
                p[i] = (byte)value;
        }

        /// <summary>
        /// True when pattern stands in buffer at offset.
        /// </summary>
        public static bool Compare(byte[] buffer, byte[] pattern, int offset)
        {
            if (buffer == null || pattern == null || offset < 0 || buffer.Length - offset < pattern.Length)
                return false;
            for (int i = 0; i < pattern.Length; i++)
            {
                if (buffer[offset + i] != pattern[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes length bytes (all when -1) with the given encoding, the system one when null.
        /// </summary>
        public static string ByteToStr(byte[] bytes, Encoding encoding = null, int length = -1)
        {
            return (encoding ?? Encoding.Default).GetString(bytes, 0, length < 0 ? bytes.Length : length);
        }

        /// <summary>
        /// Encodes with the system encoding. With a length the result has exactly that many bytes:
        /// zero padded, or cut.
        /// </summary>
        public static byte[] StrToByte(string str, int length = -1)
        {
            byte[] bytes = Encoding.Default.GetBytes(str);
            if (length < 0)
                return bytes;
            byte[] result = new byte[length];
            Array.Copy(bytes, result, Math.Min(length, bytes.Length));
            return result;
        }

        public static bool CompareMac(byte[] mac1, byte[] mac2)
        {
            if (mac1 == null || mac2 == null)
                return mac1 == mac2;
            return mac1.SequenceEqual(mac2);
        }

        /// <summary>
        /// Asks the host once (which makes the system resolve its hardware address) and reads its
        /// MAC from the neighbour table. Throws when the address is not resolved.
        /// </summary>
        public static byte[] GetMacByARP(string ip)
        {
            IPAddress address = IPAddress.Parse(ip);
            try
            {
                using (var ping = new Ping())
                    ping.Send(address, 1000);
            }
            catch (PingException)
            {
            }

            // /proc/net/arp: IP address, HW type, Flags, HW address, Mask, Device.
            foreach (string line in File.ReadAllLines("/proc/net/arp").Skip(1))
            {
                string[] columns = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length > 3 && columns[0] == address.ToString() && columns[2] != "0x0")
                    return columns[3].Split(':').Select(b => Convert.ToByte(b, 16)).ToArray();
            }
            throw new InvalidOperationException(string.Format("No ARP entry for {0}", ip));
        }

        /// <summary>
        /// True when the ARP table already maps ip to mac.
        /// </summary>
        public static bool CompareMacWithARP(string ip, byte[] mac, ILog log)
        {
            try
            {
                return CompareMac(GetMacByARP(ip), mac);
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Debug(string.Format("ARP lookup of {0} failed", ip), ex);
                return false;
            }
        }

        /// <summary>
        /// An IPv4 address kept as in the device structures (first octet in the low byte).
        /// </summary>
        public static string IntToIP(uint ip)
        {
            return new IPAddress(ip).ToString();
        }

        /// <summary>
        /// Pads each octet of an IPv4 address to three digits so that addresses sort as text,
        /// e.g. 192.168.1.20 gives 192.168.001.020. Other text is returned unchanged.
        /// </summary>
        public static string IPtoString(string ip)
        {
            IPAddress address;
            if (ip == null || !IPAddress.TryParse(ip, out address) || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                return ip;
            return string.Join(".", address.GetAddressBytes().Select(b => b.ToString("000")));
        }

        public static bool PathFileExists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>
        /// The screen with that index, or null when there is none.
        /// </summary>
        public static Screen GetScreenFromIndex(int index)
        {
            Screen[] screens = Screen.AllScreens;
            return index >= 0 && index < screens.Length ? screens[index] : null;
        }

        /// <summary>
        /// The handle of the active window of this application, zero when none is active.
        /// </summary>
        public static IntPtr GetForegroundWindow()
        {
            Form form = Form.ActiveForm;
            return form != null ? form.Handle : IntPtr.Zero;
        }

        /// <summary>
        /// Reads a stored CamType name; empty or unknown text gives CamType.Unknown.
        /// </summary>
        public static CamType String2CamType(string str)
        {
            CamType type;
            return Enum.TryParse(str, out type) && Enum.IsDefined(typeof(CamType), type) ? type : CamType.Unknown;
        }

        public static DeviceNameDisplayFormat GetDeviceNameDisplayFormatByStr(string str)
        {
            return (DeviceNameDisplayFormat)Enum.Parse(typeof(DeviceNameDisplayFormat), str);
        }

        /// <summary>
        /// Opens a PDF given relative to the program folder with the program the system uses for it;
        /// outside Windows that is the desktop's xdg-open (Mono's shell would start the PDF itself).
        /// </summary>
        public static void OpenPdfHelp(string relativePath)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + (Application.StartupPath + relativePath).Replace('\\', '/') + "\"");
            else
                Process.Start(Application.StartupPath + relativePath);
        }

        /// <summary>
        /// Turns off the ffdshow tray icon for the video and audio decoders of this user.
        /// </summary>
        public static void DisableFFDShowTrayIcon()
        {
            foreach (string keyName in new[] { @"SOFTWARE\GNU\ffdshow", @"SOFTWARE\GNU\ffdshow_audio" })
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, true))
                    {
                        if (key != null)
                            key.SetValue("trayIcon", 0);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
