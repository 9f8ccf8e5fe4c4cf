namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Делегат получения статистики сервиса устройств
    /// </summary>
    /// <returns>Статистика сервиса устройств</returns>
    public delegate ServiceStatistic GetServiceStatisticDelegate();
}
