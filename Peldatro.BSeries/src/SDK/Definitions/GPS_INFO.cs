/*
 * Declares a sequential native GPS record: single bytes, a 16-bit port, a 32-bit IP, an 11-byte
 * phone number and 3 reserved bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
	[StructLayout(LayoutKind.Sequential)]
	public struct GPS_INFO
	{
		public Byte bGpsOpen;
		public Byte gpsStatus;
		public UInt16 serverPort;
		/// <summary>
		/// Holds the raw 32-bit value; nothing here sets its byte order.
		/// </summary>
		public UInt32 serverIP;
		public Byte bGpsOSD;
		public Byte gpsPlatform;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		public byte[] phoneNum;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public Byte[] res;
	}
}
