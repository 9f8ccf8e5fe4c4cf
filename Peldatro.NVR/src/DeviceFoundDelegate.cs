using Peldatro.RecordFileStreamBase;


namespace Peldatro.NVR
{
    /// <summary>
    /// Регистрация делегата обработчика события обнаружения устройства
    /// </summary>
    /// <param name="deviceInfo">Информация устройства NVR</param>
    public delegate void DeviceFoundDelegate(NVRSearchInfo deviceInfo);
}
