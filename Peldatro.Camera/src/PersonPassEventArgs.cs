using System.Text;

using Peldatro.Camera.Settings;

namespace Peldatro.Camera
{
    /// <summary>
    /// Параметры события <see cref="IDeviceAlarm{TEventArgs}.StatusChanged"/> для событий проходов.
    /// </summary>
    /// <seealso cref="Peldatro.Camera.AlarmStatusChangedArgs" />
    public class PersonPassEventArgs : AlarmStatusChangedArgs
    {
        /// <summary>
        /// Идентфикатор события.
        /// </summary>
        public long? EventId { get; }

        /// <summary>
        /// Тип верификации события прохода.
        /// </summary>
        public PersonPassVerificationType PersonPassVerificationType { get; }

        /// <summary>
        /// Признак регистрации данных.
        /// </summary>
        public bool? Registered { get; }

        /// <summary>
        /// Признак разрешения прохода.
        /// </summary>
        public bool? PassAllowed { get; }

        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Фамилия.
        /// </summary>
        public string Surname { get; }

        /// <summary>
        /// Отчество.
        /// </summary>
        public string Patronymic { get; }

        /// <summary>
        /// Идентификатор записи базы данных лиц.
        /// </summary>
        public int? PersonId { get; }

        /// <summary>
        /// Тип списка со сведениями о лице.
        /// </summary>
        public PersonAccessListType PersonAccessListType { get; }

        /// <summary>
        /// Табельный номер.
        /// </summary>
        public string StaffNumber { get; }

        /// <summary>
        /// Номер карты.
        /// </summary>
        public uint? CardNumber { get; }

        /// <summary>
        /// Фотоснимок лица.
        /// </summary>
        public string CurrentPhoto { get; }

        /// <summary>
        /// Фотоснимок лица из базы данных лиц.
        /// </summary>
        public string ReferencePhoto { get; }

        /// <summary>
        /// Наличие медицинской маски.
        /// </summary>
        public bool? MaskDetected { get; }

        /// <summary>
        /// Температура.
        /// </summary>
        public double? Temperature { get; }

        /// <summary>
        /// Единица измерения температуры.
        /// </summary>
        public TemperatureUnit TemperatureUnit { get; }

