/*
 * Exception for settings that a device does not support, reporting the settings name, the host and
 * the device model.
 */
using System;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае отсутствия поддержки настроек устройством
	/// </summary>
	[Serializable()]
	public class SettingsNotSupportedException : NotSupportedException
	{
       
        /// <summary>
        /// Derives from NotSupportedException, so a catch for that framework type also catches it.
        /// It reads conString.Host, not ip; the settings name comes first and the model last.
        /// </summary>
        public SettingsNotSupportedException(string settingsName, ConString conString, string deviceModel)
            : base(string.Format(ErrorMessages.SettingsNotSupportedException, settingsName, conString.Host, deviceModel))
        {

        }

        protected SettingsNotSupportedException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
