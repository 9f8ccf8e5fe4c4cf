namespace Peldatro.Camera
{
	/// <summary>
	/// Объект синхронизации. Для исключения совместного доступа к данным и функциям
	/// Предназначен для предотвращения конфликтов параллельных потоков при доступе к данным (или функциям)
	/// </summary>
	public interface ILockObjectFactory
	{
		/// <summary>
		/// Возвращает lock-объект для данного ключа
		/// </summary>
		/// <param name="key">ключ для lock-объекта</param>
		LockObject GetLockObject(string key);
		/// <summary>
		/// Удаляет объект синхронизации из фабрики
		/// </summary>
		/// <param name="obj">объект синхронизации</param>
		void FreeObject(object obj);
	}
}
