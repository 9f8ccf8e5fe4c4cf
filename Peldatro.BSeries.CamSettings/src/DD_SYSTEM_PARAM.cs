/*
 * Holds the device's system parameters as a packed, sequential block. Field order and array
 * lengths set its byte layout, and it is the first member of DD_NVD_CONFIG.
 */
namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания системных параметров устройства.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_SYSTEM_PARAM
	{
		/// <summary>
		/// Имя устройства.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] Name;

		public byte Type;

		public byte Language;

		public byte Standard;

		/// <summary>
		/// The ints begin at offset 36: Name takes 33 bytes and Type, Language and Standard one
		/// byte each, with no padding under Pack=1.
		/// </summary>
		public int ID;

		public int RS485Addr;

		public int RS485Func;

		public int RS485Baud;

		public int Version;

		public byte RemoteID;

		public byte Audio;

		public byte TimeOn;

		public byte DispMode;

		public byte ImageQulity;

		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=31)] 
		private byte[] Reserve;
	}
}
