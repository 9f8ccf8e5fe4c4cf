namespace RenveBex {



/// <summary>
///   Класс ресурса со строгим типом для поиска локализованных строк и прочего.
/// </summary>
// Этот класс был автоматически создан с помощью StronglyTypedResourceBuilder
// с помощью такого средства, как ResGen или Visual Studio.
// Для добавления или удаления члена измените файл .ResX, а затем перезапустите ResGen
// с параметром /str или перестройте свой проект VS.
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
public class MainAppMessages {
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal MainAppMessages() {
    }

    /// <summary>
    ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenveBex.MainAppMessages", typeof(MainAppMessages).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    ///   Переопределяет свойство CurrentUICulture текущего потока для всех
    ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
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
    ///   Ищет локализованную строку, похожую на Действительно удалить это действие?.
    /// </summary>
    public static string AcceptRemoveActionMessage {
        get {
            return ResourceManager.GetString("AcceptRemoveActionMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Добавить новую вкладку.
    /// </summary>
    public static string AddNewGroup {
        get {
            return ResourceManager.GetString("AddNewGroup", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Внимание.
    /// </summary>
    public static string Attention {
        get {
            return ResourceManager.GetString("Attention", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Автон
    /// фокус.
    /// </summary>
    public static string AutoFocusMenuItem {
        get {
            return ResourceManager.GetString("AutoFocusMenuItem", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Автопросмотр.
    /// </summary>
    public static string AutoScanToolTip {
        get {
            return ResourceManager.GetString("AutoScanToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выключить аудио.
    /// </summary>
    public static string btAudioOffToolTip {
        get {
            return ResourceManager.GetString("btAudioOffToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Включить аудио.
    /// </summary>
    public static string btAudioOnToolTip {
        get {
            return ResourceManager.GetString("btAudioOnToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Фокус.
    /// </summary>
    public static string btFocusToolTip {
        get {
            return ResourceManager.GetString("btFocusToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на В начало.
    /// </summary>
    public static string btHomeToolTip {
        get {
            return ResourceManager.GetString("btHomeToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выключить голос.
    /// </summary>
    public static string btOutAudioToggleToolTip {
        get {
            return ResourceManager.GetString("btOutAudioToggleToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Включить голос.
    /// </summary>
    public static string btOutAudioToolTip {
        get {
            return ResourceManager.GetString("btOutAudioToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Проиграть звук.
    /// </summary>
    public static string btPlayerStartToolTip {
        get {
            return ResourceManager.GetString("btPlayerStartToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Позиционирование.
    /// </summary>
    public static string btPositionToolTip {
        get {
            return ResourceManager.GetString("btPositionToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Настройки пресетов.
    /// </summary>
    public static string btPresetSetupToolTip {
        get {
            return ResourceManager.GetString("btPresetSetupToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Включить дворник.
    /// </summary>
    public static string btPTZBrushOnToolTip {
        get {
            return ResourceManager.GetString("btPTZBrushOnToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Включить подсветку.
    /// </summary>
    public static string btPTZlampOnToolTip {
        get {
            return ResourceManager.GetString("btPTZlampOnToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Запустить групповой тур.
    /// </summary>
    public static string btStartGroupTourToolTip {
        get {
            return ResourceManager.GetString("btStartGroupTourToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Запустить тур.
    /// </summary>
    public static string btStartTourToolTip {
        get {
            return ResourceManager.GetString("btStartTourToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Вкл омыватель.
    /// </summary>
    public static string btStartWasherToolTip {
        get {
            return ResourceManager.GetString("btStartWasherToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Открыть шлагбаум.
    /// </summary>
    public static string bttnOpenDoorToolTip {
        get {
            return ResourceManager.GetString("bttnOpenDoorToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Отдалить.
    /// </summary>
    public static string btZoomMinusToolTip {
        get {
            return ResourceManager.GetString("btZoomMinusToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Приблизить.
    /// </summary>
    public static string btZoomPlusToolTip {
        get {
            return ResourceManager.GetString("btZoomPlusToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Видео.
    /// </summary>
    public static string Zenrorel {
        get {
            return ResourceManager.GetString("Zenrorel", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Не удалось сохранить пользовательские надписи..
    /// </summary>
    public static string CantSaveOSDCaptions {
        get {
            return ResourceManager.GetString("CantSaveOSDCaptions", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Изменение разрешения приведет к перезагрузке камер. После этого камера может быть недоступна в течение 30 - 60 сек. Продолжить? .
    /// </summary>
    public static string ChangeResolutionMessage {
        get {
            return ResourceManager.GetString("ChangeResolutionMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Канал.
    /// </summary>
    public static string ChannelOv {
        get {
            return ResourceManager.GetString("ChannelOv", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Подключение к устройству.
    /// </summary>
    public static string ConnectingToDevice {
        get {
            return ResourceManager.GetString("ConnectingToDevice", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Действие выполняется.
    /// </summary>
    public static string CopyFileException {
        get {
            return ResourceManager.GetString("CopyFileException", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Вложения событий в кодировке BASE64.
    /// </summary>
    public static string DataStoredFolderDescription {
        get {
            return ResourceManager.GetString("DataStoredFolderDescription", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Удалить вкладку {0}?.
    /// </summary>
    public static string DeleteGroupQuestion {
        get {
            return ResourceManager.GetString("DeleteGroupQuestion", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Не выбрана директория.
    /// </summary>
    public static string EmptyPathError {
        get {
            return ResourceManager.GetString("EmptyPathError", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Введите данные.
    /// </summary>
    public static string EnterData {
        get {
            return ResourceManager.GetString("EnterData", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Ошибка.
    /// </summary>
    public static string Error {
        get {
            return ResourceManager.GetString("Error", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Добавить событие.
    /// </summary>
    public static string EventAddToolTip {
        get {
            return ResourceManager.GetString("EventAddToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Редактировать событие.
    /// </summary>
    public static string EventEditToolTip {
        get {
            return ResourceManager.GetString("EventEditToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Настройки событий.
    /// </summary>
    public static string EventOptionsToolTip {
        get {
            return ResourceManager.GetString("EventOptionsToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Удалить событие.
    /// </summary>
    public static string EventRemoveToolTip {
        get {
            return ResourceManager.GetString("EventRemoveToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на События.
    /// </summary>
    public static string EventsToolTip {
        get {
            return ResourceManager.GetString("EventsToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Тест.
    /// </summary>
    public static string EventTestToolTip {
        get {
            return ResourceManager.GetString("EventTestToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Превышен максимальный номер графы. Количество столбцов не может быть больше чем количество графов..
    /// </summary>
    public static string ExceedingChannelNumber {
        get {
            return ResourceManager.GetString("ExceedingChannelNumber", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выйти из программы?.
    /// </summary>
    public static string ExitConfirm {
        get {
            return ResourceManager.GetString("ExitConfirm", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выйти из программы.
    /// </summary>
    public static string ExitToolTip {
        get {
            return ResourceManager.GetString("ExitToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выбранный файл не существует..
    /// </summary>
    public static string FileNotExistError {
        get {
            return ResourceManager.GetString("FileNotExistError", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Фокус-
    ///.
    /// </summary>
    public static string FocusMinusMenuItem {
        get {
            return ResourceManager.GetString("FocusMinusMenuItem", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Фокус+
    ///.
    /// </summary>
    public static string FocusPlusMenuItem {
        get {
            return ResourceManager.GetString("FocusPlusMenuItem", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на На весь экран.
    /// </summary>
    public static string FullScreenToolTip {
        get {
            return ResourceManager.GetString("FullScreenToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Во весь экран.
    /// </summary>
    public static string ImageScalingModeDefenition {
        get {
            return ResourceManager.GetString("ImageScalingModeDefenition", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Надпись содержит недопустимый символ ']' .
    /// </summary>
    public static string IncorrectChar {
        get {
            return ResourceManager.GetString("IncorrectChar", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Надпись содержит недопустимый символ ']' и  '&lt;' .
    /// </summary>
    public static string IncorrectChar2 {
        get {
            return ResourceManager.GetString("IncorrectChar2", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Информация.
    /// </summary>
    public static string Info {
        get {
            return ResourceManager.GetString("Info", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Введены корректные данные..
    /// </summary>
    public static string InputError {
        get {
            return ResourceManager.GetString("InputError", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Данная горячая клавиша зарезервирована системой, пожалуйста, выберите другую.
    /// </summary>
    public static string IsHotkeyReserved {
        get {
            return ResourceManager.GetString("IsHotkeyReserved", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Кто там?.
    /// </summary>
    public static string KtoTam {
        get {
            return ResourceManager.GetString("KtoTam", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Журнал событий.
    /// </summary>
    public static string LogToolTip {
        get {
            return ResourceManager.GetString("LogToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Максимальный номер графы {0}.
    /// </summary>
    public static string MaxChanel {
        get {
            return ResourceManager.GetString("MaxChanel", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на В системный трей.
    /// </summary>
    public static string MinToolTip {
        get {
            return ResourceManager.GetString("MinToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Мониторинг.
    /// </summary>
    public static string Monitor {
        get {
            return ResourceManager.GetString("Monitor", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Монитор.
    /// </summary>
    public static string Monitor1 {
        get {
            return ResourceManager.GetString("Monitor1", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Камера  не поддерживает работу с облачным архивом.
    /// </summary>
    public static string Msg_CloudNotSupported {
        get {
            return ResourceManager.GetString("Msg_CloudNotSupported", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Вкладка не выбрана.
    /// </summary>
    public static string NoGroupSelected {
        get {
            return ResourceManager.GetString("NoGroupSelected", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Камера не выбрана.
    /// </summary>
    public static string NoMonitorSelected {
        get {
            return ResourceManager.GetString("NoMonitorSelected", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Переключить мобильное приложение в режим «В фоне» можно по двойному клику на иконке приложения в системном трее.
    /// </summary>
    public static string NoticeWindowSwitchToPopupWindow {
        get {
            return ResourceManager.GetString("NoticeWindowSwitchToPopupWindow", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выключить.
    /// </summary>
    public static string OptionsDisable {
        get {
            return ResourceManager.GetString("OptionsDisable", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Настройки.
    /// </summary>
    public static string OptionsToolTip {
        get {
            return ResourceManager.GetString("OptionsToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Символ ‘{0}’ является недопустимым для текущего устройства. Для записи на устройство данный символ будет пропущен, для сохранения его в программе – замените на другой символ.
    /// </summary>
    public static string OSDRestrictChar {
        get {
            return ResourceManager.GetString("OSDRestrictChar", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Каждый вводимый символ должен отображаться на устройстве. Проверьте это при помощи виджетов наложений для всех разрешений в настройках камеры или сконфигурируйте справочник надписей. Если все вводимые символы поддерживаются, проверьте правильность подключения  писема или перезапустите программу.
    /// </summary>
    public static string OSDRule {
        get {
            return ResourceManager.GetString("OSDRule", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Пользовательские надписи сохранены успешно..
    /// </summary>
    public static string OSDSaveSuccess {
        get {
            return ResourceManager.GetString("OSDSaveSuccess", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Аппаратный.
    /// </summary>
    public static string ProtocolFlowHardware {
        get {
            return ResourceManager.GetString("ProtocolFlowHardware", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Нет.
    /// </summary>
    public static string ProtocolFlowNone {
        get {
            return ResourceManager.GetString("ProtocolFlowNone", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Программный.
    /// </summary>
    public static string ProtocolFlowSowtware {
        get {
            return ResourceManager.GetString("ProtocolFlowSowtware", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Четный.
    /// </summary>
    public static string ProtocolParityEven {
        get {
            return ResourceManager.GetString("ProtocolParityEven", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Метка.
    /// </summary>
    public static string ProtocolParityMark {
        get {
            return ResourceManager.GetString("ProtocolParityMark", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Нет.
    /// </summary>
    public static string ProtocolParityNone {
        get {
            return ResourceManager.GetString("ProtocolParityNone", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Нечетный.
    /// </summary>
    public static string ProtocolParityOdd {
        get {
            return ResourceManager.GetString("ProtocolParityOdd", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Пробел.
    /// </summary>
    public static string ProtocolParitySpace {
        get {
            return ResourceManager.GetString("ProtocolParitySpace", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Ошибка загрузки протокола.
    /// </summary>
    public static string ProtocolUploadError {
        get {
            return ResourceManager.GetString("ProtocolUploadError", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Пректолы загружаются.
    /// </summary>
    public static string ProtocolUploadingMessage {
        get {
            return ResourceManager.GetString("ProtocolUploadingMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Протоколы успешно обновлены.
    /// </summary>
    public static string ProtocolUploadSuccess {
        get {
            return ResourceManager.GetString("ProtocolUploadSuccess", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Направить камеру вниз
    ///.
    /// </summary>
    public static string PTZDownToolTip {
        get {
            return ResourceManager.GetString("PTZDownToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Направить камеру влево
    ///.
    /// </summary>
    public static string PTZLeftToolTip {
        get {
            return ResourceManager.GetString("PTZLeftToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Направить камеру вправо
    ///.
    /// </summary>
    public static string PTZRightToolTip {
        get {
            return ResourceManager.GetString("PTZRightToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Настройки успешно записаны..
    /// </summary>
    public static string PTZSettingsSaveSuccess {
        get {
            return ResourceManager.GetString("PTZSettingsSaveSuccess", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выставить скорость вращения
    ///.
    /// </summary>
    public static string PTZSpeedToolTip {
        get {
            return ResourceManager.GetString("PTZSpeedToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Направить камеру вверх
    ///.
    /// </summary>
    public static string PTZUpToolTip {
        get {
            return ResourceManager.GetString("PTZUpToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Максимальный номер графы {0}. Количество выбранных графов нельзя сокращать. Хотите продолжить?.
    /// </summary>
    public static string ReduceChanel {
        get {
            return ResourceManager.GetString("ReduceChanel", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Режим защиты.
    /// </summary>
    public static string SecureToolTip {
        get {
            return ResourceManager.GetString("SecureToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Для камеры {1} в вид добавлен монитор {0}. Применить изменения немедленно?.
    /// </summary>
    public static string SelectedCameraChangedMessage {
        get {
            return ResourceManager.GetString("SelectedCameraChangedMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Функция недоступна. Настройки доступны только в режиме живой картинки..
    /// </summary>
    public static string SettingsAvailabilityMessage {
        get {
            return ResourceManager.GetString("SettingsAvailabilityMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Старт тактового тура.
    /// </summary>
    public static string StartDefaultTourMenuItem {
        get {
            return ResourceManager.GetString("StartDefaultTourMenuItem", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Старт.
    /// </summary>
    public static string StartTourMenuItem {
        get {
            return ResourceManager.GetString("StartTourMenuItem", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выбрать сетку монитора.
    /// </summary>
    public static string UserGridToolTip {
        get {
            return ResourceManager.GetString("UserGridToolTip", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Вид {0} успешно загружен..
    /// </summary>
    public static string UserViewOk {
        get {
            return ResourceManager.GetString("UserViewOk", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Вид камер не сформирован..
    /// </summary>
    public static string ViewNotBuilt {
        get {
            return ResourceManager.GetString("ViewNotBuilt", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Внимание.
    /// </summary>
    public static string Warning {
        get {
            return ResourceManager.GetString("Warning", resourceCulture);
        }
    }
}
}
