using System.Collections.Generic;
using System.Data;
using System.Net.Sockets;
using Peldatro.Camera;
using Peldatro.NVR;
using Peldatro.RecordFileStreamBase;
using VideoSource;

namespace Peldatro.NVR
{
    /// <summary>
    /// Определяет интерфейс взаимодействия с отдельными каналами NVR
    /// </summary>
    public interface IAMNVR : Peldatro.Camera.IAMCamera
    {
        /// <summary>
        /// Подключенные каналы
        /// </summary>
        List<ChannelInfo> ConnectedChannels { get; }

        /// <summary>
        /// Получение модели устройства по параметрам подключения
        /// </summary>
        /// <param name="conString">Параметры подключения</param>
        /// <returns>Модель устройства</returns>
        string GetDeviceModel(ConString conString);

        /// <summary>
        /// Сброс параметров подключения канала
        /// </summary>
        /// <param name="conString">Параметры нового подключения</param>
        void ResetDeviceConString(ConString conString);
    }

    /// <summary>
    /// Определяет интерфейс взаимодействия с устройством. Контекст общего доступа к устройству (для множественных подключений)
    /// </summary>
    public interface ICommonDeviceContext
    {
        /// <summary>
        /// Регистрация обработчика события начала обслуживания устройства
        /// </summary>
        event BeginDeviceMaintenanceEventHandler BeginDeviceMaintenance;

        /// <summary>
        /// Регистрация обработчика события окончания обслуживания устройства
        /// </summary>
        event EndDeviceMaintenanceEventHandler EndDeviceMaintenance;

        /// <summary>
        /// Регистрация оброаботчика события отключения устройства
        /// </summary>
        event DeviceDisconnectEventHandler DeviceDisconnect;

        /// <summary>
        /// MAC-адрес устройства
        /// </summary>
        byte[] MACAddress { get; set; }

        /// <summary>
        /// Имя устройства
        /// </summary>
        string DeviceName { get; set; }

        /// <summary>
        /// Модель устройства
        /// </summary>
        string DeviceModel { get; set; }

        /// <summary>
        /// Версия ПО устройства
        /// </summary>
        FirmwareVersion FirmwareVersion { get; set; }

        /// <summary>
        /// Версия вебофиса
        /// </summary>
        FirmwareVersion WebServerVersion { get; set; }

        /// <summary>
        /// Параметры сетевого подсоединения устройства
        /// </summary>
        NVRNetworkSettings NetworkSettings { get; set; }

        /// <summary>
        /// Системные параметры подключения
        /// </summary>
        IAMSysOptions SysOptions { get; set; }

        /// <summary>
        /// Состояние подключения
        /// </summary>
        ConStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Полное количество каналов устройства
        /// </summary>
        uint ChannelTotal { get; set; }

        /// <summary>
        /// Параметры конкретной модели устройства
        /// </summary>
        object DeviceTypeParameters { get; set; }

        /// <summary>
        /// Объект-замок, используется для потокобезопасной работы
        /// </summary>
        object SyncObject { get; }

        /// <summary>
        /// Подключение к устройству
        /// </summary>
        void Connect();

        /// <summary>
        /// Отключение канала устройства
        /// </summary>
        /// <param name="channel">Отключаемый канал</param>
        void Disconnect(int channel = -1);

        /// <summary>
        /// Выполнение перезагрузки устройства
        /// </summary>
        /// <param name="channel">Канал устройства</param>
        bool Reboot(int channel);

        /// <summary>
        /// Извлечение параметров устройства
        /// </summary>
        void FillDeviceInfo();

        /// <summary>
        /// Выполнение сброса параметров устройства к значениям по умолчанию
        /// </summary>
        /// <param name="saveNetworkSettings">Если указано true, сетевые настройки устройства будут сохранены с учетом текущего DHCP</param>
        /// <param name="channel">Канал устройства</param>
        bool SetDefaultParameter(bool saveNetworkSettings, int channel);

        /// <summary>
        /// Сброс параметров подключения устройства
        /// </summary>
        /// <param name="conString">Новые параметры подключения</param>
        bool ResetConnectParams(ConString conString);

        /// <summary>
        /// Получение конфигурации сетевого подключения устройства
        /// </summary>
        /// <returns>Конфигурация сетевого подключения устройства</returns>
        IAMNetworkOptions GetNetworkConfig();

        /// <summary>
        /// Установка конфигурации сетевого подключения устройства
        /// </summary>
        /// <param name="networkOptions">Конфигурация сетевого подключения устройства</param>
        /// <returns>true, если операция выполнена успешно</returns>
        bool SetNetworkConfig(IAMNetworkOptions networkOptions);

        /// <summary>
        /// Получение ссылок на файлы записей канала устройства 
        /// </summary>
        /// <param name="channel">Канал устройства</param>
        /// <param name="interval">Временной интервал</param>
        /// <param name="descriptor">Дескриптор (таблица) данных, описывающая получаемый набор записывающих устройств</param>
        /// <param name="snapshot">Признак того, что нужно получать снимок</param>
        /// <returns>Ссылки на файлы записей канала устройства</returns>
        List<FrameStream> GetFrameStreams(int channel, TimeSpanBound interval, DataTable descriptor, bool snapshot);

        /// <summary>
        /// Регистрация канала с целью использования общего доступа к устройству
        /// </summary>
        /// <param name="channel">Регистрируемый канал</param>
        /// <returns>true, если регистрация выполнена успешно. false — если канал уже был ранее зарегистрирован</returns>
        bool AddChannel(IAMNVR channel);

        /// <summary>
        /// Исключение канала из регистрации
        /// </summary>
        /// <param name="channel">Канал для исключения</param>
        /// <returns>Количество каналов, зарегистрированных на устройстве</returns>
        int RemoveChannel(IAMNVR channel);

        /// <summary>
        /// Определение того, что канал устройства подключен
        /// </summary>
        /// <param name="channel">Канал устройства</param>
        /// <returns>true, если канал подключен; в противном случае - false</returns>
        bool IsChannelActive(int channel);

        /// <summary>
        /// Подключенные каналы
        /// </summary>
        List<ChannelInfo> ConnectedChannels { get; }
    }
}
