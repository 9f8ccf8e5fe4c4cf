using System;
using System.Collections.Generic;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Registers and unregisters archive files and lists their paths. RegisterFile and
    /// UnregisterFile report failure by returning false, so callers must check the result.
    /// GetRegisteredFilePaths counts files from lastTime within the given roots, and a topCount of
    /// -1 returns all of them.
    /// </summary>
    public interface IArchiveGateway
    {
        /// <summary>
        /// Регистрация файла
        /// </summary>
        /// <param name="openFileTime">Время открытия файла</param>
        /// <param name="closeFileTime">Время закрытия файла</param>
        /// <param name="dirPath">Путь к папке с файлом</param>
        /// <param name="fileName">Имя файла</param>
        /// <param name="fileLength">Размер файла</param>
        /// <param name="registrationIp">IP регистрирующего сервера</param>
        /// <param name="channel">Номер канала регистрирующей камеры</param>
        /// <param name="port">Порт регистрирующей камеры</param>
        /// <returns>
        /// true - если регистрация файла осуществилась,
        /// false - если файл не был зарегистрирован
        /// </returns>
        bool RegisterFile(
            DateTime openFileTime, 
            DateTime closeFileTime, 
            string dirPath, 
            string fileName, 
            long fileLength, 
            string registrationIp, 
            short channel, 
            int port,
            string camType,
            short recordType
            );


        /// <summary>
        /// Разрегистрация файла
        /// </summary>
        /// <param name="fullFileName">Полное имя файла</param>
        /// <returns>
        /// true - если разрегистрация файла осуществилась,
        /// false - если файл не был разрегистрирован
        /// </returns>
        bool UnregisterFile(string fullFileName);

        /// <summary>
        /// Найти пути к файлам по их регистрации
        /// </summary>
        /// <param name="rootsForClear">Список имен корневых папок как путей архива</param>
        /// <param name="lastTime">Точка отсчета для вывода файлов по их регистрации</param>
        /// <param name="topCount">Таскольо файлов выводить (-1 - все файлы)</param>
        /// <returns>Возращает перечень имен файлов</returns>
        IEnumerable<string> GetRegisteredFilePaths(IList<string> rootsForClear, DateTime lastTime, int topCount = -1);
    }
}
