namespace Peldatro.Camera
{
	/// <summary>
	/// Уровень доступа юзера 
	/// </summary>
	public enum UserSecurityLevelType : long
	{
		/// <summary>
		/// Уровень доступа не определён
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Только просмотр
		/// </summary>
		Viewer = 0b0111111,
		/// <summary>
		/// Просмотр, управление объективом,звук
		/// </summary>
		Operator = 0b11000111111,
		/// <summary>
		/// Все права
		/// </summary>
		Administrator = 0b11111111111
	}
}
