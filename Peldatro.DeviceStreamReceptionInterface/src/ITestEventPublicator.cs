namespace Peldatro.DeviceStreamReceptionInterface {
    
    /// <summary>
    ///  Интерфейс для реализации тестового оповещения событий для диагностики интеграционных компонентов
    /// </summary>
    public interface ITestEventPublicator {
        /// <summary>
        /// Событие разрыва соединения
        /// </summary>
        event BreakConnectionDelegate OnBreakConnection;
        
        /// <summary>
        /// Событие получения статистика сервиса устройства
        /// </summary>
        event GetServiceStatisticDelegate OnGetServiceStatistic;

        /// <summary>
        /// Клиент, запросивший видеопоток, установил соединение
        /// </summary>
        /// <param name="deviceID">Идентификатор потока устройства</param>
        /// <param name="clientID">Иднтификатор клиента</param>

        void OnClientForVideoConnected(string deviceID, string clientID);

        /// <summary>
        /// Клиент, запросивший видеопоток, разорвал соединение
        /// </summary>
        /// <param name="deviceID">Идентификатор потока устройства</param>
        /// <param name="clientID">Иднтификатор клиента</param>
        void OnClientForVideoDisconnected(string deviceID, string clientID);

        /// <summary>
        /// Клиент, запросивший параметры, установил соединение
        /// </summary>
        /// <param name="DeviceID">Идентификатор потока устройства</param>
        /// <param name="clientID">Иднтификатор клиента</param>
        void OnClientForSettingsConnected(string DeviceID, string clientID);

        /// <summary>
        /// Клиент, запросивший параметры, разорвал соединение
        /// </summary>
        /// <param name="DeviceID">Идентификатор потока устройства</param>
        /// <param name="clientID">Иднтификатор клиента</param>
        void OnClientForSettingsDisconnected(string DeviceID, string clientID);

        /// <summary>
        /// Был создан объект, обслуживающий запросы устройства
        /// </summary>
        /// <param name="deviceContextID">Идентификатор объекта</param>
        void OnDeviceContextCreated(string deviceContextID);

        /// <summary>
        /// Был удален объект, обслуживающий запросы устройства
        /// </summary>
        /// <param name="deviceContextID">Идентификатор объекта</param>
        void OnDeviceContextRemoved(string deviceContextID);

        /// <summary>
        /// Началась запись потока устройства
        /// </summary>
        /// <param name="deviceID">Идентификатор потока устройства</param>
        void OnVideoStreamRequested(string deviceID);

        /// <summary>
        /// Был получен новый видеокадр
        /// </summary>
        /// <param name="deviceID">Идентификатор потока устройства</param>
        void OnNewFrameReceived(string deviceID);

        /// <summary>
        /// Был отправлен видеокадр для клиента - потребителя
        /// </summary>
        /// <param name="deviceID">Идентификатор потока устройства</param>
        /// <param name="clientID">Идентификатор клиента - потребителя</param>
        void OnFrameSent(string deviceID, string clientID);

        /// <summary>
        /// Запись потока устройства была остановлена
        /// </summary>
        /// <param name="deviceID">Идентификатор потока устройства</param>
        void OnVideoStreamStopped(string deviceID);

        /// <summary>
        /// Был получен запрос настроек потока устройства
        /// </summary>
        /// <param name="deviceID">Идентификатор отправителя данных</param>
        /// <param name="clientID">Идентификатор потребителя данных</param>
        /// <param name="getSettings">Массив настроек, которые были запрошены</param>
        void OnGetSettingsRequestReceived(string deviceID, string clientID, string[] getSettings);

        /// <summary>
        /// Был отправлен ответ на запрос настроек потока устройства
        /// </summary>
        /// <param name="deviceID">Идентификатор отправителя данных</param>
        /// <param name="clientID">Идентификатор потребителя данных</param>
        void OnGetSettingsRequestAnswerSent(string deviceID, string clientID);

        /// <summary>
        /// Был получен запрос на установку параметров устройства
        /// </summary>
        /// <param name="deviceID">Идентификатор отправителя данных</param>
        /// <param name="clientID">Идентификатор потребителя данных</param>
        /// <param name="getSettings">Массив настроек, которые были запрошены</param>
        void OnSetSettingsRequestReceived(string deviceID, string clientID, string[] getSettings);

        /// <summary>
        /// Были применены параметры устройства
        /// </summary>
        /// <param name="deviceID">Идентификатор отправителя данных</param>
        /// <param name="clientID">Идентификатор потребителя данных</param>
        /// <param name="getSettings">Массив настроек, которые были запрошены</param>
        void OnSetSettingsApplied(string deviceID, string clientID, string[] getSettings);

        /// <summary>
        /// Был отправлен ответ на запрос параметров устройства
        /// </summary>
        /// <param name="deviceID">Идентификатор отправителя данных</param>
        /// <param name="clientID">Идентификатор потребителя данных</param>
        void OnSetSettingsAnswerSent(string deviceID, string clientID);

        /// <summary>
        /// Был запущен TCP-поток
        /// </summary>
        /// <param name="id">Идентификатор TCP-потока</param>
        void OnStartThreadTCP(string id);

        /// <summary>
        /// Был закрыт TCP-поток
        /// </summary>
        /// <param name="id">Идентификатор TCP-потока</param>
        void OnExitThreadTCP(string id);

        /// <summary>
        /// Был запущен UDP-поток
        /// </summary>
        /// <param name="id">Идентификатор UDP-потока</param>
        void OnStartThreadUDP(string id);

        /// <summary>
        /// Был закрыт UDP-поток
        /// </summary>
        /// <param name="id">Идентификатор UDP-потока</param>
        void OnExitThreadUDP(string id);

        /// <summary>
        /// Была отправлена информация для представленного потока 
        /// </summary>
        /// <param name="id">Идентификатор TCP/UDP-потока</param>
        /// <param name="type">Тип потока</param>
        void OnThreadInfoSend(string id, ThreadInfo type);
    }
}
