namespace Peldatro.Camera
{
	/// <summary>
	/// Интерфейс, предоставляющий возможности камеры
	/// </summary>
	public interface ICapabilities
	{
		/// <summary>
		/// Возможности сигнализации
		/// </summary>
		IAlarmsCapabilities Alarms { get; }
		/// <summary>
		/// Возможности аудио
		/// </summary>
		IAudioCapabilities Audio { get; }
		/// <summary>
		/// Возможности оборудования домофона
		/// </summary>
		IIntercomCapabilities Intercom { get; }
		/// <summary>
		/// Возможности обслуживания
		/// </summary>
		IMaintenanceCapabilities Maintenance { get; }
		/// <summary>
		/// Возможности сетевых протоколов передачи данных
		/// </summary>
		IMediaReceivingProtocolsCapabilities MediaReceivingProtocols { get; }
		/// <summary>
		/// Возможности сети
		/// </summary>
		INetworkCapabilities Network { get; }
		/// <summary>
		/// Возможности управления PTZ
		/// </summary>
		IPtzCapabilities Ptz { get; }
		/// <summary>
		/// Флаг поддержки доступа к опциям SIP
		/// </summary>
		bool SipOptionsManagerSupported { get; }
		/// <summary>
		/// Флаг поддержки управления настройками облака
		/// </summary>
		bool CloudSettingsManagerSupported { get; }
		/// <summary>
		/// Флаг поддержки управления управлением доступа
		/// </summary>
		bool AccessControlSettingsManagerSupported { get; }
		/// <summary>
		/// Флаг поддержки управления датой и временем
		/// </summary>
		bool DateTimeSettingsManagerSupported { get; }
		/// <summary>
		/// Флаг поддержки событий контроля доступа
		/// </summary>
		bool AccessEventManagerSupported { get; }
		/// <summary>
		/// Флаг поддержки управления списком номеров авто
		/// </summary>
		bool LicensePlatesManagerSupported { get; }
		/// <summary>
		/// Доступность управления состояния выходных контактов
		/// </summary>
		bool IOControllerManagerSupported { get; }
	}
}
