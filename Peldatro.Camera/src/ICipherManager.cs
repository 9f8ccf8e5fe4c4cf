using System.Collections.Generic;
using System.Threading;
using Peldatro.Camera.Settings;

namespace Peldatro.Camera
{
	/// <summary>
	/// Менеджер шифрования интерфейса конфигурирования
	/// </summary>
	public interface ICipherManager
	{
        /// <summary>
        /// Устанавливает параметры шифрации
        /// </summary>
        /// <param name="set">Параметры шифрации</param>
        /// <param name="index">Индекс видеокамеры (0 - 11)</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
		void SetCipher(CipherSettings set, int index, CancellationToken cancelToken = default);
       
        /// <summary>
        /// Возвращает шифрование для всех каналов, работающих в шифрованном режиме
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Dictionary<int, CipherSettings> ListCiphers(CancellationToken cancelToken = default);
        
        /// <summary>
        /// Отменяет шифрование для данного канала
        /// </summary>
        /// <param name="index">Индекс видеокамеры (0 - 11)</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        void DeleteCipher(int index, CancellationToken cancelToken = default);

		/// <summary>
		/// Получить длину строки ключа
		/// </summary>
		/// <param name="type">тип шифрования</param>
		int GetKeyStringLength(CipherType type);
	}
}
