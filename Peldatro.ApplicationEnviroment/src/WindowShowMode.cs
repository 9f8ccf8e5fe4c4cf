namespace Peldatro
{
	/// <summary>
	/// Enumerations frequently used while working with the Win32 API's
	/// </summary>
	public enum WindowShowMode
	{
		/// <summary>
		/// Hide
		/// </summary>
		Hide	= 0,
		/// <summary>
		/// ShowNormal
		/// </summary>
		ShowNormal				= 1,
		/// <summary>
		/// ShowMinimized
		/// </summary>
		ShowMinimized			= 2,
		/// <summary>
		/// ShowMaximized
		/// </summary>
		ShowMaximized			= 3,
		/// <summary>
		/// ShowNoActive
		/// </summary>
		ShowNoActive			= 4,
		/// <summary>
		/// Show
		/// </summary>
		Show					= 5,
		/// <summary>
		/// Minimize
		/// </summary>
		Minimize				= 6,
		/// <summary>
		/// ShowMinNoActive
		/// </summary>
		ShowMinNoActive			= 7,
		/// <summary>
		/// ShowNA
		/// </summary>
		ShowNA					= 8,
		/// <summary>
		/// ShowRestore
		/// </summary>
		ShowRestore				= 9,
		/// <summary>
		/// ShowDefault
		/// </summary>
		ShowDefault				= 10,
		/// <summary>
		/// ForceMinimize
		/// </summary>
		ForceMinimize			= 11
	}
}
