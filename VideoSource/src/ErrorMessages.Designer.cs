namespace VideoSource
{
    using System;

#pragma warning disable 1591

        /// <summary>
        ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
        /// </summary>
        // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
        // с помощью такого средства, как ResGen или Visual Studio.
        // Чтобы добавить или удалить член, измените файл .ResX, а затем перезапустите ResGen
        // со свойством /str или перестройте свой проект VS.
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.St"+
            "ronglyTypedResourceBuilder", "17.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        internal class ErrorMessages {
            
            private static global::System.Resources.ResourceManager resourceMan;
            
            private static global::System.Globalization.CultureInfo resourceCulture;
            
            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            internal ErrorMessages() {
            }
            
            /// <summary>
            ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager {
                get {
                    if ((resourceMan == null)) {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VideoSource.ErrorMessages", typeof(ErrorMessages).Assembly);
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
            internal static global::System.Globalization.CultureInfo Culture {
                get {
                    return resourceCulture;
                }
                set {
                    resourceCulture = value;
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на {0}.
            /// </summary>
            internal static string ApplicatinExeption {
                get {
                    return ResourceManager.GetString("ApplicatinExeption", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Не найдена директория в которую пишутся захваты картинок.
            /// </summary>
            internal static string CapturedDirectoryNotFoundException {
                get {
                    return ResourceManager.GetString("CapturedDirectoryNotFoundException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке старта асинхроного прослушивания клиента с адресом порта {1} {0}.
            /// </summary>
            internal static string ClientAcceptBeginException {
                get {
                    return ResourceManager.GetString("ClientAcceptBeginException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке получить клиента {0} с адресом порта {2} {1}.
            /// </summary>
            internal static string ClientAcceptEndException {
                get {
                    return ResourceManager.GetString("ClientAcceptEndException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Порт для приема запроса переполнен.
            /// </summary>
            internal static string ControlRequestOverlapException {
                get {
                    return ResourceManager.GetString("ControlRequestOverlapException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке разобрать запрос управления.
            /// </summary>
            internal static string ControlRequestParseException {
                get {
                    return ResourceManager.GetString("ControlRequestParseException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Не удалось обработать входящий запрос.
            /// </summary>
            internal static string ControlRequestProcessException {
                get {
                    return ResourceManager.GetString("ControlRequestProcessException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на При чтении сообщения источника возникла ошибка компонента System.Net.Sockets.
            /// </summary>
            internal static string ControlRequestSocketException {
                get {
                    return ResourceManager.GetString("ControlRequestSocketException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке получить байтовый массив для запроса управления.
            /// </summary>
            internal static string ControlRequestToByteArrayException {
                get {
                    return ResourceManager.GetString("ControlRequestToByteArrayException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке разобрать ответ управления.
            /// </summary>
            internal static string ControlResponseParseException {
                get {
                    return ResourceManager.GetString("ControlResponseParseException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке отправить ответ управления.
            /// </summary>
            internal static string ControlResponseSendException {
                get {
                    return ResourceManager.GetString("ControlResponseSendException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке получить байтовый массив для ответа управления.
            /// </summary>
            internal static string ControlResponseToByteArrayException {
                get {
                    return ResourceManager.GetString("ControlResponseToByteArrayException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при преобразовании данных.
            /// </summary>
            internal static string DataConvertException {
                get {
                    return ResourceManager.GetString("DataConvertException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Неподдерживаемая модель устройства &quot;{0}&quot;.
            /// </summary>
            internal static string DeviceModelNotSupportedException {
                get {
                    return ResourceManager.GetString("DeviceModelNotSupportedException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Не возможно осуществить операцию над уже удаленным объектом &quot;{0}&quot;.
            /// </summary>
            internal static string DisposedObjectOperationException {
                get {
                    return ResourceManager.GetString("DisposedObjectOperationException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Не задано имя инстанса источника.
            /// </summary>
            internal static string ErrorInstanceNameException {
                get {
                    return ResourceManager.GetString("ErrorInstanceNameException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке обработать возникновение события с message=&quot;{0}&quot;..
            /// </summary>
            internal static string EventRaisedProcessingException {
                get {
                    return ResourceManager.GetString("EventRaisedProcessingException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке парсинга содержимого посылки исключений.
            /// </summary>
            internal static string ExceptionContainerParseException {
                get {
                    return ResourceManager.GetString("ExceptionContainerParseException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при получения байтового массива для посылки исключений.
            /// </summary>
            internal static string ExceptionContainerToByteArrayException {
                get {
                    return ResourceManager.GetString("ExceptionContainerToByteArrayException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при разрешении хоста &quot;{0}&quot;.
            /// </summary>
            internal static string FailedGetIpByDnsException {
                get {
                    return ResourceManager.GetString("FailedGetIpByDnsException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Не найден файл &quot;{0}&quot;.
            /// </summary>
            internal static string FileMissingException {
                get {
                    return ResourceManager.GetString("FileMissingException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Не возможно открыть файл &quot;{0}&quot; на запись.
            /// </summary>
            internal static string FileOpeningException {
                get {
                    return ResourceManager.GetString("FileOpeningException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка записи файла &quot;{0}&quot;.
            /// </summary>
            internal static string FileSavingException {
                get {
                    return ResourceManager.GetString("FileSavingException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при очистке ARP-таблицы системы.
            /// </summary>
            internal static string FlushARPTableError {
                get {
                    return ResourceManager.GetString("FlushARPTableError", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Возникла ошибка при попытке получить размер свободного пространства директории &quot;{0}&quot;.
            /// </summary>
            internal static string GetFreeFolderSpaceException {
                get {
                    return ResourceManager.GetString("GetFreeFolderSpaceException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке получить список объектов съемки.
            /// </summary>
            internal static string GetListErrorException {
                get {
                    return ResourceManager.GetString("GetListErrorException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка получения mac-адреса для ip- {0} по ARP.
            /// </summary>
            internal static string GetMacByARPFailed {
                get {
                    return ResourceManager.GetString("GetMacByARPFailed", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Проблема с разрешением экрана..
            /// </summary>
            internal static string GetScreenResolutionsException {
                get {
                    return ResourceManager.GetString("GetScreenResolutionsException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на IP адрес хоста {0} задан неверно.
            /// </summary>
            internal static string HostIpIncorrectException {
                get {
                    return ResourceManager.GetString("HostIpIncorrectException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка доступа к хосту.
            /// </summary>
            internal static string HostUnreachableException {
                get {
                    return ResourceManager.GetString("HostUnreachableException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на {0}.
            /// </summary>
            internal static string InternalException {
                get {
                    return ResourceManager.GetString("InternalException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Число семофор не может превышать значение {0}.
            /// </summary>
            internal static string MaxSemaphoreCountExceedException {
                get {
                    return ResourceManager.GetString("MaxSemaphoreCountExceedException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке выделить память для &quot;{0}&quot; типа &quot;{1}&quot; байт..
            /// </summary>
            internal static string MemoryAllocationException {
                get {
                    return ResourceManager.GetString("MemoryAllocationException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Метод или операция не указывается..
            /// </summary>
            internal static string MethodOrOperationNotImplementedException {
                get {
                    return ResourceManager.GetString("MethodOrOperationNotImplementedException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Объект &quot;{0}&quot; не имеет достаточной длины буфера (расчитанной &quot;{1}&quot;, необходимо &quot;{2}&quot;).
            /// </summary>
            internal static string NotEnoughBufferLengthException {
                get {
                    return ResourceManager.GetString("NotEnoughBufferLengthException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Объект &quot;{0}&quot; не имеет достаточной длины буфера (расчитанной &quot;{1}&quot;).
            /// </summary>
            internal static string NotEnoughBufferLengthExceptionNoRequired {
                get {
                    return ResourceManager.GetString("NotEnoughBufferLengthExceptionNoRequired", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Недостаточно свободного места в директории &quot;{0}&quot; (осталось &quot;{1}&quot; байт).
            /// </summary>
            internal static string NotEnoughFreeFolderSpaceException {
                get {
                    return ResourceManager.GetString("NotEnoughFreeFolderSpaceException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при создании объекта: &quot;{0}&quot;.
            /// </summary>
            internal static string ObjectConstructorException {
                get {
                    return ResourceManager.GetString("ObjectConstructorException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при создании объекта класса прослушивания порта.
            /// </summary>
            internal static string PortListenerCreateException {
                get {
                    return ResourceManager.GetString("PortListenerCreateException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при обновлении списка интерфейсов.
            /// </summary>
            internal static string RefreshDBServersException {
                get {
                    return ResourceManager.GetString("RefreshDBServersException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Не удалось получить видеоканал от устройства.
            /// </summary>
            internal static string RtspStreamNotFoundExceptionMessage {
                get {
                    return ResourceManager.GetString("RtspStreamNotFoundExceptionMessage", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Возникла ошибка при парсинге имени источника, вохзможно имя источника не содержит правильных данных инстанса.
            /// </summary>
            internal static string SourceNameParseException {
                get {
                    return ResourceManager.GetString("SourceNameParseException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка в серверной части..
            /// </summary>
            internal static string TcpServerInternalException {
                get {
                    return ResourceManager.GetString("TcpServerInternalException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Произошел тайм-аут, за время {0}.
            /// </summary>
            internal static string TimeoutExceptionWithValue {
                get {
                    return ResourceManager.GetString("TimeoutExceptionWithValue", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Неизвестный код аудио потока.
            /// </summary>
            internal static string UnknownAudioFormatException {
                get {
                    return ResourceManager.GetString("UnknownAudioFormatException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Неизвестный идентификатор производителя &quot;{0}&quot;.
            /// </summary>
            internal static string UnknownManufacturerException {
                get {
                    return ResourceManager.GetString("UnknownManufacturerException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Неизвестный код запроса &quot;{0}&quot;.
            /// </summary>
            internal static string UnknownRequestFormatException {
                get {
                    return ResourceManager.GetString("UnknownRequestFormatException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Неизвестный код видео потока.
            /// </summary>
            internal static string UnknownVideoFormatException {
                get {
                    return ResourceManager.GetString("UnknownVideoFormatException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке чтения {3} из неуправляемой очереди с длинной {1} по адресу &quot;{0}&quot;, очередь занята техническим процессом.
            /// </summary>
            internal static string UnmanagedByteQueueReadException {
                get {
                    return ResourceManager.GetString("UnmanagedByteQueueReadException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при попытке записать {3} в неуправляемую очередь с длинной {1} по адресу &quot;{0}&quot;, очередь занята техническим процессом.
            /// </summary>
            internal static string UnmanagedByteQueueWriteException {
                get {
                    return ResourceManager.GetString("UnmanagedByteQueueWriteException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на По всей видимости, произошло закрытие сокета.
            /// </summary>
            internal static string WrapperSocketException {
                get {
                    return ResourceManager.GetString("WrapperSocketException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Ошибка при разборе данных.
            /// </summary>
            internal static string WrongDataException {
                get {
                    return ResourceManager.GetString("WrongDataException", resourceCulture);
                }
            }
            
            /// <summary>
            ///   Ищет локализованную строку, похожую на Неверно задан IP адрес {0}.
            /// </summary>
            internal static string WrongIPAddressException {
                get {
                    return ResourceManager.GetString("WrongIPAddressException", resourceCulture);
                }
            }
            
            internal static string AccessibilityCheckException {
                get {
                    return ResourceManager.GetString("AccessibilityCheckException", resourceCulture);
                }
            }
            
            internal static string AccessibilityCheckTimeoutException {
                get {
                    return ResourceManager.GetString("AccessibilityCheckTimeoutException", resourceCulture);
                }
            }
            
            internal static string NotEnoughBufferDataException {
                get {
                    return ResourceManager.GetString("NotEnoughBufferDataException", resourceCulture);
                }
            }
            
            internal static string GetInterfaceIndexError {
                get {
                    return ResourceManager.GetString("GetInterfaceIndexError", resourceCulture);
                }
            }
        }
#pragma warning restore 1591

    [Serializable]
    public class AppException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public AppException(string functionName)
            : base(string.Format(ErrorMessages.ApplicatinExeption, functionName)) { }

        public AppException(string functionName, Exception inner)
            : base(string.Format(ErrorMessages.ApplicatinExeption, functionName), inner) { }

        protected AppException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class DeviceModelNotSupportedException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public DeviceModelNotSupportedException(string model)
            : base(string.Format(ErrorMessages.DeviceModelNotSupportedException, model)) { }

        public DeviceModelNotSupportedException(string model, Exception inner)
            : base(string.Format(ErrorMessages.DeviceModelNotSupportedException, model), inner) { }

        protected DeviceModelNotSupportedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class CapturedDirectoryNotFoundException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public CapturedDirectoryNotFoundException(string directoryName)
            : base(string.Format(ErrorMessages.CapturedDirectoryNotFoundException, directoryName)) { }

        public CapturedDirectoryNotFoundException(string directoryName, Exception inner)
            : base(string.Format(ErrorMessages.CapturedDirectoryNotFoundException, directoryName), inner) { }

        protected CapturedDirectoryNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class ClientAcceptBeginException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public ClientAcceptBeginException(int port, string ip)
            : base(string.Format(ErrorMessages.ClientAcceptBeginException, port, ip))
        {
        }

        public ClientAcceptBeginException(int port, string ip, Exception inner)
            : base(string.Format(ErrorMessages.ClientAcceptBeginException, port, ip), inner)
        {
        }

        protected ClientAcceptBeginException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ClientAcceptEndException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public ClientAcceptEndException(string clientIP, int port, string ip)
            : base(string.Format(ErrorMessages.ClientAcceptEndException, clientIP, port, ip))
        {
        }

        public ClientAcceptEndException(string clientIP, int port, string ip, Exception inner)
            : base(string.Format(ErrorMessages.ClientAcceptEndException, clientIP, port, ip), inner)
        {
        }

        protected ClientAcceptEndException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ControlRequestOverlapException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    { 
        public ControlRequestOverlapException()
            : base(ErrorMessages.ControlRequestOverlapException)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyDebug;
        }

        public ControlRequestOverlapException(Exception inner)
            : base(ErrorMessages.ControlRequestOverlapException, inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyDebug;
        }

        protected ControlRequestOverlapException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ControlRequestParseException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    { 
        public ControlRequestParseException()
            : base(ErrorMessages.ControlRequestParseException)
        {
        }

        public ControlRequestParseException(Exception inner)
            : base(ErrorMessages.ControlRequestParseException, inner)
        {
        }

        protected ControlRequestParseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ControlRequestProcessException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public ControlRequestProcessException()
            : base(ErrorMessages.ControlRequestProcessException)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyDebug;
        }

        public ControlRequestProcessException(Exception inner)
            : base(ErrorMessages.ControlRequestProcessException, inner)
        {
            publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyDebug;
        }

        protected ControlRequestProcessException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ControlRequestSocketException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public ControlRequestSocketException(Exception inner)
            : base(ErrorMessages.ControlRequestSocketException, inner)
        {
        }

        protected ControlRequestSocketException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
