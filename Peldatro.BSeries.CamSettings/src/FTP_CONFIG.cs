/*
 * Holds two sets of FTP settings, a primary set and a second set with the suffix 2. Each set has
 * an address, path, port, user and password, laid out sequentially.
 */
namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров FTP.
	/// </summary>
	public struct FTP_CONFIG

	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=64)] 
		public byte[] ftpURL;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=64)] 
		public byte[] ftpPath;

		/// <summary>
		/// Starts at offset 128, right after the two 64-byte buffers; that offset is already
		/// 4-aligned.
		/// </summary>
		public int ftpPort; 				//端口

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)] 
		public byte[] ftpUser;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)] 
		public byte[] ftpPsw;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=64)] 
		public byte[] ftpURL2;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=64)] 
		public byte[] ftpPath2;

		/// <summary>
		/// Each set spans 196 bytes (64+64+4+32+32), so this port sits at offset 324, and res
		/// begins at 392, for 424 bytes in all.
		/// </summary>
		public int ftpPort2; 	 //端口

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)] 
		public byte[] ftpUser2;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)] 
		public byte[] ftpPsw2;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)] 
		public byte[] res;		
	}
}
