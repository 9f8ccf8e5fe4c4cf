using System.IO;

using Peldatro.ApplicationEnviroment;

namespace ElbeTo
{
    /// <summary>Постоянные программы.</summary>
    internal static class ConstantApp
    {
        /// <summary>Учётные данные устройств по умолчанию (после сброса настроек).</summary>
        public const string DefaultLogin = "admin";
        public const string DefaultPassword = "admin";

        //Наименование файла базы для системных логов
        private const string SysLogDbFile = "SYSLOG.FDB";

        /// <summary>
        /// Путь до файла базы для системных логов (журнал событий): в папке данных программы пользователя.
        /// </summary>
        public static readonly string SysLogDB = Path.Combine(ApplicationEnviroment.GetLocalUserAppDataPath(true, "Peldatro", "ElbeTo"), SysLogDbFile);
    }
}
