namespace Peldatro.Net {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///  Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Net.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при получении в слушателе {0} подключения от получателя, который хочет, чтобы удаленный клиент установил TCP-соединение.
        /// </summary>
        internal static string AcceptConnectionByRecipientException {
            get {
                return ResourceManager.GetString("AcceptConnectionByRecipientException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при обработке запроса на подключение к клиенту {0} слушателя с IP-адресом {1}.
        /// </summary>
        internal static string AcceptProcessingException {
            get {
                return ResourceManager.GetString("AcceptProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аргумент {0}={1} выходит за пределы допустимого диапазона {2}-{3}..
        /// </summary>
        internal static string ArgumentOutOfRange {
            get {
                return ResourceManager.GetString("ArgumentOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось запустить асинхронное возобновление установки подключения перед конечной точкой {0}..
        /// </summary>
        internal static string AsyncAcceptStartException {
            get {
                return ResourceManager.GetString("AsyncAcceptStartException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось передать событие Exception на подписку для клиентской конечной точки {0}..
        /// </summary>
        internal static string AsyncExceptionReceivedSubscriberException {
            get {
                return ResourceManager.GetString("AsyncExceptionReceivedSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось начать асинхронное возобновление получения запроса {0}..
        /// </summary>
        internal static string AsyncReceiveStartException {
            get {
                return ResourceManager.GetString("AsyncReceiveStartException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось передать событие RequestReceived в подписку для клиентской конечной точки {0}..
        /// </summary>
        internal static string AsyncRequestReceivedSubscriberException {
            get {
                return ResourceManager.GetString("AsyncRequestReceivedSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно возобновить отправку сообщений перед конечной точкой {0}..
        /// </summary>
        internal static string AsyncSendStartException {
            get {
                return ResourceManager.GetString("AsyncSendStartException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер буферизируемых данных {0} превысил допустимое значение..
        /// </summary>
        internal static string BufferOverflowException {
            get {
                return ResourceManager.GetString("BufferOverflowException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при отправке сообщения клиенту {0}.
        /// </summary>
        internal static string ClientMessageSendException {
            get {
                return ResourceManager.GetString("ClientMessageSendException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет подключения к серверу с адресом {0} для получения живого потока..
        /// </summary>
        internal static string ConnectionNotExistsException {
            get {
                return ResourceManager.GetString("ConnectionNotExistsException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке уведомить об ошибке в компоненте {0}.
        /// </summary>
        internal static string FatalErrorReportingException {
            get {
                return ResourceManager.GetString("FatalErrorReportingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке получения свободного порта из заданного интервала портов.
        /// </summary>
        internal static string GetFreePortException {
            get {
                return ResourceManager.GetString("GetFreePortException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут ожидания освобождения порта списка занятых портов. Количество портов в списке занятых: {0}..
        /// </summary>
        internal static string GetFreePortTimeoutException {
            get {
                return ResourceManager.GetString("GetFreePortTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неуспешный запрос внешнего IP-адреса машины..
        /// </summary>
        internal static string GetMyIPException {
            get {
                return ResourceManager.GetString("GetMyIPException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось определить сетевой интерфейс с IP-адресом {0}.
        /// </summary>
        internal static string GetNetworkInterfaceException {
            get {
                return ResourceManager.GetString("GetNetworkInterfaceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неуспешный код состояния для запроса внешнего IP-адреса {0} с текстом ошибки: {1}.
        /// </summary>
        internal static string InvalidStatusCodeRequestMyIPException {
            get {
                return ResourceManager.GetString("InvalidStatusCodeRequestMyIPException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер буферезируемого сообщения {0} превысил все допустимые пределы..
        /// </summary>
        internal static string MessageBufferingException {
            get {
                return ResourceManager.GetString("MessageBufferingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке отправить множество пинг-путов на IP-адрес {0}.
        /// </summary>
        internal static string MultiplePingSendException {
            get {
                return ResourceManager.GetString("MultiplePingSendException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет свободного порта из заданного интервала портов.
        /// </summary>
        internal static string NotFreePortException {
            get {
                return ResourceManager.GetString("NotFreePortException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В результате попытки создания объекта класса {0} превышено ограничение по количеству {1}..
        /// </summary>
        internal static string ObjectNumberLimitException {
            get {
                return ResourceManager.GetString("ObjectNumberLimitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при получении данных..
        /// </summary>
        internal static string ReceiveDataException {
            get {
                return ResourceManager.GetString("ReceiveDataException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время попытки получить данные от сервера с адресом {0}:{1} произошла ошибка.
        /// </summary>
        internal static string ReceiveMessageFromSocketException {
            get {
                return ResourceManager.GetString("ReceiveMessageFromSocketException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при обработке данных..
        /// </summary>
        internal static string ReceiveMessageProcessingException {
            get {
                return ResourceManager.GetString("ReceiveMessageProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут освобождения порта из списка занятых портов. Количество портов в списке занятых: {0}.
        /// </summary>
        internal static string ReleasePortTimeoutException {
            get {
                return ResourceManager.GetString("ReleasePortTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Код состояния {0} для запроса {1} отличается от {2} (HttpStatusCode.Unauthorized), что означает неверную пару логин/пароль..
        /// </summary>
        internal static string RequestAuthErrorException {
            get {
                return ResourceManager.GetString("RequestAuthErrorException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось сгенерировать и отправить данные запроса {0} (некорректный формат данных)..
        /// </summary>
        internal static string RequestDataWrongFormatException {
            get {
                return ResourceManager.GetString("RequestDataWrongFormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не вышла попытка отправки запроса {0}  (ошибка сетевого исполнения)..
        /// </summary>
        internal static string RequestNetworkErrorException {
            get {
                return ResourceManager.GetString("RequestNetworkErrorException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос {0} потерпел неудачу по прочине: {1} (ошибка протокола)..
        /// </summary>
        internal static string RequestProtocolErrorException {
            get {
                return ResourceManager.GetString("RequestProtocolErrorException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Превышен размер буфера отправки {0}.
        /// </summary>
        internal static string SendBufferOverflow {
            get {
                return ResourceManager.GetString("SendBufferOverflow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке отправки данных.
        /// </summary>
        internal static string SendDataException {
            get {
                return ResourceManager.GetString("SendDataException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут отправки буферезированного сообщения..
        /// </summary>
        internal static string SendFromBufferTimeoutException {
            get {
                return ResourceManager.GetString("SendFromBufferTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка во время обработки сообщения для отправки..
        /// </summary>
        internal static string SendMessageProcessingException {
            get {
                return ResourceManager.GetString("SendMessageProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время попытки отправки данных серверу с адресом {0}:{1} произошла ошибка.
        /// </summary>
        internal static string SendMessageToSocketException {
            get {
                return ResourceManager.GetString("SendMessageToSocketException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при получении в слушателе {0} входящего пакета от исходящего объекта, требующего установить TCP-соединения с удаленным клиентом..
        /// </summary>
        internal static string SendPacketToRecipientException {
            get {
                return ResourceManager.GetString("SendPacketToRecipientException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не вышла попытка отправки запроса {0} из-за ошибки протокола.
        /// </summary>
        internal static string SendRequestException {
            get {
                return ResourceManager.GetString("SendRequestException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время попытки получить данные для живого потока от сервера с адресом {0} произошло неожиданное завершение соединения..
        /// </summary>
        internal static string ServerUnexpectedlyClosedConnectionException {
            get {
                return ResourceManager.GetString("ServerUnexpectedlyClosedConnectionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при создании TcpListener с IP интерфейсом {0}..
        /// </summary>
        internal static string TcpListenerCreateException {
            get {
                return ResourceManager.GetString("TcpListenerCreateException", resourceCulture);
            }
        }
    }
}
