using VideoSource;
using System.Collections.Generic;

namespace Peldatro.Camera
{
	/// <summary>
	/// Управляет пользовательскими настройками
	/// </summary>
	public interface IUserOptionsManager
	{
		/// <summary>
		/// Извлекает всех существующих пользователей
		/// </summary>
		List<UserOptions> GetUserOptions();

		/// <summary>
		/// Устанавливает пользовательские настройки
		/// </summary>
		void SetUserOptions(List<UserOptions> opt);

		/// <summary>
		/// Возвращает уровень доступа пользователя. 
		/// </summary>
		UserSecurityLevelType GetUserSecurityLevel();
	}
}
