using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.CamManager
{
    /// <summary>
    /// Не удалось зарегистрировать событие (тревогу, подсчет людей) устройства в журнале
    /// </summary>
    [Serializable()]
    public class AlarmEventsRegistrationException : BaseApplicationException
    {
        public AlarmEventsRegistrationException(ConString conString, Exception inner) :
            base(String.Format(ErrorMessages.AlarmEventsRegistrationException, conString?.ip, inner?.Message), inner) { }

        protected AlarmEventsRegistrationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Ошибка создания подключения к устройству в пуле подключений
    /// </summary>
    [Serializable()]
    public class CamConnectionCreatingException : BaseApplicationException
    {
        public CamConnectionCreatingException(ConString conString, Exception inner) :
            base(String.Format(ErrorMessages.CamConnectionCreatingException, conString?.ip, inner?.Message), inner) { }

        protected CamConnectionCreatingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Подключение с заданным идентификатором камеры не найдено и в перечитанном списке камер
    /// </summary>
    [Serializable()]
    public class CamConnectionLoadException : BaseApplicationException
    {
        public CamConnectionLoadException() :
            base(ErrorMessages.CamConnectionLoadException) { }

        protected CamConnectionLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Исключение в обработчике изменения состояния подключения
    /// </summary>
    [Serializable()]
    public class CamConnectionStatusChangedProcessingException : BaseApplicationException
    {
        public CamConnectionStatusChangedProcessingException(ConString conString, Exception inner) :
            base(String.Format(ErrorMessages.CamConStatusChangedProcessingException, conString?.ip, inner?.Message), inner) { }

        protected CamConnectionStatusChangedProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Ошибка записи таблицы камер в базу данных
    /// </summary>
    [Serializable()]
    public class CamListInfoDataBaseUpdatingException : BaseApplicationException
    {
        public CamListInfoDataBaseUpdatingException(string dbName, Exception inner) :
            base(String.Format(ErrorMessages.CamListInfoDataBaseUpdatingException, dbName), inner) { }

        protected CamListInfoDataBaseUpdatingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Ошибка применения сохраненных настроек камеры при создании подключения
    /// </summary>
    [Serializable()]
    public class CamOptionsSettingException : BaseApplicationException
    {
        public CamOptionsSettingException(ConString conString, Exception inner) :
            base(String.Format(ErrorMessages.CamOptionsSettingException, conString?.ip, inner?.Message), inner) { }

        protected CamOptionsSettingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Ошибка получения идентификатора камеры из генератора GEN_CAMERA
    /// </summary>
    [Serializable()]
    public class GetCameraIDException : BaseApplicationException
    {
        public GetCameraIDException(string dbName, Exception inner) :
            base(String.Format(ErrorMessages.GetCameraIDException, dbName), inner) { }

        protected GetCameraIDException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Ошибка восстановления пустых полей в таблице Camera
    /// </summary>
    [Serializable()]
    public class RestoreRowsInCameraTableException : BaseApplicationException
    {
        public RestoreRowsInCameraTableException(Exception inner) :
            base(ErrorMessages.RestoreRowsInCameraTableException, inner) { }

        protected RestoreRowsInCameraTableException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
