using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управление контроллерами выходных контактов
    /// </summary>
    public interface IIOControllerManager
    {
        /// <summary>
        /// Нужен ли слушатель для событий изменения состояния выходного контакта 
        /// </summary>
        bool IsOutputAlarmListenerNeeded { get; }

        /// <summary>
        /// Вызывается при получении нового события изменения состояния выходного контакта
        /// </summary>
        event EventHandler<OutputContactStateChangedEventArgs> OutputContactStateChanged;

        /// <summary>
        /// Имитация события изменения состояния выходного контакта
        /// </summary>
        /// <param name="args">аргументы события изменения состояния выходного контакта от контроллера, к которому он подключён</param>
        void EmulateOutputContactStateChanged(OutputContactStateChangedEventArgs args);

        /// <summary>
        /// Задание настройки контроллера выходных контактов
        /// </summary>
        /// <param name="controllerSettings">настройки контроллера</param>
        /// <param name="token">токен</param>
        Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default);
        /// <summary>
        /// Задание настройки контроллера выходных контактов
        /// </summary>
        /// <param name="controllerSettings">настройки контроллера</param>
        /// <param name="token">токен</param>
        void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default);
        /// <summary>
        /// Получение настроек контроллеров выходных контактов
        /// </summary>
        /// <param name="token">токен</param>
        Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default);
        /// <summary>
        /// Получение настроек контроллеров выходных контактов
        /// </summary>
        /// <param name="token">токен</param>
        IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default);

        /// <summary>
        /// Активация выхода контроллера 
        /// </summary>
        /// <param name="status">состояние отклика</param>
        /// <param name="outputIndex">индекс выходного контакта</param>
        /// <param name="controllerIndex">идентификатор контроллера выходных контактов</param>
        /// <param name="triggeredDurationMs">длительность замыкания выходного контакта</param>
        /// <param name="token">токен</param>
        Task TriggerOutputAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, 
            int triggeredDurationMs = -1, CancellationToken token = default);
        /// <summary>
        /// Активация выхода контроллера 
        /// </summary>
        /// <param name="status">состояние отклика</param>
        /// <param name="outputIndex">индекс выходного контакта</param>
        /// <param name="controllerIndex">идентификатор контроллера выходных контактов</param>
        /// <param name="triggeredDurationMs">длительность замыкания выходного контакта</param>
        /// <param name="token">токен</param>
        void TriggerOutput(bool status = true, int outputIndex = 0, int controllerIndex = 0, 
            int triggeredDurationMs = -1, CancellationToken token = default);
    }
}
