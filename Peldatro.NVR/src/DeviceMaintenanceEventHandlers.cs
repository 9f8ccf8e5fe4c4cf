namespace Peldatro.NVR
{
    /// <summary>
    /// Регистрация делегата обработчика события начала обслуживания устройства
    /// </summary>
    /// <param name="sender">Инициатор события</param>
    /// <param name="args">Параметры события</param>
    public delegate void BeginDeviceMaintenanceEventHandler(object sender, BeginDeviceMaintenanceEventArgs args);

    /// <summary>
    /// Регистрация делегата обработчика события окончания обслуживания устройства
    /// </summary>
    /// <param name="sender">Инициатор события</param>
    /// <param name="args">Параметры события</param>
    public delegate void EndDeviceMaintenanceEventHandler(object sender, EndDeviceMaintenanceEventArgs args);
}
