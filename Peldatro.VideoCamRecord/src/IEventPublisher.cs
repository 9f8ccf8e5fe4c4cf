using Peldatro.ApplicationLog;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Интерфес публикатора событий о работе устройств записи видео потока с IP камер
    /// </summary>
    public interface IEventPublisher
    {
        /// <summary>
        /// Создает и отправляет событие в систему
        /// </summary>
        /// <param name="Event">событие для отправки</param>
        void OnEvent(IAMAppEvent Event);
    }
}
