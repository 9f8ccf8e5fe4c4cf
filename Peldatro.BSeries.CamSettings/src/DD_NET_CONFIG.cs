/*
 * Holds the device's network settings as a byte-exact block for native calls. Sequential layout
 * with Pack=1 places each field directly after the previous one with no padding, so the field
 * order and every SizeConst fix the block's size and offsets. When the struct is marshaled to
 * unmanaged memory, each byte array must have exactly its declared length, or marshaling fails.
 */
namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания сетевых параметров устройства.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_NET_CONFIG
	{
		public int IPAddr;

		public int SubNetMask;

		public int GateWay;

		public short ComPortNo;

		public short WebPortNo;

		public int MultiCastIPAddr;

		public short MultiCastPortNo;

		/// <summary>
		/// Six bytes, the length of an Ethernet MAC address.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=6)] 
		public byte[] RT8139MAC;

		public byte DHCP;

		/// <summary>
		/// Under Pack=1 this short starts at an odd offset. IPAddr through RT8139MAC fill bytes
		/// 0–27 and DHCP is byte 28, so PppoeOpen sits at 29.
		/// </summary>
		public short PppoeOpen;

		public int PppoeIPAddr;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] PppoeName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=17)] 
		public byte[] PppoePass;

		public int DdnsOpen;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] DdnsName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=17)] 
		public byte[] DdnsPass;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] DdnsIP;

		public short DdnsPortNo;

		public short DdnsMapWebPort;

		public short DdnsMapDataPort;

		public short DNSHostIP;

		/// <summary>
		/// A bool field in a struct marshals by default as a 4-byte Win32 BOOL, so it takes four
		/// bytes of the block, not one.
		/// </summary>
		public bool ConnectCenter;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] ConnectCenterIP;

		public short ConnectCenterPort;

		public short appFunction;

		public byte tcpSendInterval;

		public byte udpSendInterval;

		public short PacketMTU;

		public byte CaptureMode;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public byte[] CapturePort;

		public int DdnsIP2;

		public short DdnsPortNo2;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] sysByname;

		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=1)] 
		public byte[] NetReserve;
	}
}
