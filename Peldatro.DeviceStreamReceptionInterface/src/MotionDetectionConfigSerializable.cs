using System;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Настройки области MotionDetection.
    /// </summary>
    [Serializable]
    public class MotionDetectionConfigSerializable
    {
        /// <summary>
        /// ID устройства, с которым связан интервал.
        /// </summary>
        public int DeviceID;

        /// <summary>
        /// Порядковый номер области.
        /// </summary>
        public sbyte AreaNumber;

        /// <summary>
        /// Активность области.  0 -- выключита, 1 -- включена.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// Порог срабатывания области.
        /// </summary>
        public int Threshold;

        /// <summary>
        /// Чувствительность области.
        /// </summary>
        public int Sensitivity;

        /// <summary>
        /// Координата верхней левой точки X.
        /// </summary>
        public int LeftBound;

        /// <summary>
        /// Координата верхней левой точки Y.
        /// </summary>
        public int TopBound;

        /// <summary>
        /// Коодината нижней правой точки X.
        /// </summary>
        public int RightBound;

        /// <summary>
        /// Коодината нижней правой точки Y.
        /// </summary>
        public int BottomBound;

        /// <summary>
        /// Конструктор инициализирующий все поля в значения по умолчанию.
        /// </summary>
        public MotionDetectionConfigSerializable()
        {
        }
    }
}
