namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания пользователя устройства.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_USER_CONFIG
	{
		/// <summary>
		/// Уровень доступа.
		/// </summary>
		public int Level;

		/// <summary>
		/// Имя пользователя.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=17)] 
		public byte[] Name;

		/// <summary>
		/// Пароль.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=17)] 
		public byte[] Password;
	}
}
