namespace Peldatro.Camera
{
	/// <summary>
	/// Состав интерфейса оборудования домофонии
	/// </summary>
	public interface IIntercom
	{
		/// <summary>
		/// Менеджер квартир и апартаментов
		/// </summary>
		IApartmentManager ApartmentManager { get; }
		/// <summary>
		/// Генератор кодов для квартир
		/// </summary>
		IApartmentCodeGenerator ApartmentCodeGenerator { get; }
		/// <summary>
		/// Менеджер шифрования интерфейса конфигурирования
		/// </summary>
		ICipherManager CipherManager { get; }
		/// <summary>
		/// Менеджер общих параметров 
		/// </summary>
		ICmnOptionsManager CmnOptionsManager { get; }
		/// <summary>
		/// Менеджер свойств многоквартирного домофона
		/// </summary>
		IMultiuserIntercomOptionsManager MultiuserIntercomOptionsManager { get; }
		/// <summary>
		/// Менеджер RFID - идентификаторов 
		/// </summary>
		IRfidManager RfidManager { get; }
		/// <summary>
		/// Менеджер управления общими параметрами SOS вызовов
		/// </summary>
		ISosOptionsManager SosOptionsManager { get; }
	}
}
