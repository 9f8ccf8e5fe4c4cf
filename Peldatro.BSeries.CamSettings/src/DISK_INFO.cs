namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания информации о дисках устройства.
	/// </summary>
	public struct DISK_INFO
	{
		/// <summary>
		/// Количество дисков.
		/// </summary>
		public int DiskNum;

		/// <summary>
		/// Типы дисков.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public byte[] DiskType;

		/// <summary>
		/// Общий объем дисков.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public int[] TotalSize;

		/// <summary>
		/// Свободный объем дисков.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public int[] FreeSize;

		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public byte[] Reserved;
	}
}
