namespace VideoSource {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class EventMessage {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EventMessage() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VideoSource.EventMessage", typeof(EventMessage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Ищет локализованную строку, похожую на Реле {0} устройства {1} включено.
        /// </summary>
        public static string ActivateRelayDevice {
            get {
                return ResourceManager.GetString("ActivateRelayDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реле {0} устройства {1} включено внешним устройством.
        /// </summary>
        public static string ActivateRelayDeviceExternal {
            get {
                return ResourceManager.GetString("ActivateRelayDeviceExternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расширенный детектор движения выключен.
        /// </summary>
        public static string AdvancedMotionDetectOff {
            get {
                return ResourceManager.GetString("AdvancedMotionDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расширенный детектор движения сработал.
        /// </summary>
        public static string AdvancedMotionDetectOn {
            get {
                return ResourceManager.GetString("AdvancedMotionDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выход из программы.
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
        ///   Ищет локализованную строку, похожую на Программа запущена.
        /// </summary>
        public static string AppStarted {
            get {
                return ResourceManager.GetString("AppStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кнопка вызова отпущена.
        /// </summary>
        public static string CallButtonOff {
            get {
                return ResourceManager.GetString("CallButtonOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нажата кнопка вызова.
        /// </summary>
        public static string CallButtonOn {
            get {
                return ResourceManager.GetString("CallButtonOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подключения к объекту съемки.
        /// </summary>
        public static string CamConnectionErr {
            get {
                return ResourceManager.GetString("CamConnectionErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнен вход на объект съемки пользователем {0}.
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
        ///   Ищет локализованную строку, похожую на Переподключение к объекту съемки.
        /// </summary>
        public static string CamReconnect {
            get {
                return ResourceManager.GetString("CamReconnect", resourceCulture);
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
        ///   Ищет локализованную строку, похожую на Реле {0} домофона {1} закрыто.
        /// </summary>
        public static string ClosingRelayIntercom {
            get {
                return ResourceManager.GetString("ClosingRelayIntercom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реле {0} домофона {1} закрыто внешним устройством.
        /// </summary>
        public static string ClosingRelayIntercomExternal {
            get {
                return ResourceManager.GetString("ClosingRelayIntercomExternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реле {0} устройства {1} выключено.
        /// </summary>
        public static string DeactivateRelayDevice {
            get {
                return ResourceManager.GetString("DeactivateRelayDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реле {0} устройства {1} выключено внешним устройством.
        /// </summary>
        public static string DeactivateRelayDeviceExternal {
            get {
                return ResourceManager.GetString("DeactivateRelayDeviceExternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось включить реле {0} устройства {1}.
        /// </summary>
        public static string ErrorActivateRelayDevice {
            get {
                return ResourceManager.GetString("ErrorActivateRelayDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось закрыть реле {0} домофона {1}.
        /// </summary>
        public static string ErrorClosingRelayIntercom {
            get {
                return ResourceManager.GetString("ErrorClosingRelayIntercom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось выключить реле {0} устройства {1}.
        /// </summary>
        public static string ErrorDeactivateRelayDevice {
            get {
                return ResourceManager.GetString("ErrorDeactivateRelayDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось открыть реле {0} домофона {1}.
        /// </summary>
        public static string ErrorOpeningRelayIntercom {
            get {
                return ResourceManager.GetString("ErrorOpeningRelayIntercom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружено лицо: {0}.
        /// </summary>
        public static string FaceDetect {
            get {
                return ResourceManager.GetString("FaceDetect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка получения видеопотока.
        /// </summary>
        public static string GetVideoStreamErr {
            get {
                return ResourceManager.GetString("GetVideoStreamErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружена высокая температура: {0}.
        /// </summary>
        public static string HighTemperatureDetect {
            get {
                return ResourceManager.GetString("HighTemperatureDetect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор человека выключен.
        /// </summary>
        public static string HumanDetectOff {
            get {
                return ResourceManager.GetString("HumanDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор человека сработал.
        /// </summary>
        public static string HumanDetectOn {
            get {
                return ResourceManager.GetString("HumanDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор пересечения линии выключен.
        /// </summary>
        public static string LineCrossingDetectOff {
            get {
                return ResourceManager.GetString("LineCrossingDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор пересечения линии сработал.
        /// </summary>
        public static string LineCrossingDetectOn {
            get {
                return ResourceManager.GetString("LineCrossingDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор праздношатания выключен.
        /// </summary>
        public static string LoiteringDetectOff {
            get {
                return ResourceManager.GetString("LoiteringDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор праздношатания сработал.
        /// </summary>
        public static string LoiteringDetectOn {
            get {
                return ResourceManager.GetString("LoiteringDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор движения выключен.
        /// </summary>
        public static string MotionDetectOff {
            get {
                return ResourceManager.GetString("MotionDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор движения сработал.
        /// </summary>
        public static string MotionDetectOn {
            get {
                return ResourceManager.GetString("MotionDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружено лицо без маски: {0}.
        /// </summary>
        public static string NoFaceMaskDetect {
            get {
                return ResourceManager.GetString("NoFaceMaskDetect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реле {0} домофона {1} открыто.
        /// </summary>
        public static string OpeningRelayIntercom {
            get {
                return ResourceManager.GetString("OpeningRelayIntercom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реле {0} домофона {1} открыто внешним устройством.
        /// </summary>
        public static string OpeningRelayIntercomExternal {
            get {
                return ResourceManager.GetString("OpeningRelayIntercomExternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Людей в помещении: {0}.
        /// </summary>
        public static string PeopleCountingCapacityCount {
            get {
                return ResourceManager.GetString("PeopleCountingCapacityCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор заполненности помещения выключен.
        /// </summary>
        public static string PeopleCountingCapacityDetectOff {
            get {
                return ResourceManager.GetString("PeopleCountingCapacityDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор заполненности помещения сработал.
        /// </summary>
        public static string PeopleCountingCapacityDetectOn {
            get {
                return ResourceManager.GetString("PeopleCountingCapacityDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вошло людей: {0}.
        /// </summary>
        public static string PeopleCountingInCount {
            get {
                return ResourceManager.GetString("PeopleCountingInCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор входа людей выключен.
        /// </summary>
        public static string PeopleCountingInDetectOff {
            get {
                return ResourceManager.GetString("PeopleCountingInDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор входа людей сработал.
        /// </summary>
        public static string PeopleCountingInDetectOn {
            get {
                return ResourceManager.GetString("PeopleCountingInDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вышло людей: {0}.
        /// </summary>
        public static string PeopleCountingOutCount {
            get {
                return ResourceManager.GetString("PeopleCountingOutCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор выхода людей выключен.
        /// </summary>
        public static string PeopleCountingOutDetectOff {
            get {
                return ResourceManager.GetString("PeopleCountingOutDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор выхода людей сработал.
        /// </summary>
        public static string PeopleCountingOutDetectOn {
            get {
                return ResourceManager.GetString("PeopleCountingOutDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Всего прошло людей: {0}.
        /// </summary>
        public static string PeopleCountingSumCount {
            get {
                return ResourceManager.GetString("PeopleCountingSumCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор подсчета людей выключен.
        /// </summary>
        public static string PeopleCountingSumDetectOff {
            get {
                return ResourceManager.GetString("PeopleCountingSumDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор подсчета людей сработал.
        /// </summary>
        public static string PeopleCountingSumDetectOn {
            get {
                return ResourceManager.GetString("PeopleCountingSumDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор входа в область выключен.
        /// </summary>
        public static string RegionEntranceDetectOff {
            get {
                return ResourceManager.GetString("RegionEntranceDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор входа в область сработал.
        /// </summary>
        public static string RegionEntranceDetectOn {
            get {
                return ResourceManager.GetString("RegionEntranceDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор выхода из области выключен.
        /// </summary>
        public static string RegionExitDetectOff {
            get {
                return ResourceManager.GetString("RegionExitDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор выхода из области сработал.
        /// </summary>
        public static string RegionExitDetectOn {
            get {
                return ResourceManager.GetString("RegionExitDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тревожный вход выключен.
        /// </summary>
        public static string SensorAlarmOff {
            get {
                return ResourceManager.GetString("SensorAlarmOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сработал тревожный вход.
        /// </summary>
        public static string SensorAlarmOn {
            get {
                return ResourceManager.GetString("SensorAlarmOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор саботажа выключен.
        /// </summary>
        public static string TamperDetectOff {
            get {
                return ResourceManager.GetString("TamperDetectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор саботажа сработал.
        /// </summary>
        public static string TamperDetectOn {
            get {
                return ResourceManager.GetString("TamperDetectOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура {0}.
        /// </summary>
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестный человек.
        /// </summary>
        public static string UnidentifiedPerson {
            get {
                return ResourceManager.GetString("UnidentifiedPerson", resourceCulture);
            }
        }
    }
}
