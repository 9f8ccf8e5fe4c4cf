namespace Peldatro.Camera
{
	/// <summary>
	/// Возможности оборудования домофона
	/// </summary>
	public interface IIntercomCapabilities
	{
		/// <summary>
		/// Поддерживается ли менеджер квартир и апартаментов
		/// </summary>
		bool ApartmentManagerSupported { get; }
		/// <summary>
		/// Поддерживается ли менеджер генерации кодов
		/// </summary>
		bool ApartmentCodeGeneratorSupported { get; }
		/// <summary>
		/// Поддерживается ли менеджер шифрования интерфейса конфигурирования
		/// </summary>
		bool CipherManagerSupported { get; }
		/// <summary>
		/// Поддерживается ли менеджер общих параметров
		/// </summary>
		bool CmnOptionsManagerSupported { get; }
		/// <summary>
		/// Поддерживается ли возможность открытия замка по коду
		/// </summary>
		bool DoorCodesSupported { get; }
		/// <summary>
		/// Поддерживается ли менеджер свойств многоквартирного домофона
		/// </summary>
		bool MultiuserIntercomOptionsManagerSupported { get; }
		/// <summary>
		/// Поддерживается ли менеджер идентификаторов домофонного оборудования
		/// </summary>
		bool RfidManagerSupported { get; }
		/// <summary>
		/// Поддерживается ли менеджер управления общими параметрами SOS вызовов
		/// </summary>
		bool SosOptionsManagerSupported { get; }
	}
}
