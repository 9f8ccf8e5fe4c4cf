using System.Data;
using System.Windows.Forms;
using Peldatro.Camera;

namespace EventManager
{
    /// <summary>
    /// Действие, выполняемое по тревожному сигналу камеры
    /// </summary>
    public interface IEventAction
    {
        string Name { get; }
        SignalActionType Type { get; }
        /// <summary>
        /// Настройки действия; ToString() даёт их описание для списка действий
        /// </summary>
        EventActionSettings Settings { get; }
        /// <summary>
        /// Событие, которому принадлежит действие
        /// </summary>
        ICamEvent Parent { get; set; }

        void LoadSettings(DataRow row);
        void SaveSettings(DataRow row);
        /// <summary>
        /// Показывает окно настроек; false — пользователь отказался
        /// </summary>
        bool EditSettings(IWin32Window owner);
        /// <summary>
        /// Выполняет действие так, будто пришла тревога
        /// </summary>
        void RunTest();
        /// <summary>
        /// Тревога началась (isAlarmOn) или закончилась
        /// </summary>
        void Run(AlarmStatusChangedArgs args);
        /// <summary>
        /// Прекращает выполняемое действие
        /// </summary>
        void Stop();
    }
}
