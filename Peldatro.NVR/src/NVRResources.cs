using System;

namespace Peldatro.NVR
{
    /// <summary>
    /// Параметры сетевого подключения NVR
    /// </summary>
    [Serializable]
    public class NVRNetworkSettings : Camera.CameraNetworkSettings
    {
        /// <summary>
        /// Признак включения DHCP
        /// </summary>
        public bool IsDHCPOn { get; set; }

        /// <summary>
        /// Второй адресс DNS сервера
        /// </summary>
        public string DNS2 = "";

        public NVRNetworkSettings() { }

        public NVRNetworkSettings(Camera.CameraNetworkSettings networkSettings)
        {
            networkSettings.CopyTo(this);
        }

        public override Object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Типы операций обслуживания hостройства
    /// </summary>
    public enum DeviceMaintenanceOperation
    {
        /// <summary>
        /// Обновление встроенного ПО
        /// </summary>
        FirmwareUpgrade = 0x01,

        /// <summary>
        /// Выполняется перезагрузка приёмника
        /// </summary>
        DeviceReboot = 0x02,

        /// <summary>
        /// Выполняется сброс настроек к значениям по умолчанию
        /// </summary>
        DefaultSettings = 0x04
    }
}
