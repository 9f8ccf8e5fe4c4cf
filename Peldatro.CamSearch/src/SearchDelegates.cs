using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Событие фонового поиска об устройстве (найдено, обновлено, потеряно)
    /// </summary>
    /// <param name="sender">источник события</param>
    /// <param name="deviceInfo">данные устройства</param>
    public delegate void SearchEventDelegate(object sender, DeviceInfo deviceInfo);

    /// <summary>
    /// Найдено и создано устройство
    /// </summary>
    /// <param name="device">созданное устройство</param>
    public delegate void CamFoundDelegate(IAMCamera device);
}
