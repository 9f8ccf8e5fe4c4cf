namespace Peldatro.DeviceStreamReceptionInterface {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан диспетчером StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.DeviceStreamReceptionInterface.Messages", typeof(Messages).Assembly);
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
        ///   Ища только одну строку, указанную на мониторинг сигналов тревоги.
        /// </summary>
        internal static string AlarmMonitoring {
            get {
                return ResourceManager.GetString("AlarmMonitoring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по конечному времени мониторинга сигналов тревоги.
        /// </summary>
        internal static string AlarmMonitoringEndTime {
            get {
                return ResourceManager.GetString("AlarmMonitoringEndTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную в апартаменте.
        /// </summary>
        internal static string Apartment {
            get {
                return ResourceManager.GetString("Apartment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по номеру квартиры.
        /// </summary>
        internal static string ApartmentNumber {
            get {
                return ResourceManager.GetString("ApartmentNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на максимальное количество апартаментов.
        /// </summary>
        internal static string ApartmentsMaxNumber {
            get {
                return ResourceManager.GetString("ApartmentsMaxNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на ApartmentsOptions.
        /// </summary>
        internal static string ApartmentsOptions {
            get {
                return ResourceManager.GetString("ApartmentsOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по аудиобитрату.
        /// </summary>
        internal static string AudioBitrate {
            get {
                return ResourceManager.GetString("AudioBitrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по аудиоканалам.
        /// </summary>
        internal static string AudioChannels {
            get {
                return ResourceManager.GetString("AudioChannels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на аудиоотключен.
        /// </summary>
        internal static string AudioDisabled {
            get {
                return ResourceManager.GetString("AudioDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на аудиофомат.
        /// </summary>
        internal static string AudioFormat {
            get {
                return ResourceManager.GetString("AudioFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по усилению входа AUIDIO.
        /// </summary>
        internal static string AudioInputGain {
            get {
                return ResourceManager.GetString("AudioInputGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на аудиовыходе.
        /// </summary>
        internal static string AudioOutputGain {
            get {
                return ResourceManager.GetString("AudioOutputGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по аудиосэмпелам.
        /// </summary>
        internal static string AudioSamplesPerSec {
            get {
                return ResourceManager.GetString("AudioSamplesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по битривке.
        /// </summary>
        internal static string Bitrate {
            get {
                return ResourceManager.GetString("Bitrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на ограниче битриба.
        /// </summary>
        internal static string BitrateLimit {
            get {
                return ResourceManager.GetString("BitrateLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на закрытый выходной контакт.
        /// </summary>
        internal static string ClosedOutputContact {
            get {
                return ResourceManager.GetString("ClosedOutputContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по возможности устройства.
        /// </summary>
        internal static string DeviceCapabilities {
            get {
                return ResourceManager.GetString("DeviceCapabilities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по типу команды устройства.
        /// </summary>
        internal static string DeviceCommandType {
            get {
                return ResourceManager.GetString("DeviceCommandType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на модель устройства.
        /// </summary>
        internal static string DeviceModel {
            get {
                return ResourceManager.GetString("DeviceModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на команду отключения.
        /// </summary>
        internal static string DisconnectCommand {
            get {
                return ResourceManager.GetString("DisconnectCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на HTTP -контенку действия события.
        /// </summary>
        internal static string EventActionHttpContent {
            get {
                return ResourceManager.GetString("EventActionHttpContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на HTTP -микоде действия события.
        /// </summary>
        internal static string EventActionHttpMethod {
            get {
                return ResourceManager.GetString("EventActionHttpMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по Uri HTTP HTTP UDP.
        /// </summary>
        internal static string EventActionHttpUri {
            get {
                return ResourceManager.GetString("EventActionHttpUri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на интервале действия события.
        /// </summary>
        internal static string EventActionInterval {
            get {
                return ResourceManager.GetString("EventActionInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на тип действия события.
        /// </summary>
        internal static string EventActionType {
            get {
                return ResourceManager.GetString("EventActionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на байтипунию действия события.
        /// </summary>
        internal static string EventActionUdpIP {
            get {
                return ResourceManager.GetString("EventActionUdpIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по UDP -порту действия события.
        /// </summary>
        internal static string EventActionUdpPort {
            get {
                return ResourceManager.GetString("EventActionUdpPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на существующий дипазон номеров квартин.
        /// </summary>
        internal static string ExistingApartmentsNumbersRange {
            get {
                return ResourceManager.GetString("ExistingApartmentsNumbersRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по имени файла прошивки.
        /// </summary>
        internal static string FirmwareFileName {
            get {
                return ResourceManager.GetString("FirmwareFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по состоянию загрузки прошивки.
        /// </summary>
        internal static string FirmwareUploadStatus {
            get {
                return ResourceManager.GetString("FirmwareUploadStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по версии прошивки.
        /// </summary>
        internal static string FirmwareVersion {
            get {
                return ResourceManager.GetString("FirmwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по первой квартире.
        /// </summary>
        internal static string FirstApartmentNumber {
            get {
                return ResourceManager.GetString("FirstApartmentNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по фрамеру.
        /// </summary>
        internal static string Framerate {
            get {
                return ResourceManager.GetString("Framerate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на индикацию.
        /// </summary>
        internal static string Indication {
            get {
                return ResourceManager.GetString("Indication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на расписание записи ввода.
        /// </summary>
        internal static string InputRecordSchedule {
            get {
                return ResourceManager.GetString("InputRecordSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по межключевому интервалу.
        /// </summary>
        internal static string KeyInterval {
            get {
                return ResourceManager.GetString("KeyInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по номеру последней квартиры.
        /// </summary>
        internal static string LastApartmentNumber {
            get {
                return ResourceManager.GetString("LastApartmentNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на Balet the LEDS.
        /// </summary>
        internal static string LedIrLighting {
            get {
                return ResourceManager.GetString("LedIrLighting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по лицензионным пластинам.
        /// </summary>
        internal static string LicensePlates {
            get {
                return ResourceManager.GetString("LicensePlates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную в освещении.
        /// </summary>
        internal static string Lighting {
            get {
                return ResourceManager.GetString("Lighting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную для MAC.
        /// </summary>
        internal static string MAC {
            get {
                return ResourceManager.GetString("MAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на максимальном сжатии.
        /// </summary>
        internal static string MaxCompression {
            get {
                return ResourceManager.GetString("MaxCompression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на максимальный фрамерие.
        /// </summary>
        internal static string MaxFramerate {
            get {
                return ResourceManager.GetString("MaxFramerate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на минимальное сжатие.
        /// </summary>
        internal static string MinCompression {
            get {
                return ResourceManager.GetString("MinCompression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по типу ограниченного сигнала сигнала сигнала сигнала сигнала.
        /// </summary>
        internal static string NetworkStorageAlarmLimitType {
            get {
                return ResourceManager.GetString("NetworkStorageAlarmLimitType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на аварийном размере хранения сети.
        /// </summary>
        internal static string NetworkStorageAlarmSize {
            get {
                return ResourceManager.GetString("NetworkStorageAlarmSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по времени хранения аварийных каналов.
        /// </summary>
        internal static string NetworkStorageAlarmTime {
            get {
                return ResourceManager.GetString("NetworkStorageAlarmTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по типу лимита записи.
        /// </summary>
        internal static string NetworkStorageRecordLimitType {
            get {
                return ResourceManager.GetString("NetworkStorageRecordLimitType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на записанном хранении.
        /// </summary>
        internal static string NetworkStorageRecordSize {
            get {
                return ResourceManager.GetString("NetworkStorageRecordSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную для времени записи.
        /// </summary>
        internal static string NetworkStorageRecordTime {
            get {
                return ResourceManager.GetString("NetworkStorageRecordTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на новый пароль устройства.
        /// </summary>
        internal static string NewDevicePassword {
            get {
                return ResourceManager.GetString("NewDevicePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную от непочтовой конфигурации.
        /// </summary>
        internal static string NonApiConfigureEnabled {
            get {
                return ResourceManager.GetString("NonApiConfigureEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на NTP -сервере.
        /// </summary>
        internal static string NtpServer {
            get {
                return ResourceManager.GetString("NtpServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на постоянном расписании записи.
        /// </summary>
        internal static string PermanentRecordSchedule {
            get {
                return ResourceManager.GetString("PermanentRecordSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по максимальному размеру записи призыва.
        /// </summary>
        internal static string PirMaxRecordSize {
            get {
                return ResourceManager.GetString("PirMaxRecordSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по максимальному времени записи.
        /// </summary>
        internal static string PirMaxRecordTime {
            get {
                return ResourceManager.GetString("PirMaxRecordTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по записи движения.
        /// </summary>
        internal static string PirMotionRecord {
            get {
                return ResourceManager.GetString("PirMotionRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по записи Post RAX.
        /// </summary>
        internal static string PirPostRecordTime {
            get {
                return ResourceManager.GetString("PirPostRecordTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по предварительному времени записи.
        /// </summary>
        internal static string PirPreRecordTime {
            get {
                return ResourceManager.GetString("PirPreRecordTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по типу лимита призыва.
        /// </summary>
        internal static string PirRecordLimitType {
            get {
                return ResourceManager.GetString("PirRecordLimitType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по графику записи.
        /// </summary>
        internal static string PirRecordSchedule {
            get {
                return ResourceManager.GetString("PirRecordSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, приведенную в толчке.
        /// </summary>
        internal static string PushEnabled {
            get {
                return ResourceManager.GetString("PushEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по толчку, Мейри.
        /// </summary>
        internal static string PushMainUri {
            get {
                return ResourceManager.GetString("PushMainUri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на каратфол.
        /// </summary>
        internal static string RateControl {
            get {
                return ResourceManager.GetString("RateControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на команду перезагрузки.
        /// </summary>
        internal static string RebootCommand {
            get {
                return ResourceManager.GetString("RebootCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на действие потока записи.
        /// </summary>
        internal static string RecordStreamAction {
            get {
                return ResourceManager.GetString("RecordStreamAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по времени записи записи.
        /// </summary>
        internal static string RecordStreamTimeout {
            get {
                return ResourceManager.GetString("RecordStreamTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на разрешение.
        /// </summary>
        internal static string Resolution {
            get {
                return ResourceManager.GetString("Resolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по ключу RFID.
        /// </summary>
        internal static string RfidKey {
            get {
                return ResourceManager.GetString("RfidKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по ключам RFID.
        /// </summary>
        internal static string RfidKeys {
            get {
                return ResourceManager.GetString("RfidKeys", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по ключам Rfid Ciphers.
        /// </summary>
        internal static string RfidKeysCiphers {
            get {
                return ResourceManager.GetString("RfidKeysCiphers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную в поддержке защищенного режима ключей RFID.
        /// </summary>
        internal static string RfidKeysProtectedModeSupport {
            get {
                return ResourceManager.GetString("RfidKeysProtectedModeSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на снимове скриншота.
        /// </summary>
        internal static string ScreenshotStorage {
            get {
                return ResourceManager.GetString("ScreenshotStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по входу в хранилище скриншот.
        /// </summary>
        internal static string ScreenshotStorageLogin {
            get {
                return ResourceManager.GetString("ScreenshotStorageLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по пароле хранения скриншота.
        /// </summary>
        internal static string ScreenshotStoragePassword {
            get {
                return ResourceManager.GetString("ScreenshotStoragePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на сервис librotamenabled.
        /// </summary>
        internal static string ServiceKtoTamEnabled {
            get {
                return ResourceManager.GetString("ServiceKtoTamEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по учетной записи SIP.
        /// </summary>
        internal static string SipAccount {
            get {
                return ResourceManager.GetString("SipAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по времени ожидания вызова SIP.
        /// </summary>
        internal static string SipCallRetryTimeout {
            get {
                return ResourceManager.GetString("SipCallRetryTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную в SOS-опциях.
        /// </summary>
        internal static string SOSOptions {
            get {
                return ResourceManager.GetString("SOSOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по типом RFNTIMTIME.
        /// </summary>
        internal static string SupportedRfidKeysTypes {
            get {
                return ResourceManager.GetString("SupportedRfidKeysTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на произведение разговорного разговора.
        /// </summary>
        internal static string TalkInputGain {
            get {
                return ResourceManager.GetString("TalkInputGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на тайное выходе с разговорной.
        /// </summary>
        internal static string TalkOutputGain {
            get {
                return ResourceManager.GetString("TalkOutputGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по коду временного RFID.
        /// </summary>
        internal static string TempRfidRegistrationCode {
            get {
                return ResourceManager.GetString("TempRfidRegistrationCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по коду временных номеров RFID.
        /// </summary>
        internal static string TempRfidRegistrationCodes {
            get {
                return ResourceManager.GetString("TempRfidRegistrationCodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по часовому поясу.
        /// </summary>
        internal static string Timezone {
            get {
                return ResourceManager.GetString("Timezone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по UTC.
        /// </summary>
        internal static string UtcDiffering {
            get {
                return ResourceManager.GetString("UtcDiffering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по формату видео.
        /// </summary>
        internal static string VideoFormat {
            get {
                return ResourceManager.GetString("VideoFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на графике записи детектора видеоеханизма.
        /// </summary>
        internal static string VideoMotionDetectorRecordSchedule {
            get {
                return ResourceManager.GetString("VideoMotionDetectorRecordSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную в записи движения заедриого видео.
        /// </summary>
        internal static string VideoMotionRecord {
            get {
                return ResourceManager.GetString("VideoMotionRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную в веб-версии.
        /// </summary>
        internal static string WebVersion {
            get {
                return ResourceManager.GetString("WebVersion", resourceCulture);
            }
        }
    }
}
