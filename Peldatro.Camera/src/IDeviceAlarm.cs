using System;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    ///     Обработка событий сигнализации соединения с устройством
    /// </summary>
    public interface IDeviceAlarm<T> where T: AlarmStatusChangedArgs
    {
        /// <summary>
        ///     Вызывается при получении нового события сигнализации
        /// </summary>
        event EventHandler<T> AlarmStatusChanged;
        /// <summary>
        ///     Вызывается наблюдателями при получении нового события сигнализации вне агрегатора сигнализаций
        /// </summary>
        event EventHandler<T> AlarmStatusChangedObserve;

        /// <summary>
        ///     Вызывается при первом получении события сигнализации и при получении события тревоги после потери
        ///     устройством связи с сетью
        /// </summary>
        event EventHandler<AlarmConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        /// <summary>
        /// Поддерживает ли глобальный объект сигнализации обработку событий ConnectionStatusChanged
        /// </summary>
        bool ConnectionStatusChangedSupported { get; }
    }
}
