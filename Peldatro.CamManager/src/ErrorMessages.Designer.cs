namespace Peldatro.CamManager {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.CamManager.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось зарегистрироваться в камере {0}. Текст ошибки: {1}.
        /// </summary>
        internal static string AlarmEventsRegistrationException {
            get {
                return ResourceManager.GetString("AlarmEventsRegistrationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка создания подключения для устройства (подключение в менеджере: {0}, устройство: {1}).
        /// </summary>
        internal static string CamConnectionCreatingException {
            get {
                return ResourceManager.GetString("CamConnectionCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка загрузки подключения к камере {0}: {1}.
        /// </summary>
        internal static string CamConnectionLoadException {
            get {
                return ResourceManager.GetString("CamConnectionLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка пересоздания подключения для устройства (подключение в менеджере: {0}, устройство: {1}).
        /// </summary>
        internal static string CamConnectionRecreatingException {
            get {
                return ResourceManager.GetString("CamConnectionRecreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключение при десериализации камер из файла настроек {0}: {1}.
        /// </summary>
        internal static string CamConnectionsListDeserializationException {
            get {
                return ResourceManager.GetString("CamConnectionsListDeserializationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключение при записи данных в файл настроек {0}: {1}.
        /// </summary>
        internal static string CamConnectionsListSerializationException {
            get {
                return ResourceManager.GetString("CamConnectionsListSerializationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключение при обработке колбэка изменения статуса устройства {0}: {1}.
        /// </summary>
        internal static string CamConStatusChangedProcessingException {
            get {
                return ResourceManager.GetString("CamConStatusChangedProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключение при применении настроек камеры {0}: {1}.
        /// </summary>
        internal static string CameraSettingsChangedException {
            get {
                return ResourceManager.GetString("CameraSettingsChangedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка удаления записи в базе данных {0}.
        /// </summary>
        internal static string CamInfoDataBaseDeletingException {
            get {
                return ResourceManager.GetString("CamInfoDataBaseDeletingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи информации для камеры {0} в базу данных {1}.
        /// </summary>
        internal static string CamInfoDataBaseUpdatingException {
            get {
                return ResourceManager.GetString("CamInfoDataBaseUpdatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка загрузки списка камер из базы данных {0}.
        /// </summary>
        internal static string CamListFromDatabaseLoadException {
            get {
                return ResourceManager.GetString("CamListFromDatabaseLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи таблицы камер в базу данных {0}.
        /// </summary>
        internal static string CamListInfoDataBaseUpdatingException {
            get {
                return ResourceManager.GetString("CamListInfoDataBaseUpdatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка применения настроек камеры {0}: {1}.
        /// </summary>
        internal static string CamOptionsSettingException {
            get {
                return ResourceManager.GetString("CamOptionsSettingException", resourceCulture);
            }
        }

        internal static string DefaultProfileNotFound {
            get {
                return ResourceManager.GetString("DefaultProfileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при получении идентификатора камеры в {0}.
        /// </summary>
        internal static string GetCameraIDException {
            get {
                return ResourceManager.GetString("GetCameraIDException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось загрузить модель и версию прошивки устройства {0}.
        /// </summary>
        internal static string ModelAndFirmwareLoadException {
            get {
                return ResourceManager.GetString("ModelAndFirmwareLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка загрузки настроек для {0} {1}, поддерживаемых данным источником видеопотока: {2}: {3}.
        /// </summary>
        internal static string ObjectSettingsLoadException {
            get {
                return ResourceManager.GetString("ObjectSettingsLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключение при сохранении настроек OSD. Текст ошибки: {0}.
        /// </summary>
        internal static string OSDSaveException {
            get {
                return ResourceManager.GetString("OSDSaveException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка восстановления записи в таблице Camera в базе данных {0}.
        /// </summary>
        internal static string RestoreRowsInCameraTableException {
            get {
                return ResourceManager.GetString("RestoreRowsInCameraTableException", resourceCulture);
            }
        }
    }
}
