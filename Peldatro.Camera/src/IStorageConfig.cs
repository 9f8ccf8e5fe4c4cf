namespace Peldatro.Camera
{
	/// <summary>
	/// Данные для подключения к хранилищу. Параметры могут быть пусты.
	/// </summary>
	public interface IStorageConfig
	{
		/// <summary>
		/// Имя пользователя для авторизации в удаленном хранилище (NAS)
		/// </summary>
		string Login { get; set; }
		/// <summary>
		/// Пароль для авторизации в удаленном хранилище (NAS)
		/// </summary>
		string Password { get; set; }
		/// <summary>
		/// Путь (имя) в формате CIFS
		/// </summary>
		string Path { get; set; }
        /// <summary>
        /// Возможность задействовать хранилище в качестве пула хранения файлов
        /// </summary>
        bool? Enabled { get; set; }
        /// <summary>
        /// Размер раздела подключенного хранилища
        /// </summary>
        long? TotalSize { get; set; }
		/// <summary>
		/// Размер свободного пространства на подключенном хранилище
		/// </summary>
		long? FreeSize { get; set; }
	}
}