        /// <summary>
        /// Признак высокой температуры.
        /// </summary>
        public bool? TemperatureAlarm { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        /// <param name="isAlarmOn">Признак того, что тревога активна.</param>
        /// <param name="alarmIndex">Индекс тревоги.</param>
        /// <param name="eventId">Идентифкатор события.</param>
        /// <param name="personPassVerificationType">Тип верификации события прохода.</param>
        /// <param name="registered">Признак регистрации данных.</param>
        /// <param name="passAllowed">Признак разрешения прохода.</param>
        /// <param name="name">Имя.</param>
        /// <param name="surname">Фамилия.</param>
        /// <param name="patronymic">Отчество.</param>
        /// <param name="personId">Идентификатор записи базы данных лиц.</param>
        /// <param name="personAccessListType">Тип списка со сведениями о лице.</param>
        /// <param name="staffNumber">Табельный номер.</param>
        /// <param name="cardNumber">Номер карты.</param>
        /// <param name="currentPhoto">Фотоснимок лица.</param>
        /// <param name="referencePhoto">Фотоснимок лица из базы данных лиц.</param>
        /// <param name="maskDetected">Наличие медицинской маски.</param>
        /// <param name="temperature">Температура.</param>
        /// <param name="temperatureUnit">Единица измерения температуры.</param>
        /// <param name="temperatureAlarm">Признак высокой температуры.</param>
        public PersonPassEventArgs(AlarmType alarmType,
                                   bool isAlarmOn,
                                   ushort alarmIndex = 0,
                                   long? eventId = default, PersonPassVerificationType personPassVerificationType = PersonPassVerificationType.Undefined,
                                   bool? registered = default,
                                   bool? passAllowed = default,
                                   string name = default, string surname = default, string patronymic = default,
                                   int? personId = default, PersonAccessListType personAccessListType = PersonAccessListType.Undefined,
                                   string staffNumber = default, uint? cardNumber = default,
                                   string currentPhoto = default, string referencePhoto = default,
                                   bool? maskDetected = default,
                                   double? temperature = default, TemperatureUnit temperatureUnit = TemperatureUnit.Undefined,
                                   bool? temperatureAlarm = default) : base(alarmType, isAlarmOn, alarmIndex)
        {
            EventId = eventId;
            this.PersonPassVerificationType = personPassVerificationType;
            Registered = registered;
            PassAllowed = passAllowed;
            Name = name;
            Surname = surname;
            Patronymic = patronymic;
            PersonId = personId;
            this.PersonAccessListType = personAccessListType;
            StaffNumber = staffNumber;
            CardNumber = cardNumber;
            CurrentPhoto = currentPhoto;
            ReferencePhoto = referencePhoto;
            MaskDetected = maskDetected;
            Temperature = temperature;
            TemperatureUnit = temperatureUnit;
            TemperatureAlarm = temperatureAlarm;
        }

        /// <summary>
        /// Возвращает текстовое представление текущего объекта.
        /// </summary>
        /// <returns>Текстовое представление текущего объекта.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder(base.ToString());
            if (EventId.HasValue) { sb.AppendFormat(", {0}={1}", nameof(EventId), EventId); }
            if (PersonPassVerificationType != PersonPassVerificationType.Undefined) { sb.AppendFormat(", {0}=[{1}]", nameof(PersonPassVerificationType), PersonPassVerificationType); }
            if (Registered.HasValue) { sb.AppendFormat(", {0}={1}", nameof(Registered), Registered); }
            if (PassAllowed.HasValue) { sb.AppendFormat(", {0}={1}", nameof(PassAllowed), PassAllowed); }
            if (!string.IsNullOrWhiteSpace(Name)) { sb.AppendFormat(", {0}=\"{1}\"", nameof(Name), Name); }
            if (!string.IsNullOrWhiteSpace(Surname)) { sb.AppendFormat(", {0}=\"{1}\"", nameof(Surname), Surname); }
            if (!string.IsNullOrWhiteSpace(Patronymic)) { sb.AppendFormat(", {0}=\"{1}\"", nameof(Patronymic), Patronymic); }
            if (PersonId.HasValue) { sb.AppendFormat(", {0}={1}", nameof(PersonId), PersonId); }
            if (PersonAccessListType != PersonAccessListType.Undefined) { sb.AppendFormat(", {0}={1}", nameof(PersonAccessListType), PersonAccessListType); }
            if (!string.IsNullOrWhiteSpace(StaffNumber)) { sb.AppendFormat(", {0}=\"{1}\"", nameof(StaffNumber), StaffNumber); }
            if (CardNumber.HasValue) { sb.AppendFormat(", {0}={1}", nameof(CardNumber), CardNumber); }
            if (!string.IsNullOrWhiteSpace(CurrentPhoto)) { sb.AppendFormat(", {0}=\"{1}\"", nameof(CurrentPhoto), CurrentPhoto.Length <= 48 ? CurrentPhoto : (CurrentPhoto.Substring(0, 48) + "...")); }
            if (!string.IsNullOrWhiteSpace(ReferencePhoto)) { sb.AppendFormat(", {0}=\"{1}\"", nameof(ReferencePhoto), ReferencePhoto.Length <= 48 ? ReferencePhoto : (ReferencePhoto.Substring(0, 48) + "...")); }
            if (MaskDetected.HasValue) { sb.AppendFormat(", {0}={1}", nameof(MaskDetected), MaskDetected); }
            if (Temperature.HasValue) { sb.AppendFormat(", {0}={1}", nameof(Temperature), Temperature); }
            if (TemperatureUnit != TemperatureUnit.Undefined) { sb.AppendFormat(", {0}={1}", nameof(TemperatureUnit), TemperatureUnit); }
            if (TemperatureAlarm.HasValue) { sb.AppendFormat(", {0}={1}", nameof(TemperatureAlarm), TemperatureAlarm); }

            return sb.ToString();
        }
    }
}
