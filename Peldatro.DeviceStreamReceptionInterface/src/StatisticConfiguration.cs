/*
 * Loads CPU, memory, check-interval and operation-timeout limits from the statisticConfiguration
 * section of the application config. StatisticConfigurationSection maps the XML attributes to
 * integers with defaults, and GetStatisticConfiguration copies them into a plain
 * StatisticConfiguration object. The field initialisers repeat the same defaults, so an object
 * made with new holds the values an empty section would give.
 */
using System;
using System.Configuration;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Класс настроек сбора статистики и ограничения ресурсов
    /// </summary>
    public class StatisticConfiguration
    {
        /// <summary>
        /// Максимальная загрузка процессора
        /// </summary>
        public int CpuLimit = 50;

        /// <summary>
        /// Лимит использования памяти
        /// </summary>
        public int MemoryLimitMB = 1000;

        /// <summary>
        /// Интервал проверки загрузки процессора и лимита памяти
        /// </summary>
        public int LimitsCheckIntervalMinutes = 5;

        /// <summary>
        /// Время ожидания обработки запроса устройства, в минутах
        /// </summary>
        public int OperationsTimeoutMinutes = 5;

        /// <summary>
        /// Returns a new object on each call, built from the section's current values.
        /// </summary>
        public static StatisticConfiguration GetStatisticConfiguration()
        {
            string sectionName = "statisticConfiguration";

            try
            {
                // The as cast turns both a missing section and a section of another type into
                // null, and both become a load exception naming the section.
                StatisticConfigurationSection section = ConfigurationManager.GetSection(sectionName) as StatisticConfigurationSection;
                if (section == null)
                {
                    throw new DeviceStreamConfigurationLoadException(sectionName);
                }
                    
                StatisticConfiguration configuration = new StatisticConfiguration()
                {
                    CpuLimit = section.CpuLimit,
                    MemoryLimitMB = section.MemoryLimitMB,
                    LimitsCheckIntervalMinutes = section.LimitsCheckIntervalMinutes,
                    OperationsTimeoutMinutes = section.OperationsTimeoutMinutes,
                };

                return configuration;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort yields null rather than an exception, so callers must allow a
                // null result.
                return null;
            }
            catch (DeviceStreamConfigurationLoadException)
            {
                // Rethrown as is, so the general handler below does not wrap it a second time.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else, such as a malformed section, is wrapped with the section name.
                throw new DeviceStreamConfigurationLoadException(sectionName, ex);
            }
        }
    }

    public class StatisticConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Максимальная загрузка процессора
        /// </summary>
        [ConfigurationProperty("cpu_limit_perc", IsRequired = false, DefaultValue = 50)]
        public int CpuLimit
        {
            get
            {
                // The unboxing to int matches the int DefaultValue, so an absent attribute yields
                // 50.
                return (int)this["cpu_limit_perc"];
            }
        }

        /// <summary>
        /// Лимит использования памяти
        /// </summary>
        [ConfigurationProperty("memory_limit_mb", IsRequired = false, DefaultValue = 1000)]
        public int MemoryLimitMB
        {
            get
            {
                return (int)this["memory_limit_mb"];
            }
        }

        /// <summary>
        /// Интервал проверки загрузки процессора и лимита памяти
        /// </summary>
        [ConfigurationProperty("limits_check_interval_minutes", IsRequired = false, DefaultValue = 5)]
        public int LimitsCheckIntervalMinutes
        {
            get
            {
                return (int)this["limits_check_interval_minutes"];
            }
        }

        /// <summary>
        /// Время ожидания обработки запроса устройства, в минутах
        /// </summary>
        [ConfigurationProperty("operations_timeout_minutes", IsRequired = false, DefaultValue = 5)]
        public int OperationsTimeoutMinutes
        {
            get
            {
                return (int)this["operations_timeout_minutes"];
            }
        }
    }
}
