using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.MPEG4;
using Peldatro.CameraStream;

namespace Peldatro.RecordFileStreamBase {
    public interface IFrameStreamFormat {
        // формат видео
        StreamFormat VideoFormat { get; }
        VideoResolution Resolution { get; }
        int VideoFrameWidth { get; }
        int VideoFrameHeight { get; }

        // формат аудио
        StreamFormat AudioFormat { get; }
        WaveFormatEx WaveFormat { get; }
    }

    public interface IFrameStream : IFrameStreamFormat, ICheckDisposable, IDisposable, ICloneable
    {
        event EventHandler<FrameStreamErrorArgs> Error;

        event EventHandler GotFirstIntraFrame;

        bool IsOpen { get; }

        // обнаружен конец файла
        bool IsFileComplete { get; set; }

        /// <summary>
        /// Фиксированная частота (Frame Rate)
        /// </summary>
        int VideoFrameRate { get; }
        // длительность потока в мсек
        long Duration { get; }

        // Общее кол-во видеокадров в потоке
        int VideoFramesTotalCount { get; }
        // Общее кол-во видеокадров без дубликатов в потоке
        int NonEmptyVideoFramesTotalCount { get; }
        // общее кол-во интра-кадров в потоке
        int IntraFramesTotalCount { get; }

        // общее кол-во аудио кадров в потоке
        int AudioFramesTotalCount { get; }

        // Размер GOP следующего интервала
        int GopGroupSize { get; }

        // тек. смещение относительно начала файла
        long StreamPosition { get; set; }

        // тек. дата
        DateTime StreamTime { get; }

        string IP { get; }
        int Channel { get; }
        string DeviceName { get; }

        // имя файла
        String FileName { get; }
        // полное имя файла
        String FileFullName { get; }

        // время первого кадра в файле
        DateTime FirstFrameTime { get; set; }

        // общий размер потока в байтах
        long TotalBytes { get; }

        // статистика работы с кадрами
        FrameStreamOperationStatistic OperationStatistic { get; }

        // тестовые параметры работы с потоком
        TestParameters TestParameters { get; }

        // извлечь статистику потока
        Peldatro.CameraStream.StreamStatistic StreamStatistic { get; }

        // время последнего кадра
        DateTime LastFrameTime { get; }

        // данные конфигурации H.264/AVC получить и установить в случае, если видео формат потока - H.264/AVC
        Peldatro.AudioVideoFormats.MPEG4.VideoSampleDescriptionAvcC AVCDecoderConfigurationRecord { get; set; }

        bool IsFrameTypeStatic { get; }
        byte[] VideoCodecExtraData { get; }
        byte[] AudioCodecExtraData { get; }

        // открыть файл
        void Open();
        // параметры тут м.б. unused
        void Open(bool withAudioCompensation, bool withoutIndexTable, bool withVideoCompensation);

        /// <summary>
        /// Set source stream
        /// </summary>
        void SetStream(System.IO.Stream externalStream);

        // получить пустой кадр
        RawFrame GetFrameBlank();

        // на позиции из распознавания
        long GetNearIntraPosition(UInt32 millisecond);

        long GetNearIntraPosition(DateTime wantedDateTime);
        long GetNearIntraPosition(DateTime wantedDateTime, VideoSource.PositionSeekType type);

        // получить структуры индексов кадров
        FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic();

        // получить первый кадр
        bool GetFirstFrame(RawFrame frame, FrameType type);

        Task<bool> GetFirstFrameAsync(RawFrame frame, FrameType type, CancellationToken cancelToken);

        // получить первый видео кадр
        bool GetFirstVideoFrame(RawFrame frame);

        // получить первый ключевый видео кадр
        bool GetFirstIntraFrame(RawFrame frame);

        // получить следующий видео кадр
        bool GetNextVideoFrame(RawFrame frame);

        // получить следующий кадр
        bool GetNextFrame(RawFrame frame);

        Task<bool> GetNextFrameAsync(RawFrame frame, CancellationToken cancelToken);

        // получить следующий кадр
        bool GetNextFrame(RawFrame frame, FrameType type);

        Task<bool> GetNextFrameAsync(RawFrame frame, FrameType type, CancellationToken cancelToken);

        // извлечь кадр по заданному смещению в потоке
        bool GetFrame(long position, RawFrame frame);

        // сохранение части файла, начиная с тек. позиции и до указанного смещения (NextPosition)
        void SaveFile(string destPath, string typeSuffix);

        // отмена выбора параметров сохраняемого файла
        void CancelSave(bool doErase);
        
        // проверка параметров потока (метод может кинуть эксепшн)
        bool CheckStreamParameters();
        
        // закрыть файл
        void Close();
    }

    public interface IFrameStreamCreator
    {
        List<string> SupportedExtensions { get; }

        FrameStream CreateFrameStream(System.IO.FileInfo fileInfo, DateTime registrationTime);
    }

    // метод, вызываемый при завершении загрузки
    public delegate void LoadCompleteDelegate(object sender, LoadCompleteEventArgs args);

    public interface IPreloaded
    {
        bool IsParallelLoadSupported { get; }
        bool IsLoaded { get; }
        bool IsLoading { get; }


        // имя временного файла, в котором загружена часть файла (то, что начальная часть имеется)
        String TmpFileName { get; }

        // метод начала загрузки файла
        void BeginLoad();

        // метод окончания загрузки файла
        bool EndLoad(Int32 timeout);

        // событие завершения потока
        event LoadCompleteDelegate LoadComplete;
    }
}
