using System;
using Peldatro.RecordFileStreamBase;
using Peldatro.AudioVideoFormats;
using log4net;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Поддержка временной загрузки записи в tmp файл
    /// </summary>
    public class FrameStreamHttpPreloaded : FrameStreamHttp, IPreloaded
    {
        /// <summary>
        /// Реализация параллельного чтения на основе tmp файла
        /// </summary>
        public bool IsParallelLoadSupported
        {
            // Always true for this type, since reads are served from the temporary file while it
            // is still being loaded.
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="fileName">Полное имя файла, находящегося на удаленном сервере, включая URL</param>
        public FrameStreamHttpPreloaded(string fileName)
            : this(fileName, DateTime.MinValue) { }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="fileName">Полное имя файла, находящегося на удаленном сервере, включая URL</param>
        /// <param name="fileRegistrationTime">Время регистрации файла в плейлисте</param>
        public FrameStreamHttpPreloaded(string fileName, DateTime fileRegistrationTime) : base(fileName, fileRegistrationTime) { }
        /// <summary>
        /// Дождаться окончания загрузки файла, переданного в аргументе конструктора
        /// </summary>
        /// <param name="timeout">Таймаут ожидания</param>
        /// <returns>True - окончание загрузки</returns>
        public bool EndLoad(int timeout)
        {
            // Stays false unless the load event is signalled within the timeout; a timeout or any
            // exception raised while waiting also yields false.
            bool Result = false;
            // Every exception is swallowed here, so callers cannot tell a failed wait from a
            // timeout; both return false.
            try
            {
                //Ожидаем открытия события загрузки
                if (tmpFileLoadingEvent.WaitOne(timeout))
                {
                    //Событие открыто, то есть закачка файла завершена
                    Result = true;
                }
                else
                {
                    //Событие не открыто (таймаут истек). Загрузку прерываем
                    if (loadFileTokenSource != null) loadFileTokenSource.Cancel();
                }
            }
            catch { }
            // On a timeout the load is cancelled only when a token source exists; if it is null,
            // the download is left running.
            return Result;
        }
        /// <summary>
        /// Log4Net
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(FrameStreamHttpPreloaded));
    }
}
