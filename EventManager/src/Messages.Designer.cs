namespace EventManager {
    using System;

    /// <summary>
    ///   Класс ресурса со строками менеджера событий.
    /// </summary>
    internal class Messages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Messages() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("EventManager.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Тревога камеры (движение, тревожный вход).
        /// </summary>
        internal static string Event_CGF {
            get {
                return ResourceManager.GetString("Event_CGF", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор звука.
        /// </summary>
        internal static string Event_AudioDetect {
            get {
                return ResourceManager.GetString("Event_AudioDetect", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Тревожная запись.
        /// </summary>
        internal static string Action_EnableAlarmRecord {
            get {
                return ResourceManager.GetString("Action_EnableAlarmRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Звуковой сигнал.
        /// </summary>
        internal static string Action_OutAudio {
            get {
                return ResourceManager.GetString("Action_OutAudio", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить звук камеры.
        /// </summary>
        internal static string Action_OutAudioDetection {
            get {
                return ResourceManager.GetString("Action_OutAudioDetection", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сообщение.
        /// </summary>
        internal static string Action_ShowMessage {
            get {
                return ResourceManager.GetString("Action_ShowMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Всплывающее окно.
        /// </summary>
        internal static string Action_PopupWindow {
            get {
                return ResourceManager.GetString("Action_PopupWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись службой записи на время тревоги.
        /// </summary>
        internal static string Settings_AlarmRecord {
            get {
                return ResourceManager.GetString("Settings_AlarmRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл: {0}, длительность: {1} с.
        /// </summary>
        internal static string Settings_OutAudio {
            get {
                return ResourceManager.GetString("Settings_OutAudio", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Длительность: {0} с.
        /// </summary>
        internal static string Settings_OutAudioDetection {
            get {
                return ResourceManager.GetString("Settings_OutAudioDetection", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Текст: {0}.
        /// </summary>
        internal static string Settings_ShowMessage {
            get {
                return ResourceManager.GetString("Settings_ShowMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Время показа: {0}.
        /// </summary>
        internal static string Settings_PopupWindow {
            get {
                return ResourceManager.GetString("Settings_PopupWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Время показа: {0}, звук камеры.
        /// </summary>
        internal static string Settings_PopupWindowWithAudio {
            get {
                return ResourceManager.GetString("Settings_PopupWindowWithAudio", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на до закрытия.
        /// </summary>
        internal static string Settings_UntilClosed {
            get {
                return ResourceManager.GetString("Settings_UntilClosed", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на {0:G}  {1}: {2}.
        /// </summary>
        internal static string AlarmMessageFormat {
            get {
                return ResourceManager.GetString("AlarmMessageFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Тревога: {0}.
        /// </summary>
        internal static string AlarmTitleFormat {
            get {
                return ResourceManager.GetString("AlarmTitleFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить действие.
        /// </summary>
        internal static string AddEventFormTitle {
            get {
                return ResourceManager.GetString("AddEventFormTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки действия: {0}.
        /// </summary>
        internal static string EditSettingsFormTitle {
            get {
                return ResourceManager.GetString("EditSettingsFormTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Действие.
        /// </summary>
        internal static string ColumnAction {
            get {
                return ResourceManager.GetString("ColumnAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть.
        /// </summary>
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} с.
        /// </summary>
        internal static string Settings_Seconds {
            get {
                return ResourceManager.GetString("Settings_Seconds", resourceCulture);
            }
        }
    }
}
