/*
 * Turns a raw byte buffer received from a device into readable identity and network properties.
 * The constructor copies the buffer into zero-filled unmanaged memory that is at least as large as
 * the nested JBNV_SERVER_MSG_DATA layout. It marshals that memory into the struct and reads port,
 * channel count, model, MAC, name and the DNS, netmask and gateway addresses from its
 * JBNV_SERVER_PACK_EX and JBNV_SERVER_PACK parts. Failures while reading are swallowed, so a bad
 * or short buffer leaves the remaining properties at their defaults.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using VideoSource;

namespace Peldatro.BSSeries
{
    /// <summary>
    /// Класс представляет информацию об устройстве
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Прочитанная структура данных устройства
        /// </summary>
        private JBNV_SERVER_MSG_DATA jbnvServerMsgData;

        /// <summary>
        /// MAC-адрес
        /// </summary>
        public string MACAddress { get; private set; }
        /// <summary>
        /// IP-адрес устройства
        /// </summary>
        public string IPAddress { get; private set; }
        /// <summary>
        /// Порт web-сервера
        /// </summary>
        public int Port { get; private set; }
        /// <summary>
        /// DNS-адрес
        /// </summary>
        public string DNSAddress { get; private set; }
        /// <summary>
        /// Шлюз
        /// </summary>
        public string Gateway { get; private set; }
        /// <summary>
        /// Маска сети
        /// </summary>
        public string Netmask { get; private set; }
        /// <summary>
        /// Наименование модели устройства
        /// </summary>
        public string ModelName { get; private set; }
        /// <summary>
        /// Наименование устройства (пользовательское)
        /// </summary>
        public string DeviceName { get; private set; }
        /// <summary>
        /// Кол-во каналов
        /// </summary>
        public int ChannelCount { get; private set; }

        /// <summary>
        /// Конструктор класса DeviceInfo
        /// </summary>
        /// <param name="ipAddress">IP-адрес</param>
        /// <param name="buffer">буфер информации</param>
        public DeviceInfo(string ipAddress, byte[] buffer)
        {
            // The address comes from the caller, not from the szIp bytes in the buffer, so it is
            // set even when the buffer is null or empty and nothing else gets filled.
            this.IPAddress = ipAddress;
            // A null or zero-length buffer skips parsing entirely: every property except IPAddress
            // stays null or 0.
            if (buffer != null && buffer.Length > 0)
            {
                // размещаем в памяти
                int allocatedSize = Math.Max(buffer.Length, Marshal.SizeOf(typeof(JBNV_SERVER_MSG_DATA)));
                IntPtr allocatedMemory = Marshal.AllocHGlobal(allocatedSize);
                try
                {
                    // копируем буфер в размещенную память 
                    Marshal.Copy(new byte[allocatedSize], 0, allocatedMemory, allocatedSize);
                    Marshal.Copy(buffer, 0, allocatedMemory, buffer.Length);

                    // читаем структуру из буфера
                    jbnvServerMsgData = (JBNV_SERVER_MSG_DATA)Marshal.PtrToStructure(allocatedMemory, typeof(JBNV_SERVER_MSG_DATA));

                    // The ushort-sized port and channel count are read into signed shorts, so
                    // values above 32767 would come out negative when widened to int.
                    this.Port = jbnvServerMsgData.jbServerPack.jspack.wWebPort;
                    this.ChannelCount = jbnvServerMsgData.jbServerPack.jspack.wChannelCount;
                    // The model is the numeric device type written as a decimal string, not a text
                    // name.
                    this.ModelName = jbnvServerMsgData.jbServerPack.jspack.dwDeviceType.ToString();

                    try
                    {
                        // If the helper throws, MACAddress stays null and parsing carries on with
                        // the other fields.
                        this.MACAddress = ByteController.ByteToHexRepresentation(jbnvServerMsgData.jbServerPack.bMac);
                    }
                    catch
                    {
                    }
                    // The name is a fixed 32-byte field decoded with the system's default code
                    // page. Trailing and embedded NUL padding is removed, so a short name does not
                    // end in zero characters.
                    this.DeviceName = Encoding.Default.GetString(jbnvServerMsgData.jbServerPack.jspack.szServerName).Replace("\0", "");
                    try
                    {
                        // The uint is widened to long for the IPAddress(long) constructor, which
                        // takes the low-order byte as the first octet. A failure here leaves
                        // DNSAddress null without affecting the netmask or gateway below.
                        this.DNSAddress = new IPAddress(jbnvServerMsgData.jbServerPack.dwDNS).ToString();
                    }
                    catch
                    {
                    }
                    try
                    {
                        this.Netmask = new IPAddress(jbnvServerMsgData.jbServerPack.dwNetMask).ToString();
                    }
                    catch
                    {
                    }
                    try
                    {
                        this.Gateway = new IPAddress(jbnvServerMsgData.jbServerPack.dwGateway).ToString();
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
                finally
                {
                    // The block is freed in finally, so it is released even when marshalling or a
                    // property read throws.
                    if (allocatedMemory != IntPtr.Zero)
                    {
                        try
                        {
                            Marshal.FreeHGlobal(allocatedMemory);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Основная структура данных
        /// </summary>
        private struct JBNV_SERVER_MSG_DATA
        {
            /// <summary>
            /// Without a StructLayout attribute these structs still marshal sequentially, which is
            /// the C# default for structs. Field order and sizes therefore have to match the
            /// device's byte layout exactly.
            /// </summary>
            internal int dwSize;
            internal int dwPackFlag;
            /// <summary>
            /// Nested structs are laid out inline, so jbServerPack starts right after the two
            /// leading ints.
            /// </summary>
            internal JBNV_SERVER_PACK_EX jbServerPack;
            internal JB_SERVER_MSG jbMsg;       
        }

        /// <summary>
        /// Структура с информацией о сервере
        /// </summary>
        private struct JBNV_SERVER_PACK
        {
            /// <summary>
            /// ByValArray with SizeConst makes each array a fixed-length inline block of that many
            /// bytes rather than a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            internal byte[] szIp;//[16]
            internal short wMediaPort;
            internal short wWebPort;
            internal short wChannelCount; // 视频通道数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            internal byte[] szServerName;// [32]
            internal int dwDeviceType;
            internal int dwServerVersion;
            internal short wChannelStatic;
            internal short wSensorStatic;
            internal short wAlarmOutStatic;
        }

        /// <summary>
        /// Расширенная структура с информацией о сервере
        /// </summary>
        private struct JBNV_SERVER_PACK_EX
        {
            internal JBNV_SERVER_PACK jspack;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            internal byte[] bMac;
            /// <summary>
            /// By default a bool field marshals as a 4-byte Win32 BOOL, so each of these takes four
            /// bytes in the layout, not one.
            /// </summary>
            internal bool bEnableDHCP;// 是否开启DHCP
            internal bool bEnableDNS;// 是否动态获取DNS
            internal uint dwNetMask;// 子网掩码
            internal uint dwGateway;// 网关
            internal uint dwDNS;// DNS地址
            internal uint dwComputerIP;
            internal bool bEnableCenter;// 是否启用中心服务器
            internal int dwCenterIpAddress;// 中心服务器地址
            internal int dwCenterPort;// 中心服务器端口
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            internal byte[] csServerNo;// 服务器序列号
            internal int bEncodeAudio; // 通道是是否支持音频  
        }

        /// <summary>
        /// Структура сообщения удаленного сервера
        /// </summary>
        private struct JB_SERVER_MSG
        {
            internal int dwMsg;
            internal int dwChannel;
            internal SYSTEMTIME st;
            internal int cbSize;
        }

        /// <summary>
        /// The explicit sequential layout matches the default used by the other structs: eight
        /// consecutive shorts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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
