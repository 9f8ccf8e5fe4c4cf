using Peldatro.AudioVideoFormats;
using VideoSource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// This class is not thread safe.
    /// </summary>
    public class IndivisibleVideoStreamBlockStatistic
    {
        #region Constants
        private const int NUM_COUNTING_GROUP = 10;
        #endregion

        #region Properties
        public bool KeyFrameRegistered { get; private set; }

        /// <summary>
        /// Медианное среднеарифметическое не делимых блоков.
        /// </summary>
        public uint АverageMedianIndivisibleBlock
        {
            get { return GetMedianAverage(); }
        }

        /// <summary>
        /// Среднеарифметическое не делимых блоков.
        /// </summary>
        public uint АverageArithmeticIndivisibleBlock
        {
            get { return GetArithmeticAverage(); }
        }

        /// <summary>
        /// Макимальный не делимый блок.
        /// </summary>
        public uint MaxIndivisibleBlock
        {
            get { return GetMaxSize(); }
        }
        #endregion

        #region Fields        
        private Queue<uint> _sizes = new Queue<uint>(NUM_COUNTING_GROUP);
        private uint _currentGopGovSize;
        private StreamFormat _format;
        private bool _isPublishNotSupportedFormat;
        #endregion

        #region Constructors
        public IndivisibleVideoStreamBlockStatistic()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Регистрирует видео фрейм.
        /// </summary>
        /// <param name="frame">Видеофрейм</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="NotSupportedException"/>
        /// <exception cref="ArgumentException" />
        public void RegisterVideoFrame(BaseFrame frame)
        {
            if (frame == null) throw new ArgumentNullException("frame");

            if (!frame.IsVideo)
                throw new NotSupportedException(string.Format(ErrorMessages.IndivisibleStatisticUnsupportedFormat,
                                                              frame.Type));

            RegisterVideoFrame(frame.VideoFormat, frame.Type, (uint)frame.Length);
        }

        /// <summary>
        /// Регистрирует видео фрейм.
        /// </summary>
        /// <param name="format">Формат видео</param>
        /// <param name="type">Тип фрейма</param>
        /// <param name="frameLength">Длина фрейма</param>
        public void RegisterVideoFrame(StreamFormat format, FrameType type, uint frameLength)
        {
            CheckChangedFormat(format);

            switch (format)
            {
                case StreamFormat.MJPEG:
                    RegisterIntraFrame(frameLength);
                    break;
                case StreamFormat.H264:
                case StreamFormat.MPEG4:
                case StreamFormat.H265:
                    RegisterIntraAndPredictedFrame(type, frameLength);
                    break;
                default:
                    if (!_isPublishNotSupportedFormat)
                    {
                        _isPublishNotSupportedFormat = true;

                        throw new NotSupportedException(string.Format(ErrorMessages.IndivisibleStatisticUnsupportedFormat,
                                                                      format));
                    }
                    break;
            }
        }

        /// <summary>
        /// Проверяет был ли изменен формат.
        /// Если меняется формат, то очищает информацию в счетчике размеров пакетов.
        /// </summary>
        /// <param name="format">Проверяемый формат</param>
        /// <exception cref="ArgumentException"/>
        private void CheckChangedFormat(StreamFormat format)
        {
            if (_format == StreamFormat.NONE)
            {
                _format = format;

                return;
            }

            if (_format != format)
            {
                var ex = new ArgumentException(string.Format(ErrorMessages.IndivisibleStatisticChangedFormat, _format, format));
                _format = format;
                _sizes.Clear();
                _currentGopGovSize = 0;

                throw ex;
            }
        }

        /// <summary>
        /// Добавляет размер пакета.
        /// </summary>
        /// <param name="size">Размер в байтах.</param>
        private void AddSizeToQueue(uint size)
        {
            _sizes.Enqueue(size);

            if (_sizes.Count > NUM_COUNTING_GROUP)
                _sizes.Dequeue();
        }

        /// <summary>
        /// Регистрирует тип фрейма.
        /// Необходимо вызывать вначале фреймовой структуры.
        /// </summary>
        /// <param name="type">Тип фрейма.</param>
        /// <param name="length">Длина фрейма.</param>
        private void RegisterIntraAndPredictedFrame(FrameType type, uint length)
        {
            if (type == FrameType.VideoI)
            {
                if (_currentGopGovSize > 0)
                    AddSizeToQueue(_currentGopGovSize);

                _currentGopGovSize = 0;

                KeyFrameRegistered = true;
            }

            _currentGopGovSize += length;
        }

        /// <summary>
        /// Регистрирует интра фрейм.
        /// </summary>
        /// <param name="length">Длина фрейма.</param>
        private void RegisterIntraFrame(uint length)
        {
            _currentGopGovSize = length;

            AddSizeToQueue(_currentGopGovSize);

            KeyFrameRegistered = true;
        }

        /// <summary>
        /// Вычисляет среднеарифметическое размеров не делимых блоков.
        /// </summary>
        /// <returns>Среднеарифметическое размеров не делимых блоков.</returns>
        private uint GetArithmeticAverage()
        {
            uint avg = 0;

            var sizes = _sizes.Where(val => val != 0);

            if (sizes.Count() == 0)
                return _currentGopGovSize;

            foreach (uint size in sizes)
                avg += size;

            return (uint)(avg / sizes.Count());
        }

        /// <summary>
        /// Вычисляет медианное среднеарифметическое размеров не делимых блоков.
        /// </summary>
        /// <returns>Медианное среднеарифметическое размеров не делимых блоков.</returns>
        private uint GetMedianAverage()
        {
            uint avg;

            var sizes = _sizes.Where(val => val != 0).ToList();

            if (sizes.Count == 0)
                return _currentGopGovSize;

            if (sizes.Count == 1)
                return sizes.First();

            sizes.Sort();

            if (sizes.Count() % 2 != 0)
                avg = sizes.ElementAt((int)Math.Floor(sizes.Count() / 2d));
            else
            {
                int middle = sizes.Count() / 2;
                avg = (sizes.ElementAt(middle) + sizes.ElementAt(middle - 1)) / 2;
            }

            return avg;
        }

        /// <summary>
        /// Находит наиб. размер не делимого блока.
        /// </summary>
        /// <returns>Наиб. размер не делимого блока.</returns>
        private uint GetMaxSize()
        {
            if (_sizes.Count == 0)
                return _currentGopGovSize;

            return _sizes.Max();
        }
        #endregion

        #region Logging
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
