using Peldatro.Camera.Settings;
using VideoSource;
using System.Collections.Generic;

namespace Peldatro.Camera
{
	/// <summary>
	/// Менеджер RFID - идентификаторов 
	/// </summary>
	public interface IRfidManager
	{
        /// <summary>
        /// Поддерживаемые типы ключей RFID
        /// </summary>
        IEnumerable<RfidKeyTypeSettings> SupportedKeyTypes { get; }

        /// <summary>
        /// Возвращает адреса RFID-ключей, которые добавлены в квартиру с кодом apartmentNumber
		/// Если код apartmentNumber выходит за пределы > MAX_RFID_TEMP_NUM(0b1000000), то из списка возвращаются ключи с индексами от indexFrom, 
		/// до indexTo без привязки к кодам квартир
        /// </summary>
        /// <param name="indexFrom">От 0 до 127</param>
        /// <param name="indexTo">От 0 до 127</param>
		/// <param name="apartmentNumber">Номер квартиры. от 1 до 63 или MAX_RFID_TEMP_NUM(0b1000000) и больше</param>
        List<RfidKeySettings> ListRfidKeys(int indexFrom = -1, int indexTo = -1, int apartmentNumber = -1);

		/// <summary>
		/// Добавить/зарегисртрировать RFID-ключ в системе
		/// <para> Идентификатор ключа (типа RfidKeyType) задаётся в зависимости от возможностей устройства</para>
		/// </summary>
		/// <param name="key">RFID-ключ</param>
		/// <param name="throwIfAlreadyExists">Определяет необходимость выброса исключения при наличии в системе добавляемого ключа</param>
		void AddRfidKey(RfidKeySettings key, bool throwIfAlreadyExists = false);

		/// <summary>
		/// Удалить/разрегистрировать RFID-ключ из системы
		/// </summary>
		/// <param name="key">Номер RFID-ключа, который необходимо разрегистрировать в системе</param>
		/// <param name="throwIfNoneToDelete">Определяет необходимость выброса исключения при отсутствии в системе удаляемого ключа</param>
		void DeleteRfidKey(string key, bool throwIfNoneToDelete = false);

		/// <summary>
		/// Удалить/разрегистрировать все RFID-ключи в квартире
		/// </summary>
		/// <param name="apartmentNumber">Номер квартиры/апартамента, в котором требуется удалить зарегистрированные ключи.
		/// Если задать значение параметров -1, то будут очищены RFID-ключи во всех квартирах/апартаментах.</param>
		void DeleteRfidKeysForApartment(int apartmentNumber);

		/// <summary>
		/// Удалить/разрегистрировать все RFID-ключи в квартире
		/// </summary>
		/// <param name="firstApartmentNumber">Номер квартиры</param>
		/// <param name="lastApartmentNumber">Конечный код квартиры, у которой нужно разрегистрировать RFID ключи.</param>
		void DeleteRfidKeysForApartmentRange(int firstApartmentNumber = -1, int lastApartmentNumber = -1);

		/// <summary>
		/// Зарегистрировать RFID-ключ в конкретной квартире
		/// </summary>
		/// <param name="key">Номер RFID-ключа, который хотим зарегистрировать в системе</param>
		/// <param name="apartmentNumber">Идентификационный код квартиры, в котором проживает</param>
		void BindRfidKeyToApartment(string key, int apartmentNumber);

		/// <summary>
		/// Отвязать RFID-ключ от квартиры
		/// </summary>
		/// <param name="key">Номер RFID-ключа</param>
		void UnbindRfidKeyFromApartment(string key);

		/// <summary>
		/// Загрузка ключей RFID из *csv файла. Прерывается и выбрасывает исключение при дублировании ключей 
		/// </summary>
        void ImportRfidKeysFromFile(System.IO.FileInfo fileInfo);

		/// <summary>
		/// Перечисляет все временные ключи регистрации для мобильных ключей
		/// </summary>
		List<RfidKeyRegCodePair> ListTempRfidRegistrationCodes();

		/// <summary>
		/// Добавляет в пул временный ключ для регистрации мобильного ключа
		/// </summary>
		/// <param name="code">Код регистрации</param>
		/// <param name="throwIfAlreadyExists">Определяет необходимость выброса исключения при наличии в системе добавляемого ключа</param>
		void AddTempRfidRegistrationCode(string code, bool throwIfAlreadyExists = false);

		/// <summary>
		/// Удаляет временный ключ регистрации мобильного ключа из пула по коду ключа регистрации
		/// </summary>
		/// <param name="code">Временный ключ регистрации, который нужно удалить</param>
		/// <param name="throwIfNoneToDelete">Определяет необходимость выброса исключения при отсутствии в системе удаляемого ключа</param>
		void DeleteTempRfidRegistrationCode(string code, bool throwIfNoneToDelete = false);

		/// <summary>
		/// Удаляет все временные ключи регистрации мобильных ключей
		/// </summary>
		void DeleteTempRfidRegistrationCodes();

        /// <summary>
        /// Возвращает все поддерживаемые шифры для указанного типа ключа
        /// </summary>
        /// <param name="type">Тип ключа</param>
        IEnumerable<CipherType> GetSupportedCiphers(RfidKeyType type);
        /// <summary>
        /// Поддержка режима защиты ключей
        /// </summary>
        bool? ProtectedModeSupport { get; }
    }
}
