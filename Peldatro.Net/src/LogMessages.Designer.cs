namespace Peldatro.Net {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перезапустите VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Net.LogMessages", typeof(LogMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Отмена внешнего запроса в очереди..
        /// </summary>
        public static string DReq_CancellingOuterRequest {
            get {
                return ResourceManager.GetString("DReq_CancellingOuterRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пришла команда Отмена для внешнего запроса..
        /// </summary>
        public static string DReq_CommandToCancelOuterRequest {
            get {
                return ResourceManager.GetString("DReq_CommandToCancelOuterRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пришла команда Принудительной отмены для внешнего запроса.
        ///Совместно с пришедшей командой «Команд...
        /// </summary>
        public static string DReq_CommandToForciblyCancelOuterRequest {
            get {
                return ResourceManager.GetString("DReq_CommandToForciblyCancelOuterRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пришла команда Запуск внешнего запроса..
        /// </summary>
        public static string DReq_CommandToRunOuterRequest {
            get {
                return ResourceManager.GetString("DReq_CommandToRunOuterRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создается новый объект DirectClientRequest..
        /// </summary>
        public static string DReq_CreatingNewRequestObject {
            get {
                return ResourceManager.GetString("DReq_CreatingNewRequestObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск внутреннего запроса задерживается на.
        /// </summary>
        public static string DReq_DelayBeforeStartingInnerRequest {
            get {
                return ResourceManager.GetString("DReq_DelayBeforeStartingInnerRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаляется объект DirectClientRequest..
        /// </summary>
        public static string DReq_DeletingRequestObject {
            get {
                return ResourceManager.GetString("DReq_DeletingRequestObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос уже существует, получен объект DirectClientRequest из словаря запросов, объект в словаре был создан.
        /// </summary>
        public static string DReq_GettingExistentRequestObject {
            get {
                return ResourceManager.GetString("DReq_GettingExistentRequestObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменилось состояние внутреннего запроса.
        /// </summary>
        public static string DReq_InnerRequestStatusChanged {
            get {
                return ResourceManager.GetString("DReq_InnerRequestStatusChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешний запрос завершился..
        /// </summary>
        public static string DReq_OuterRequestCompleted {
            get {
                return ResourceManager.GetString("DReq_OuterRequestCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получены данные:
        ///{0}.
        /// </summary>
        public static string DReq_ReceivedData {
            get {
                return ResourceManager.GetString("DReq_ReceivedData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен блок данных:
        ///{0}.
        /// </summary>
        public static string DReq_ReceivedDataBlock {
            get {
                return ResourceManager.GetString("DReq_ReceivedDataBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаляется объект DirectClientRequest из словаря запросов, ресурсы объекта освобождаются..
        /// </summary>
        public static string DReq_ReleasingRequestObject {
            get {
                return ResourceManager.GetString("DReq_ReleasingRequestObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправляются данные:
        ///{0}.
        /// </summary>
        public static string DReq_SendingData {
            get {
                return ResourceManager.GetString("DReq_SendingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск внешнего запроса..
        /// </summary>
        public static string DReq_StartingOuterRequest {
            get {
                return ResourceManager.GetString("DReq_StartingOuterRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Работа внешнего запроса завершена (RequestState==RequestState.TaskCompleted)..
        /// </summary>
        public static string DReq_TaskCompleted {
            get {
                return ResourceManager.GetString("DReq_TaskCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос добавлен в очередь {0}. Сейчас в очереди {1} запросов.
        /// </summary>
        public static string Log_AddedRequestToQueue {
            get {
                return ResourceManager.GetString("Log_AddedRequestToQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавлен TCP-слушатель {0} на хосте {1}.
        /// </summary>
        public static string Log_AddTCPListener {
            get {
                return ResourceManager.GetString("Log_AddTCPListener", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавлен UDP-слушатель запросов {0} на хосте {1}.
        /// </summary>
        public static string Log_AddUDPHostListener {
            get {
                return ResourceManager.GetString("Log_AddUDPHostListener", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавлен UDP-слушатель запросов {0}.
        /// </summary>
        public static string Log_AddUDPListener {
            get {
                return ResourceManager.GetString("Log_AddUDPListener", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Восстановлено клиентское соединение для запроса {3}:
        ///Конечная точка: {0}
        ///Порт: {1}
        ///Адрес: {2}..
        /// </summary>
        public static string Log_ClientConnectionRestored {
            get {
                return ResourceManager.GetString("Log_ClientConnectionRestored", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из буфера {2} для пользователя {1} похищает {3} байт для записи. Недоступно {0} байт для чтения. Доступно {4} байт свободного места в буфере.
        /// </summary>
        public static string Log_FillBuffer {
            get {
                return ResourceManager.GetString("Log_FillBuffer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Высвобождается {0} байт в буфере {2} для пользователя {1}. Доступно {3} байт для чтения..
        /// </summary>
        public static string Log_FreeBuffer {
            get {
                return ResourceManager.GetString("Log_FreeBuffer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибки отправки запросов: {0} для {1}. Откат.
        /// </summary>
        public static string Log_GetUdpPortErrorStatistic {
            get {
                return ResourceManager.GetString("Log_GetUdpPortErrorStatistic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В буфере {0} недостаточно места для записи {1} байт для пользователя {2}. Доступно {3} байт свободного места.
        /// </summary>
        public static string Log_InBufferIsNoSpaceForWriting {
            get {
                return ResourceManager.GetString("Log_InBufferIsNoSpaceForWriting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из буфера {1} пользователя {0} хотят прочитать байтов {2}. Доступно для чтения {3}. Возможно потоки выставлены неверно..
        /// </summary>
        public static string Log_NoDataAvailableForReading {
            get {
                return ResourceManager.GetString("Log_NoDataAvailableForReading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Освобожден неработающий порт.
        ///Порт {0}..
        /// </summary>
        public static string Log_ReleaseNonBusyPort {
            get {
                return ResourceManager.GetString("Log_ReleaseNonBusyPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последовательность ошибок отправки пакетов {2} на {4} исправлена ​уменьшением минимального интервала между отправляемыми пакетами с {0} до {1}..
        /// </summary>
        public static string Log_SendPacketToRecipientErrorsSequenceFixed {
            get {
                return ResourceManager.GetString("Log_SendPacketToRecipientErrorsSequenceFixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установлен флаг потери соединения для запроса {3} :
        ///Конечная точка: {0}
        ///Порт: {1}
        ///Адрес: {2}..
        /// </summary>
        public static string Log_SetClientConnectionLost {
            get {
                return ResourceManager.GetString("Log_SetClientConnectionLost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получено TCP-соединение от {0}.
        /// </summary>
        public static string Log_TcpConnectionReceived {
            get {
                return ResourceManager.GetString("Log_TcpConnectionReceived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен UDP-запрос от {0}.
        /// </summary>
        public static string Log_UdpRequestReceived {
            get {
                return ResourceManager.GetString("Log_UdpRequestReceived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер сегментов пользователя {1} в буфере {2} = {0}..
        /// </summary>
        public static string Log_UsedChunksList {
            get {
                return ResourceManager.GetString("Log_UsedChunksList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправляется запрос:
        ///{0}.
        /// </summary>
        public static string SendingRequest {
            get {
                return ResourceManager.GetString("SendingRequest", resourceCulture);
            }
        }
    }
}
