using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Детектор обнаружения человека
   /// </summary>
   public interface IHumanDetectorAlarm : IGeneralAlarm
   {
        /// <summary>
        /// Вызывается при получении нового события сигнала 
        /// </summary>
        event EventHandler<DetectedObjectsReceivedEventArgs> DetectedObjectsReceived;
    }
}
