using System;
using System.Text;

namespace Peldatro.Camera
{
    /// <summary>
    /// Возможности подсистемы обслуживания.
    /// </summary>
    /// <remarks>
    /// Если значение <see cref="IMaintenanceCapabilities.ImportSettingsSupported"/> или <see cref="IMaintenanceCapabilities.ExportSettingsSupported"/>
    /// равно false, то эти возможности могут не поддерживаться по следующим причинам:
    /// <list type="bullet">
    /// <item><description>для модели устройства возможности отсутствуют;</description></item>
    /// <item><description>информация о возможностях запросить не удалось из-за проблем, которые описаны в диагностическом сообщении журнала.</description></item>
    /// </list>
    /// </remarks>
    [Serializable]
    public sealed class MaintenanceCapabilities : IMaintenanceCapabilities
    {
        /// <summary>
        /// /// <see cref="IMaintenanceCapabilities.ExportSettingsSupported"/>
        /// </summary>
        public bool ExportSettingsSupported { get; set; }

        /// <summary>
        /// /// <see cref="IMaintenanceCapabilities.ImportSettingsSupported"/>
        /// </summary>
        public bool ImportSettingsSupported { get; set; }

        public override string ToString()
        {
            var result = new StringBuilder();

            if (ExportSettingsSupported)
                result.Append($", Export");

            if (ImportSettingsSupported)
                result.Append($", Import");

            if (result.Length == 0)
                return $"None";

            return result.ToString(2, result.Length - 2);
        }
    }
}
