using System;
using System.Collections.Generic;

using Peldatro.AudioVideoFormats;

namespace Peldatro.RecordFileStreamBase
{
    /// <summary>
    /// Запись кадров: базовый писатель дорожек не хранит и кадров не пишет, это делают наследники.
    /// </summary>
    public partial class BaseFileWriter
    {
        /// <summary>
        /// Возвращает формат аудио-дорожки.
        /// </summary>
        public virtual WaveFormatEx GetAudioStreamFormat(int streamId = 0)
        {
            return null;
        }
        /// <summary>
        /// Записывает аудио-кадр.
        /// </summary>
        /// <returns>Признак, что кадр записан.</returns>
        public virtual bool WriteAudioFrame(IntPtr framePtr, int frameLength, int streamId = 0, long timestamp = 0, DateTime? frameTime = null)
        {
            return false;
        }
        /// <summary>
        /// Записывает аудио-кадр.
        /// </summary>
        public virtual bool WriteAudioFrame(byte[] frameData, int frameLength, int startIndex = 0, int streamId = 0, long timestamp = 0, DateTime? frameTime = null)
        {
            return false;
        }
        /// <summary>
        /// Записывает видео-кадр.
        /// </summary>
        public virtual bool WriteVideoFrame(IntPtr framePtr, int frameLength, bool isKeyFrame = true, long timestamp = 0, DateTime? frameTime = null)
        {
            return false;
        }
        /// <summary>
        /// Записывает видео-кадр.
        /// </summary>
        public virtual bool WriteVideoFrame(byte[] frameData, int frameLength, int startIndex = 0, bool isKeyFrame = true, long timestamp = 0, DateTime? frameTime = null)
        {
            return false;
        }
        /// <summary>
        /// Записывает субтитры, относящиеся к следующим кадрам.
        /// </summary>
        public virtual bool WriteSubtitle(IEnumerable<object> subtitleData, int streamId = 0)
        {
            return false;
        }
    }
}
