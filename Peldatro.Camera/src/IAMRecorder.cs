/*
 * Interface for recording device frames into files. OpenFile returns a WrittenFile handle, named
 * either from a directory, prefix and open time or from a file name. WriteFrame, CloseFile and
 * optional audio calls take that handle, and CreateOptionalAudioStream returns the index that
 * WriteOptionalAudioFrame expects.
 */
using System;
using Peldatro.CameraStream;

namespace Peldatro.Camera
{
    /// <summary>
    /// Запись кадров устройства в файлы
    /// </summary>
    public interface IAMRecorder : IDisposable
    {
        bool IsVideoEnabled { get; set; }
        bool IsAudioEnabled { get; set; }

        WrittenFile OpenFile(string dirPath, string filePrefix, ContainerFormat containerFormat, DateTime openFileTime);
        WrittenFile OpenFile(string fileName, ContainerFormat containerFormat);
        void WriteFrame(WrittenFile writtenFile, object frameData);
        void CloseFile(WrittenFile writtenFile);

        int CreateOptionalAudioStream(WrittenFile fileShell, AudioVideoStreamParameters avParams);
        void WriteOptionalAudioFrame(WrittenFile writtenFile, int streamItem, object frameData);
    }
}
