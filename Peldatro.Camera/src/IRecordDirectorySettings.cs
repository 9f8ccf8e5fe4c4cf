using System;
using Microsoft.Extensions.Logging;
using log4net;

namespace Peldatro.Camera
{
	/// <summary>
	/// Настройки записи в директорию
	/// </summary>
	public interface IRecordDirectorySettings : IRecordSettings
	{
		/// <summary>
		/// Порог свободного места на диске, при достижении которого запись перестанет производиться
		/// </summary>
		long DiskFreeSpaceLimit { get; }
		/// <summary>
		/// Порог свободного места на диске, при достижении которого запись перестанет производиться из-за какой-либо ошибки
		/// </summary>
		long DiskFreeSpaceLimitCrash { get; set; }
		/// <summary>
		/// Формат запрашиваемого контейнера
		/// </summary>
		ContainerFormat ContainerFormat { get; }
		/// <summary>
		/// Длина файла записи
		/// </summary>
		TimeSpan FileLength { get; }
		/// <summary>
		/// Длина буфера до триггера
		/// </summary>
		TimeSpan PredBufferLength { get; }
		/// <summary>
		/// Длина буфера после триггера
		/// </summary>
		TimeSpan PostBufferLength { get; }
		/// <summary>
		/// Префикс имени файла
		/// </summary>
		string FilePrefix { get; }
		/// <summary>
		/// Для работы только по сети. Логин для доступа к сетевой директории записи
		/// </summary>
		string DirectoryLogin { get; }
		/// <summary>
		/// Для работы только по сети. Пароль для доступа к сетевой директории записи
		/// </summary>
		string DirectoryPassword { get; }
	}
}
