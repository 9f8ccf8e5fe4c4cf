/*
 * Pairs a device context with the configuration type for its model and builds that configuration
 * on demand. The first read of DeviceConfiguration creates an instance through Activator, passing
 * the context as the only constructor argument, and later reads return the same instance.
 */
using System;

namespace Peldatro.BDRSeries
{
    /// <summary>Параметры для конкретных устройств</summary>
    internal class DeviceTypeParameters
    {
        /// <summary>Компонент монитора к IP видеорегистратору</summary>
        private CommonDeviceContextBDR commonDeviceComponent;

        /// <summary>Тип конфигурации конкретных устройств</summary>
        private Type deviceConfigurationType;

        private object deviceConfigurationSyncObject = new object();
        /// <summary>Конфигурация устройства</summary>
        private IDeviceConfiguration deviceConfiguration;
        /// <summary>Конфигурация устройства</summary>
        public IDeviceConfiguration DeviceConfiguration {
            get {
                // Returns null when no type was given. If the created object is not an
                // IDeviceConfiguration, the as cast yields null and every later read tries again.
                // The double-checked lock keeps creation to a single instance.
                if (deviceConfiguration == null && deviceConfigurationType != null) {
                    lock (deviceConfigurationSyncObject) {
                        if (deviceConfiguration == null)
                            deviceConfiguration = Activator.CreateInstance(deviceConfigurationType, new object[] { commonDeviceComponent }) as IDeviceConfiguration;
                    }
                }
                return deviceConfiguration;
            }
        }

        public DeviceTypeParameters(CommonDeviceContextBDR commonDeviceComponent, Type deviceConfigurationType) {
            this.commonDeviceComponent = commonDeviceComponent;
            this.deviceConfigurationType = deviceConfigurationType;
        }
    }
}
