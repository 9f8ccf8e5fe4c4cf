using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: NET_CONFIG
    /// Описание: Сетевые параметры
    ///           Обратите внимание, что эта структура предназначена для EXE-Compiler для 32-битного выравнивания!
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 32)]
    public struct NET_CONFIG
    {
        /// <summary>
        /// IP addresses are kept as 32-bit values; their byte order must follow the device format.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint IPAddr;
        [MarshalAs(UnmanagedType.U4)]
        public uint SubNetMask;
        [MarshalAs(UnmanagedType.U4)]
        public uint GateWay;
        [MarshalAs(UnmanagedType.U2)]
        public ushort ComPortNo;
        [MarshalAs(UnmanagedType.U2)]
        public ushort WebPortNo;
        /// <summary>
        /// Multicast address, stored as a 32-bit value like the other addresses.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint MultiCastIPAddr;		//多播地址
        [MarshalAs(UnmanagedType.U2)]
        public ushort MultiCastPortNo;
        /// <summary>
        /// Six bytes of hardware address.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] RT8139MAC;
        [MarshalAs(UnmanagedType.U1)]
        public byte DHCP;
        [MarshalAs(UnmanagedType.U1)]
        public byte PppoeOpen;
        /// <summary>
        /// PPPoE and DDNS names take 33 bytes and passwords 17 bytes, matching the native buffer
        /// sizes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] PppoeName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] PppoePass;
        [MarshalAs(UnmanagedType.U4)]
        public uint PppoeTimes;
        [MarshalAs(UnmanagedType.U4)]
        public uint PppoeIPAddr;
        [MarshalAs(UnmanagedType.U4)]
        public uint DdnsOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] DdnsName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] DdnsPass;
        /// <summary>
        /// Text field of 33 bytes that can hold a domain name or an IP.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] DdnsIP;			//域名或IP 
        [MarshalAs(UnmanagedType.U2)]
        public ushort DdnsPortNo;
        [MarshalAs(UnmanagedType.U2)]
        public ushort DdnsMapWebPort;
        [MarshalAs(UnmanagedType.U2)]
        public ushort DdnsMapDataPort;
        [MarshalAs(UnmanagedType.U4)]
        public uint DNSHostIP;		
        /// <summary>
        /// Marshaled as a four-byte BOOL, not as one byte.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool ConnectCenter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] ConnectCenterIP;
        [MarshalAs(UnmanagedType.U2)]
        public ushort ConnectCenterPort;
        /* BS7008 Дополнительные функции */
        [MarshalAs(UnmanagedType.U2)]
        public ushort appFunction;		//Функция приложения, 0x0100:FTP Client
        [MarshalAs(UnmanagedType.U1)]
        public byte tcpSendInterval;		//TCP 发送间隔, only for middleware protocol
        [MarshalAs(UnmanagedType.U1)]
        public byte udpSendInterval;		//UDP 发送间隔, only for middleware protocol
        /// <summary>
        /// MTU in bytes; 1500 is the usual default.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public ushort PacketMTU;		//网络 MTU, Default=1500
        [MarshalAs(UnmanagedType.U1)]
        public byte CaptureMode;		//Test Mode
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] CapturePort;		//Test Port
        //альтернативный IP или доменное имя обслуживания
        [MarshalAs(UnmanagedType.U4)]
        public uint DdnsIP2;		//另一个备用 IP дифференцированного обслуживания域名или IP
        //порт обслуживания
        [MarshalAs(UnmanagedType.U2)]
        public ushort DdnsPortNo2;	//域名服务器端口(B5S)
        /// <summary>
        /// The attribute applies to sysByname below the comment lines, a 33-byte buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        //alias устройства
        public byte[] sysByname;
        //состояние настройки сервера
        [MarshalAs(UnmanagedType.U1)]
        public byte domainSetState;
    }
}
