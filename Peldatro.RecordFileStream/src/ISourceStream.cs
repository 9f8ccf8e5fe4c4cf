using System;
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using Peldatro.RecordFileStreamBase;
using VideoSource;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Интерфейс исходного потока
    /// </summary>
    /// <remarks>
    /// Исходный поток используется при воспоизведении записи с устройств
    /// </remarks>
    public interface ISourceStream : ICheckDisposable, IDisposable, ICloneable
    {
        #region События

        /// <summary>
        /// Событие - смена поставщика данных
        /// </summary>
        event ChangeFrameStreamEventHandler ChangeFrameStream;
        #endregion

        #region Расчетные поля

        /// <summary>
        /// Минимальная временная граница (время начала потока)
        /// </summary>
        DateTime LowTimeBound { get; }
        /// <summary>
        /// Максимальная временная граница (время окончания потока)
        /// </summary>
        DateTime HighTimeBound { get; }
        /// <summary>
        /// Позиция в потоке для чтения следующего видеокадра
        /// </summary>
        long Position { get; }
        /// <summary>
        /// Имя потока данных
        /// </summary>
        string StreamName { get; set; }
        /// <summary>
        /// Список файлов в плейлисте
        /// </summary>
        RecordFileList Files { get; }
        /// <summary>
        /// Создаваемые ISourceFrameStream. Ключ - имя файла
        /// </summary>
        /// <remarks>Позволяет управлять добавлением и извлечением ISourceFrameStream</remarks>
        IDictionary<string, IFrameStream> CreatedStreams { get; }
        /// <summary>
        /// Частота кадров (последовательные дубликаты не анализируются)
        /// </summary>
        double VideoFrameRate { get; }
        /// <summary>
        /// Статистика операций, выполненных исходным потоком
        /// </summary>
        SourceStreamOperationStatistic OperationStatistic { get; }
		#endregion

		#region Методы

		/// <summary>
		/// Рассчитать суммарную длительность потока
		/// </summary>
		/// <param name="bound">Диапазон</param>
		/// <returns>Результат</returns>
		long CalculateTotalDuration(TimeSpanBound bound);

		/// <summary>
		/// Рассчитать суммарный размер потока
		/// </summary>
		/// <param name="bound">Диапазон</param>
		/// <returns>Результат</returns>
		long CalculateTotalBytes(TimeSpanBound bound);
        /// <summary>
        /// Рассчитать фактическую частоту кадров
        /// </summary>
        /// <returns>Частота кадров (последовательные дубликаты не анализируются)</returns>
        double CalculateVideoFrameRate();
        /// <summary>
        /// Отсоединять внешние потоки от данного
        /// </summary>
        /// <remarks>Помогает исключить внешние зацепления, выраженные через события</remarks>
        void DisposeExternalStreams();
        /// <summary>
        /// Получить фремя (видео, аудио) с указанной позиции (ближайший I-кадр)
        /// </summary>
        /// <param name="desiredTime">Желаемое время</param>
        /// <param name="fileName">Имя файла, в котором выполняется поиск. Если пустое, то поиск в общем плейлисте.</param>
        /// <param name="seekType">Режим поиска. Результат поиска - время фрейма, на котором остановился поиск.</param>
        /// <returns>Фрейм (видео, аудио) с указанной позиции</returns>
        RawFrame GetNearIntraFrame(DateTime desiredTime, PositionSeekType seekType = PositionSeekType.KeyFrame, string fileName = "");
        /// <summary>
        /// Получить долю I-кадров, приходящихся на видеопоток
        /// </summary>
        /// <param name="bound">Диапазон</param>
        /// <returns>Доля I-кадров, приходящаяся на видеопоток</returns>
        int GetGopGroupSize(TimeSpanBound bound);
        /// <summary>
        /// Получить следующий фрейм указанного типа
        /// </summary>
        /// <param name="frameType">Необходимый тип фрейма</param>
        /// <returns>Фрейм</returns>
        RawFrame GetNextFrame(FrameType frameType);
        /// <summary>
        /// Получить следующий видеофрейм
        /// </summary>
        /// <returns>Видеофрейм. Null - если кадр не найден</returns>
        RawFrame GetNextVideoFrame();
        /// <summary>
        /// Получить список AudioVideoParameters для будущего видеопотока
        /// </summary>
        /// <remarks>Возможно наличие дубликатов отдельных AudioVideoParameters</remarks>
        IEnumerable<AudioVideoParameters> GetAudioVideoFormats();
        /// <summary>
        /// Получить поток по первому видеофрейму
        /// </summary>
        /// <param name="frameType">Тип фрейма для нахождения первого видеофрейма</param>
        /// <returns>Поток по первому видеофрейму</returns>
        RawFrame GetFirstFrame(FrameType frameType);
        /// <summary>
        /// Получить статистику фреймов, разделенную по fileDescription
        /// </summary>
        /// <returns>Статистика</returns>
        FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic();
        /// <summary>
        /// Получить статистику созданных потоков
        /// </summary>
        /// <param name="bound">Временная диаграмма</param>
        /// <param name="frameType">Тип фрейма</param>
        /// <returns>Статистика</returns>
        FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic(TimeSpanBound bound, FrameType frameType);
		/// <summary>
		/// Найти запись по имени
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		/// <returns>Поток фреймов одного файла. null, если записи нет</returns>
		IFrameStream GetFrameStream(string fileName);
        /// <summary>
        /// Добавление нового потока в плейлист
        /// </summary>
        /// <param name="frameStream">Поток фреймов одного файла</param>
        /// <param name="fileRegistrationTime">Время регистрации файла в плейлисте</param>
        void AddFrameStream(IFrameStream frameStream, DateTime fileRegistrationTime);
        /// <summary>
        /// Удалить поток из плейлиста
        /// </summary>
        /// <param name="frameStream">Поток фреймов одного файла</param>
        void RemoveFrameStream(IFrameStream frameStream);
		#endregion
	}
}
