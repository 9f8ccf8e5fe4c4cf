/*
 * Declares a fixed-size sequential layout for two FTP destinations, each with URL, path, port,
 * user and password, followed by 32 reserved bytes.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
	[StructLayout(LayoutKind.Sequential)]
	public struct FTP_CONFIG
	{
		/// <summary>
		/// Text fields are raw byte buffers inlined in the struct. Strings must be encoded and
		/// padded to exactly SizeConst bytes before marshalling.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] ftpURL;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] ftpPath;
		public int ftpPort;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] ftpUser;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] ftpPsw;

		/// <summary>
		/// The second destination repeats the first one's field order and sizes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] ftpURL2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] ftpPath2;
		public int ftpPort2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] ftpUser2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] ftpPsw2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst= 32)]
		public byte[] res;
	}
}
