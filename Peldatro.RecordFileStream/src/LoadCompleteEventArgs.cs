using System;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Аргументы для события <see cref="E:LoadBackground.LoadComplete"/>
    /// </summary>
    public class LoadCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Возвращает название загруженного в кэш файла.
        /// </summary>
        /// <value>
        /// Название загруженного в кэш файла.
        /// </value>
        public String FileName { get; private set; }

        /// <summary>
        /// Возвращает размер загружаемого в кэш файла.
        /// </summary>
        /// <value>
        /// Размер загружаемого в кэш файла.
        /// </value>
        public Int64 TotalBytes { get; private set; }
        
        /// <summary>
        /// Возвращает количество загруженной информации, которая была загружена в кэш.
        /// </summary>
        /// <value>
        /// Размер загруженной в кэш информации, которая была загружена в кэш.
        /// </value>
        public Int64 DownloadedBytes { get; private set; }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="LoadCompleteEventArgs"/>, используя заданные данные методов доступа для членов <see cref="FileName"/>, <see cref="TotalBytes"/>, <see cref="DownloadedBytes"/>, <see cref="IsLoggingDone"/>
        /// </summary>
        /// <param name="fileName"> Имя загруженного в кэш файла.</param>
        /// <param name="totalBytes"> Размер файла.</param>
        /// <param name="downloadedBytes"> Размер информации, которая была загружена в кэш.</param>
        /// <param name="isLoggingDone"> Признак возможности начать загружать информации в кэш</param>
        public LoadCompleteEventArgs(string fileName, long totalBytes, long downloadedBytes, bool isLoggingDone = false)
        {
            // Progress data for a load into the cache: DownloadedBytes out of TotalBytes for
            // FileName.
            FileName = fileName;
            TotalBytes = totalBytes;
            DownloadedBytes = downloadedBytes;
            // Defaults to false unless the caller passes a value; it stays settable afterwards
            // through the public setter.
            IsLoggingDone = isLoggingDone;
        }

        /// <summary>
        /// Возвращает или задает признак - возможности загружать информацию в кэш
        /// </summary>
        /// <value>
        /// Признак возможности загружать информацию в кэш.
        /// </value>
        public bool IsLoggingDone { get; set; } 
    }
}
