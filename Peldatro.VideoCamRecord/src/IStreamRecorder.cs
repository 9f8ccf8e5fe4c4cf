using System;
using System.Collections.Generic;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Интерфейс регистратора видеопотока с IP камер
    /// </summary>
    public interface IStreamRecorder : IDisposable
    {
        /// <summary>
        /// Категория строки подключения к онлайн видеопотоку IP камер
        /// </summary>
        ConString ConString { get; }

        /// <summary>
        /// Активное устройство получения данных
        /// </summary>
        IDeviceManager DeviceManager { get; }

        /// <summary>
        /// Возвращает количество одновременно записываемых семейств файлов видеопотоков
        /// </summary>
        int CountOfTaskForRecord { get; }

        /// <summary>
        /// Последнее сообщение критической ошибки при записи, останавливающей запись
        /// </summary>
        string LastFatalErrorMessage { get; }

        /// <summary>
        /// Последнее время кадра видеопотока IP камер, записанное в очередь записи видео
        /// (фактическая запись осуществлятся позже)
        /// </summary>
        DateTime LastVideoFrameTime { get; }

        /// <summary>
        /// Время последнего кадра видеопотока IP камер, полученного для записи
        /// </summary>
        DateTime LastVideoFrameTimeRecieved { get; }

        /// <summary>
        /// Статус записчиков данных
        /// </summary>
        IEnumerable<RecorderStatus> RecordersStatus { get; }

        /// <summary>
        /// Признак видеопототока записи
        /// </summary>
        bool IsRecording { get; }

        /// <summary>
        /// Запускает поток записи
        /// </summary>
        void StartRecording();

        /// <summary>
        /// Останавливает поток записи
        /// </summary>
        void StopRecording();
    }
}
