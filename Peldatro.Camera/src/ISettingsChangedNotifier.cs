using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using VideoSource;
using log4net;

namespace Peldatro.Camera
{
	/// <summary>
	/// Уведомляет о необходимости сохранения настроек
	/// </summary>
	public interface ISettingsChangedNotifier
    {
        /// <summary>
        /// Только чтение
        /// </summary>
        bool ReadOnly { get; set; }
        
        /// <summary>
        /// Каналы устройств
        /// </summary>
        List<IAMCamera> DeviceChannels { get; set; }
        
        /// <summary>
        /// Вызывается для сохранения настроек
        /// </summary>
        event EventHandler<SaveSettingsNeededArgs> SaveSettingsNeeded;
    }
}
