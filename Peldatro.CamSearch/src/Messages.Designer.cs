namespace Peldatro.CamSearch {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан с помощью StronglyTypedResourceBuilder
    // класс с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.CamSearch.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Добавление найденного устройства в список..
        /// </summary>
        internal static string AddingDeviceToList {
            get {
                return ResourceManager.GetString("AddingDeviceToList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Определение списка каналов..
        /// </summary>
        internal static string ChannelListDetermination {
            get {
                return ResourceManager.GetString("ChannelListDetermination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пинг....
        /// </summary>
        internal static string ConnectButtonStateOne {
            get {
                return ResourceManager.GetString("ConnectButtonStateOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Опрос....
        /// </summary>
        internal static string ConnectButtonStateTwo {
            get {
                return ResourceManager.GetString("ConnectButtonStateTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к устройству отменено..
        /// </summary>
        internal static string ConnectToDeviceCanceled {
            get {
                return ResourceManager.GetString("ConnectToDeviceCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подключения к устройству: &apos;{0}&apos;..
        /// </summary>
        internal static string ConnectToDeviceFailed {
            get {
                return ResourceManager.GetString("ConnectToDeviceFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к устройству: &apos;{0}&apos; успешно выполнено..
        /// </summary>
        internal static string ConnectToDevicePerformed {
            get {
                return ResourceManager.GetString("ConnectToDevicePerformed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется попытка подключения к устройству: &apos;{0}&apos;..
        /// </summary>
        internal static string ConnectToDeviceTrying {
            get {
                return ResourceManager.GetString("ConnectToDeviceTrying", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к устройству: &apos;{0}&apos; не выполнено..
        /// </summary>
        internal static string ConnectToDeviceUnsuccessful {
            get {
                return ResourceManager.GetString("ConnectToDeviceUnsuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Port приема данных (от 1 до 65 535).
        /// </summary>
        internal static string DataPort {
            get {
                return ResourceManager.GetString("DataPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порт приема данных 0-65535.
        /// </summary>
        internal static string DataPortToolTip {
            get {
                return ResourceManager.GetString("DataPortToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы ввели некорректные параметры: {0}..
        /// </summary>
        internal static string EnteredIncorrectlyParams {
            get {
                return ResourceManager.GetString("EnteredIncorrectlyParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Http Port адаптера (от 1 до 65 535).
        /// </summary>
        internal static string HttpPort {
            get {
                return ResourceManager.GetString("HttpPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP.
        /// </summary>
        internal static string IP {
            get {
                return ResourceManager.GetString("IP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Это поле не может быть пустым.
        /// </summary>
        internal static string IsEmptyException {
            get {
                return ResourceManager.GetString("IsEmptyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется попытка идентификации устройства {0}.
        /// </summary>
        internal static string Log_AttemptingIdentifyDevice {
            get {
                return ResourceManager.GetString("Log_AttemptingIdentifyDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется попытка идентификации устройства {0} как {1} серии.
        /// </summary>
        internal static string Log_AttemptingIdentifyDeviceAsSeries {
            get {
                return ResourceManager.GetString("Log_AttemptingIdentifyDeviceAsSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось определить устройство {0} как {1} серию.
        /// </summary>
        internal static string Log_AttemptingIdentifyDeviceAsSeriesFailed {
            get {
                return ResourceManager.GetString("Log_AttemptingIdentifyDeviceAsSeriesFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - поиск запущен.
        /// </summary>
        internal static string Log_BeginSearch {
            get {
                return ResourceManager.GetString("Log_BeginSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - поиск запущен {1} интерфейс..
        /// </summary>
        internal static string Log_BeginSearchOnAddress {
            get {
                return ResourceManager.GetString("Log_BeginSearchOnAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавлен поисковик для прослеживания устройств между сеансами..
        /// </summary>
        internal static string Log_CreatedLostDeviceFinder {
            get {
                return ResourceManager.GetString("Log_CreatedLostDeviceFinder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка определения модели устройства [{0}]!{1}{1}{2}.
        /// </summary>
        internal static string Log_DeterminingDeviceModelError {
            get {
                return ResourceManager.GetString("Log_DeterminingDeviceModelError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка определения типа устройства [{0}]!{1}{1}{2}.
        /// </summary>
        internal static string Log_DeterminingDeviceTypeError {
            get {
                return ResourceManager.GetString("Log_DeterminingDeviceTypeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка во время определения внутренних настроек для VPN клиентов..
        /// </summary>
        internal static string Log_DeterminingVpnClientTypeError {
            get {
                return ResourceManager.GetString("Log_DeterminingVpnClientTypeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - обнаружено устройство: {1}.
        /// </summary>
        internal static string Log_DeviceFound {
            get {
                return ResourceManager.GetString("Log_DeviceFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - обнаружено устройство [{1}]: {2}.
        /// </summary>
        internal static string Log_DeviceFound2 {
            get {
                return ResourceManager.GetString("Log_DeviceFound2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - устройство [{1}] не обнаружено..
        /// </summary>
        internal static string Log_DeviceNotFound {
            get {
                return ResourceManager.GetString("Log_DeviceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - поиск завершен.
        /// </summary>
        internal static string Log_EndSearch {
            get {
                return ResourceManager.GetString("Log_EndSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - поиск завершен {1} интерфейс..
        /// </summary>
        internal static string Log_EndSearchOnAddress {
            get {
                return ResourceManager.GetString("Log_EndSearchOnAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство {0} идентифицировано как {1}.
        /// </summary>
        internal static string Log_IdentifyDevice {
            get {
                return ResourceManager.GetString("Log_IdentifyDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен некорректный ip-адрес устройства [{0}] по локальной сети..
        /// </summary>
        internal static string Log_InvalidVpnIpAddress {
            get {
                return ResourceManager.GetString("Log_InvalidVpnIpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - нет ответа.
        /// </summary>
        internal static string Log_IPPingFailure {
            get {
                return ResourceManager.GetString("Log_IPPingFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - доступен.
        /// </summary>
        internal static string Log_IPPingSuccess {
            get {
                return ResourceManager.GetString("Log_IPPingSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство [{0}] не идентифицировано как устройство Peldatro.
        /// </summary>
        internal static string Log_NotIdentifyDevice {
            get {
                return ResourceManager.GetString("Log_NotIdentifyDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получены данные от VPN-сервера.
        /// </summary>
        internal static string Log_ReceivedDataFromVpnServer {
            get {
                return ResourceManager.GetString("Log_ReceivedDataFromVpnServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не создан поиск устройства. Класс {0} не допустим к созданию.
        /// </summary>
        internal static string Log_RefuseSearcher {
            get {
                return ResourceManager.GetString("Log_RefuseSearcher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется попытка подключения к устройству: &apos;{0}&apos;, &apos;{1}&apos;, &apos;{2}&apos;, &apos;{3}&apos;.
        /// </summary>
        internal static string Log_TryConnectDeviceBegin {
            get {
                return ResourceManager.GetString("Log_TryConnectDeviceBegin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к устройству: &apos;{0}&apos;, &apos;{1}&apos;, &apos;{2}&apos;, &apos;{3}&apos; успешно завершено, камере [{4}] присвоено имя [{5}] с адресом [{6}]..
        /// </summary>
        internal static string Log_TryConnectDeviceEnd {
            get {
                return ResourceManager.GetString("Log_TryConnectDeviceEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создан собственный поиск устройства {0}.
        /// </summary>
        internal static string Log_UseOwnSearcher {
            get {
                return ResourceManager.GetString("Log_UseOwnSearcher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создан поиск устройства устройства {0} из родительского объекта.
        /// </summary>
        internal static string Log_UseParentSearcher {
            get {
                return ResourceManager.GetString("Log_UseParentSearcher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация устройства оказалась не той, которая требуется для поиска.
        /// </summary>
        internal static string Log_VpnSearchConfigFail {
            get {
                return ResourceManager.GetString("Log_VpnSearchConfigFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно выполнить проверку когда не задан логин и пароль для устройства [{0}] доустимыми правами.
        /// </summary>
        internal static string Msg_CanNotCheckedBecauseLoginPasswordRequired {
            get {
                return ResourceManager.GetString("Msg_CanNotCheckedBecauseLoginPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для &apos;{0}&apos;, &apos;{1}&apos;, &apos;{2}&apos; {3} невозможно выполнить проверку потверждения определения физических входов когда отсутствует соединение с устройством.
        /// </summary>
        internal static string Msg_CanNotCheckedBecauseNotConnectedChannels {
            get {
                return ResourceManager.GetString("Msg_CanNotCheckedBecauseNotConnectedChannels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно выполнить проверку наличия программы-драйвера когда модель устройства не определена.
        /// </summary>
        internal static string Msg_CanNotCheckedBecauseUnknownModel {
            get {
                return ResourceManager.GetString("Msg_CanNotCheckedBecauseUnknownModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо задать логин и пароль для устройства..
        /// </summary>
        internal static string Msg_LoginPasswordRequired {
            get {
                return ResourceManager.GetString("Msg_LoginPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для &apos;{0}&apos;, &apos;{1}&apos;, &apos;{2}&apos; {3} проверка подтверждения физических входов по ОТНОШЕНИЮ ИХ СОЕДЕНЕНИЯ прошла неудачно, так как каналы считанные из файла конфигурации камеры не связанны с физическими входами.
        /// </summary>
        internal static string Msg_NotConnectedChannels {
            get {
                return ResourceManager.GetString("Msg_NotConnectedChannels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбран канал.
        /// </summary>
        internal static string NoChannelSelected {
            get {
                return ResourceManager.GetString("NoChannelSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Продолжить выполнение проверки?.
        /// </summary>
        internal static string QuestionContinueChecking {
            get {
                return ResourceManager.GetString("QuestionContinueChecking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск устройств завершен, устройств не найдено.
        /// </summary>
        internal static string SearchFinishSearchForm {
            get {
                return ResourceManager.GetString("SearchFinishSearchForm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пуск.
        /// </summary>
        internal static string SearchStart {
            get {
                return ResourceManager.GetString("SearchStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идет поиск устройств в сети.
        /// </summary>
        internal static string SearchStartSearchForm {
            get {
                return ResourceManager.GetString("SearchStartSearchForm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cтоп.
        /// </summary>
        internal static string SearchStop {
            get {
                return ResourceManager.GetString("SearchStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Url.
        /// </summary>
        internal static string Url {
            get {
                return ResourceManager.GetString("Url", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание!.
        /// </summary>
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
