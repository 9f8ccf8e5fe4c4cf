using System;
using System.Windows.Forms;
using Peldatro.Core;
using VisualComponents.TabControlAdvanced;

namespace VisualComponents.SettingsItems
{
    /// <summary>
    /// Возможные типы настроек веб-камеры.
    /// </summary>
    public enum SettingType
    {
        /// <summary>
        /// Настройка имеет вид флажка.
        /// </summary>
        Boolean,

        /// <summary>
        /// Настройка может получать одно из дискретных значений из заданного списка допустимых.
        /// </summary>
        Enumeration,

        /// <summary>
        /// Настройка является IP-адресом (IPv4).
        /// </summary>
        IPAddress,

        /// <summary>
        /// Настройка является числом из определенного диапазона.
        /// </summary>
        Numeric,

        /// <summary>
        /// Настройка является произвольной строкой.
        /// </summary>
        String,
        /// <summary>
        /// Unlike the other members, this one has no comment, and nothing shown ties it to a value
        /// format. Because enum members get consecutive numbers, adding a member before it changes
        /// the number it carries.
        /// </summary>
        DateTime
    }
}
