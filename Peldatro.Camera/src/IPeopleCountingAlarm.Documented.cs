using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Детектор обнаружения людей
    /// </summary>
    public interface IPeopleCountingAlarm : IGeneralAlarm
   {
        /// <summary>
        /// Вызывается при получении нового события сигнала 
        /// </summary>
        event EventHandler<PeopleCountReceivedEventArgs> PeopleCountReceived;

        /// <summary>
        /// Вызывается наблюдателями при получении нового события сигнала
        /// </summary>
        event EventHandler<PeopleCountReceivedEventArgs> PeopleCountReceivedObserve;
    }
}
