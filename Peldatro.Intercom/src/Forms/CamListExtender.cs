using System.Collections.Generic;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.Intercom.Forms
{
    /// <summary>
    /// Содержит методы расширения для описания списка устройств, доступных на конкретной подседи
    /// </summary>
    public static class CamListExtender
    {
        /// <summary>
        /// Проверяет наличие в списке устройства с конкретным значением httpHost
        /// </summary>
        /// <param name="deviceInfoList">Список устройств</param>
        /// <param name="httpHost">Строка вида <ip_адрес>[:<http_порт>]</param>
        /// <param name="deviceInfo">Информация об устройстве с httpHost</param>
        /// <returns></returns>
        public static bool ContainsHttpHost(this IList<DeviceInfo> deviceInfoList, string httpHost, out DeviceInfo deviceInfo)
        {
            // deviceInfo is always assigned, so it stays null whenever the method returns false,
            // including for a null list or an empty httpHost.
            deviceInfo = null;
            if (deviceInfoList == null || string.IsNullOrEmpty(httpHost))
                return false;

            foreach (DeviceInfo d in deviceInfoList)
            {
                string webHost = d.IPAddress + (d.WebPort != 80 ? ":" + d.WebPort.ToString() : "");
                if (webHost == httpHost)
                {
                    deviceInfo = d;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Проверяет, есть ли в списке другое устройство с теми же параметрами
        /// </summary>
        /// <param name="deviceInfoList">Список убстройств</param>
        /// <param name="deviceInfo">Проверяемое устройство</param>
        /// <returns></returns>
        public static bool ContainsSameDevice(this IList<DeviceInfo> deviceInfoList, DeviceInfo deviceInfo)
        {
            if (deviceInfoList == null || deviceInfo == null)
                return false;

            foreach (DeviceInfo dev in deviceInfoList)
            {
                // The instance itself is skipped by reference, so only a different object with the
                // same parameters counts as a duplicate.
                if (!ReferenceEquals(dev, deviceInfo) && deviceInfo.IsSameDevice(dev))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
