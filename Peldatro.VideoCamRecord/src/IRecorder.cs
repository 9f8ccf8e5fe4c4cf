using System;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Интерфейс записчика/реистратора данных
    /// </summary>
    public interface IRecorder : IDisposable
    {
        /// <summary>
        /// Текущее состояние записчика/реистратора данных
        /// </summary>
        RecorderState State { get; }

        /// <summary>
        /// Запустить запись видеопотока с IP камер
        /// </summary>
        void StartRecord();

        /// <summary>
        /// Остановить запись видеопотока с IP камер
        /// </summary>
        /// <param name="type">Тип остановки записи</param>
        void StopRecord(StopRecordType type);

        /// <summary>
        /// Настройки записи
        /// </summary>
        IRecordSettings RecordSettings { get; }

        /// <summary>
        /// Признак режима записи видео.
        /// Если установлен false, то событие готовности видео кадра не обрабатывается.
        /// По умолчанию true
        /// </summary>
        bool IsVideoEnabled { get; set; }

        /// <summary>
        /// Признак режима записи звука с микрофона.
        /// Если установлен false, то событие готовности звукового кадра не обрабатывается.
        /// По умолчанию true
        /// </summary>
        bool IsAudioInEnabled { get; set; }

        /// <summary>
        /// Признак режима записи звука на камеру.
        /// Если установлен false, то событие готовности звукового кадра не обрабатывается.
        /// По умолчанию true
        /// </summary>
        bool IsAudioOutEnabled { get; set; }

        /// <summary>
        /// Признак возникновения ошибки ввода-вывода
        /// </summary>
        bool IOErrorOccured { get; }

        /// <summary>
        /// Количество записываемых файлов, ещё не закрытых после записи
        /// </summary>
        int CountNotClosedRecording { get; }

        /// <summary>
        /// Признак присутствия пропуска в записи кадров
        /// </summary>
        bool SkipOccured { get; }

        /// <summary>
        /// Признак отсутствия свободного пространства для записи архива
        /// </summary>
        bool HasNotSpaceForArchive { get; }

        /// <summary>
        /// Дата-время последнего кадра, заказанного на запись
        /// </summary>
        DateTime LastWriteFrameTime { get; }

        /// <summary>
        /// Дата-время последнего записанного кадра
        /// </summary>
        DateTime LastWrittenFrameTime { get; }
    }

    /// <summary>
    /// Состояние записчика/реистратора данных
    /// </summary>
    public enum RecorderState
    {
        /// <summary>
        /// Идет запись видеопотока с IP камер
        /// </summary>
        Recording,

        /// <summary>
        /// Останавливается запись видеопотока с IP камер
        /// </summary>
        Stoping,

        /// <summary>
        /// Запись остановлена
        /// </summary>
        Stopped
    }
}
