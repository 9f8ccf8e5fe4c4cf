using System;
using System.Collections.Generic;
using System.Threading;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using VideoSource;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Политика добавления найденного устройства в список
    /// </summary>
    public interface IDeviceAddingPolicy
    {
        /// <summary>
        /// Можно ли добавить найденное устройство в список
        /// </summary>
        bool CanAdd(DeviceInfo deviceInfo);

        /// <summary>
        /// Можно ли добавить устройство заданной модели в список
        /// </summary>
        bool CanAdd(string deviceModel);
    }

    /// <summary>
    /// Поисковик устройств, запускаемый фоновым поиском (CamsBackgroundSearch)
    /// </summary>
    public interface IDeviceSearcher
    {
    }

    /// <summary>
    /// Поиск устройств, отдающий найденные устройства порциями
    /// </summary>
    public interface ISearcher : IDisposable
    {
        /// <summary>
        /// Идет ли поиск
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Запустить поиск с заданной политикой добавления устройств
        /// </summary>
        void Start(IDeviceAddingPolicy deviceAddingPolicy = null);

        /// <summary>
        /// Остановить поиск
        /// </summary>
        void Stop();

        /// <summary>
        /// Устройства, найденные с прошлого вызова
        /// </summary>
        List<DeviceInfo> ReceiveNewPortionDevices();
    }

    /// <summary>
    /// Управление поиском устройств: найденные, выбранные и уже используемые устройства, каналы устройств
    /// </summary>
    public interface ISearchController : IDisposable
    {
        bool Enabled { get; }

        uint SearchTimeout { get; set; }

        IDeviceAddingPolicy DeviceAddingPolicy { get; set; }

        LoginPasswordPair AuthParamsDefault { get; }

        List<DeviceInfo> FoundDevices { get; }

        List<DeviceInfo> SelectedDevices { get; }

        List<DeviceInfo> UsedDevices { get; }

        bool DeviceCompare(DeviceInfo left, DeviceInfo right);

        bool SameDevice(DeviceInfo left, DeviceInfo right);

        DeviceInfo FindDeviceInUsedDevices(DeviceInfo device);

        bool IsMultiChannel(DeviceInfo device);

        List<DeviceInfo> GetConnectedChannels(DeviceInfo source, bool throwException = true);

        void FillUsedDevices(List<DeviceInfo> devices);

        void FillUsedDevices(List<IAMCamera> devices);

        void FillFoundDevices(List<DeviceInfo> devices);

        void Start(IDeviceAddingPolicy deviceAddingPolicy = null);

        void Stop();

        List<DeviceInfo> ReceiveNewPortionDevices();
    }

    /// <summary>
    /// Поиск определенного устройства в сети
    /// </summary>
    public interface IAMDeviceFinder
    {
        /// <summary>
        /// Ищет устройство; возвращает его данные или null, если за отведенное время оно не найдено
        /// </summary>
        /// <param name="cancelToken">отмена поиска</param>
        /// <param name="searcher">уже работающий фоновый поиск, если он есть</param>
        /// <param name="waitTimeOutMs">время ожидания, мс</param>
        DeviceInfo Find(CancellationToken cancelToken = default(CancellationToken), CamsBackgroundSearch searcher = null,
            int waitTimeOutMs = 180000 / 2);
    }
}
