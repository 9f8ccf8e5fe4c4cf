using Peldatro.Camera;

using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
    /// <summary>
    /// Класс описывает детекцию лица (тип тревоги <see cref="AlarmType.FaceDetector">AlarmType.FaceDetector</see>) устройства.
    /// </summary>
    public class FaceDetectorAlarm : DeviceAlarm<FaceDetectorEventArgs>, IFaceDetectorAlarm
    {
        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        /// <param name="camera">Устройство, к которому относится тревога.</param>
        /// <param name="logger">Журнал.</param>
        public FaceDetectorAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger) : base(alarmType, camera, logger)
        {
        }

        #endregion
    }
}
