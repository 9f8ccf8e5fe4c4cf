namespace VideoSource {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX, а затем перезапустите ResGen
    // со свойством /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class EventName {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EventName() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VideoSource.EventName", typeof(EventName).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со strngly типизированными.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вышел из программы.
        /// </summary>
        public static string AppExit {
            get {
                return ResourceManager.GetString("AppExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменены настройки программы.
        /// </summary>
        public static string AppSettingsChanged {
            get {
                return ResourceManager.GetString("AppSettingsChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запущен.
        /// </summary>
        public static string AppStart {
            get {
                return ResourceManager.GetString("AppStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Отслеживание объектов проверялось детектором IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamAdvancedMotionDetectOff {
            get {
                return ResourceManager.GetString("CamAdvancedMotionDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Отслеживание объектов проверялось детектором IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamAdvancedMotionDetectOn {
            get {
                return ResourceManager.GetString("CamAdvancedMotionDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Тревога от кнопки вызова проверялась детектором IVS-интеллектуальной видеоаналитики. 
        /// </summary>
        public static string CamCallButtonAlarmOff {
            get {
                return ResourceManager.GetString("CamCallButtonAlarmOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Тревога от кнопки вызова проверялась детектором IVS-интеллектуальной видеоаналитики. 
        /// </summary>
        public static string CamCallButtonAlarmOn {
            get {
                return ResourceManager.GetString("CamCallButtonAlarmOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось соединиться с объектом съемки.
        /// </summary>
        public static string CamConnectionErr {
            get {
                return ResourceManager.GetString("CamConnectionErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор человека в кадре IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamHumanDetectOff {
            get {
                return ResourceManager.GetString("CamHumanDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор человека в кадре IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamHumanDetectOn {
            get {
                return ResourceManager.GetString("CamHumanDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор пересечения линии IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamLineCrossingDetectOff {
            get {
                return ResourceManager.GetString("CamLineCrossingDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор пересечения линии IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamLineCrossingDetectOn {
            get {
                return ResourceManager.GetString("CamLineCrossingDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнен вход на объект съемки.
        /// </summary>
        public static string CamLogin {
            get {
                return ResourceManager.GetString("CamLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнен выход с объекта съемки.
        /// </summary>
        public static string CamLogout {
            get {
                return ResourceManager.GetString("CamLogout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор интегрального детектирования кражи предметов/вторжения в область/оставленных предметов/вандализма (Theft And Intrusion Detection File) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamLoiteringDetectOff {
            get {
                return ResourceManager.GetString("CamLoiteringDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор интегрального детектирования кражи предметов/вторжения в область/оставленных предметов/вандализма (Theft And Intrusion Detection File) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamLoiteringDetectOn {
            get {
                return ResourceManager.GetString("CamLoiteringDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отключен.
        /// </summary>
        public static string CamMotionDetectOff {
            get {
                return ResourceManager.GetString("CamMotionDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен.
        /// </summary>
        public static string CamMotionDetectOn {
            get {
                return ResourceManager.GetString("CamMotionDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор подсчета посетителей в месте (People Counting Capacity) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingCapacityDetectOff {
            get {
                return ResourceManager.GetString("CamPeopleCountingCapacityDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор подсчета посетителей в месте (People Counting Capacity) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingCapacityDetectOn {
            get {
                return ResourceManager.GetString("CamPeopleCountingCapacityDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор подсчета  входящих посетителей (People Counting In) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingInDetectOff {
            get {
                return ResourceManager.GetString("CamPeopleCountingInDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор подсчета  входящих посетителей (People Counting In) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingInDetectOn {
            get {
                return ResourceManager.GetString("CamPeopleCountingInDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор подсчета  выходящих посетителей (People Counting Out) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingOutDetectOff {
            get {
                return ResourceManager.GetString("CamPeopleCountingOutDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор подсчета  выходящих посетителей (People Counting Out) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingOutDetectOn {
            get {
                return ResourceManager.GetString("CamPeopleCountingOutDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор суммарного подсчета  посетителей (People Counting Sum) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingSumDetectOff {
            get {
                return ResourceManager.GetString("CamPeopleCountingSumDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор суммарного подсчета  посетителей (People Counting Sum) IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamPeopleCountingSumDetectOn {
            get {
                return ResourceManager.GetString("CamPeopleCountingSumDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнено переподключение к объекту съемки.
        /// </summary>
        public static string CamReconnect {
            get {
                return ResourceManager.GetString("CamReconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор входа в область IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamRegionEntranceDetectOff {
            get {
                return ResourceManager.GetString("CamRegionEntranceDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор входа в область IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamRegionEntranceDetectOn {
            get {
                return ResourceManager.GetString("CamRegionEntranceDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор выхода из области IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamRegionExitDetectOff {
            get {
                return ResourceManager.GetString("CamRegionExitDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор выхода из области IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamRegionExitDetectOn {
            get {
                return ResourceManager.GetString("CamRegionExitDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Тревога от внешнего датчика проверялось детектором IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamSensorAlarmOff {
            get {
                return ResourceManager.GetString("CamSensorAlarmOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Тревога от внешнего датчика проверялось детектором IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamSensorAlarmOn {
            get {
                return ResourceManager.GetString("CamSensorAlarmOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключен
        ///Детектор мошеннических действий (сокрытия, маскировки) на объекте съемки IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamTamperDetectOff {
            get {
                return ResourceManager.GetString("CamTamperDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен
        ///Детектор мошеннических действий (сокрытия, маскировки) на объекте съемки IVS-интеллектуальной видеоаналитики.
        /// </summary>
        public static string CamTamperDetectOn {
            get {
                return ResourceManager.GetString("CamTamperDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропал видеосигнал.
        /// </summary>
        public static string CamVideoLost {
            get {
                return ResourceManager.GetString("CamVideoLost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавлено устройство.
        /// </summary>
        public static string DeviceAdd {
            get {
                return ResourceManager.GetString("DeviceAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалено устройство.
        /// </summary>
        public static string DeviceRemove {
            get {
                return ResourceManager.GetString("DeviceRemove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Форма альтернативного ресурса закрыта.
        /// </summary>
        public static string FormClose {
            get {
                return ResourceManager.GetString("FormClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Форма альтернативного ресурса открыта.
        /// </summary>
        public static string FormOpen {
            get {
                return ResourceManager.GetString("FormOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реле открывается.
        /// </summary>
        public static string OpeningRelayIntercom {
            get {
                return ResourceManager.GetString("OpeningRelayIntercom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Применены настройки устройства.
        /// </summary>
        public static string SettingsApply {
            get {
                return ResourceManager.GetString("SettingsApply", resourceCulture);
            }
        }
    }
}
