namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания PTZ-протокола.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_PROTOCOL_INFO
	{
		/// <summary>
		/// Имя протокола.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] Name;

		/// <summary>
		/// Наличие протокола.
		/// </summary>
		public byte Exist;

		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public byte[] nReserved;
	}
}
