namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Peldatro.DifferentPublishExceptions;

	/// <summary>
	/// Не удалось извлечь настройки устройства из файла конфигурации. 
	///
	///Причина: {0}.
	/// </summary>
	/// <remarks>
	/// Используется DifferentPublishException.
	/// </remarks>
	[Serializable]
	public class DeviceConfigurationOptionsLoadException : DifferentPublishException
	{
		/// <summary>
		/// Initializes a new instance of the DeviceConfigurationOptionsLoadException class with the device's address and the inner exception as the cause.
		/// </summary>
		/// <param name="conString">Адрес камеры</param>
		/// <param name="inner">Inner exception.</param>
		public DeviceConfigurationOptionsLoadException(VideoSource.ConString conString, Exception inner)
			: base(String.Format(ErrorMessages.DeviceConfigurationOptionsLoadException, (conString != null ? conString.HttpHost + ": " : "") + inner?.Message), inner)
		{
		}

		/// <summary>
		/// Initializes a new instance of the DeviceConfigurationOptionsLoadException class with a specified error message and serialized data.
		/// </summary>
		/// <param name="info">Serialization data.</param>
		/// <param name="context">Context of serialization data.</param>
		protected DeviceConfigurationOptionsLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
