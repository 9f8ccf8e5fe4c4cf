using System;
using Peldatro.AudioVideoFormats;

namespace Peldatro.RecordFileStreamBase
{
    public interface IFileWriter : ICheckDisposable, IDisposable
    {
        // Получить параметры файла
        FileParams GetFileParams();

        // Имя файла
        string FileName { get; }

        // Размер записанного файла
        long CurrentFileSize { get; }

        // Максимальный размер файла 
        UInt32 MaxFileSize { get; }

        // Открыть файл
        void OpenFile(string fileName);

        //аудио потоки
        int AddAudioStream(WaveFormatEx waveFormat, byte[] codecSpecificParams = null);
        // общий параметр, используется только для аудио
        bool WriteAudioFrame(IntPtr framePtr, int frameLength, int streamId = 0, Int64 timestamp = 0, DateTime? frameTime = null);
        bool WriteAudioFrame(byte[] frameData, int frameLength, int startIndex = 0, int streamId = 0, Int64 timestamp = 0, DateTime? frameTime = null);
        // Метка времени первого аудиокадра
        DateTime FirstAudioFrameTime { get; }
        // Метка времени последнего аудиокадра
        DateTime LastAudioFrameTime { get; }
        // Метка времени последнего аудиокадра
        long LastAudioTimestamp { get; }
        // Длительность файла в аудиокадрах
        long AudioDuration { get; }
        // Получить аудио формат
        WaveFormatEx GetAudioStreamFormat(int streamId = 0);

        //видеопотоки
        void AddVideoStream(int width, int height, int compression, int frameRate = 0);
        bool WriteVideoFrame(IntPtr framePtr, int frameLength, bool isKeyFrame = true, long timestamp = 0, DateTime? frameTime = null);
        bool WriteVideoFrame(byte[] frameData, int frameLength, int startIndex = 0, bool isKeyFrame = true, Int64 timestamp = 0, DateTime? frameTime = null);
        // Метка времени первого видеокадра
        DateTime FirstVideoFrameTime { get; }
        // Метка времени последнего видеокадра
        DateTime LastVideoFrameTime { get; }
        // Метка времени последнего видеокадра
        long LastVideoTimestamp { get; }
        // Длительность файла в видеокадрах
        long VideoDuration { get; }

        //субтитры
        int AddSubtitleStream();
        bool WriteSubtitle(System.Collections.Generic.IEnumerable<object> subtitleData, int streamId = 0);


        // Закрыть файл
        void CloseFile();
    }

    public interface IFileWriterCreator
    {
        System.Collections.Generic.List<string> SupportedExtensions { get; }

        IFileWriter CreateFileWriter(System.IO.FileInfo fileInfo);
    }
}
