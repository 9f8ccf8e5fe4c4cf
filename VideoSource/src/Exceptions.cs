/*
 * Defines the program's exception types. Each one builds its message by passing a format string
 * from ErrorMessages and its own constructor arguments through String.Format, then hands that
 * message and any inner exception to BaseApplicationException, DifferentPublishException or, in
 * one case, System.ApplicationException. The DifferentPublishException subclasses also set the
 * inherited publishVariant field in their constructor bodies, which picks between LOCAL_LOG and
 * ONLINE_IAM_LOG. Every class is [Serializable] and has a protected SerializationInfo constructor
 * that only forwards to its base. WrapperSocketException carries the most logic: it reads the
 * socket error out of an inner SocketException, maps the code to a Russian description, and offers
 * FindInStack to find itself in an InnerException chain.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Net.Sockets;
using Peldatro.ApplicationLog;
using Peldatro.Core;
using System.IO;
using Peldatro.DifferentPublishExceptions;

namespace VideoSource
{
    /// <summary>
    /// Исключение в контексте неверного формата байт при разборе запроса-ответа
    /// в сообщение оборудования
    /// </summary>
    [Serializable]
    public class ControlResponseParseException : BaseApplicationException
    {
        /// <summary>
        /// Parameterless form: the message is the fixed ErrorMessages.ControlResponseParseException
        /// text with nothing formatted into it, so it carries no detail about which bytes could not
        /// be parsed.
        /// </summary>
        public ControlResponseParseException()
            : base(ErrorMessages.ControlResponseParseException)
        {
        }

        /// <summary>
        /// Wraps the exception raised during parsing so the low-level cause stays reachable through
        /// InnerException, while the message stays the fixed parse-failure text.
        /// </summary>
        public ControlResponseParseException(Exception inner)
            : base(ErrorMessages.ControlResponseParseException, inner)
        {
        }

        /// <summary>
        /// Used by runtime serialization to rebuild the exception. The class declares no fields of
        /// its own, so nothing beyond what the base class restores needs handling here.
        /// </summary>
        protected ControlResponseParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение в контексте неверного формата байт при формировании ответа в сообщение запрос
    /// оборудования
    /// </summary>
    [Serializable]
    public class ControlRequestToByteArrayException : BaseApplicationException
    {
        /// <summary>
        /// Request-to-bytes counterpart of the parse exception. The message is the fixed
        /// ErrorMessages text, with no arguments formatted into it.
        /// </summary>
        public ControlRequestToByteArrayException()
            : base(ErrorMessages.ControlRequestToByteArrayException)
        {
        }

        /// <summary>
        /// The inner exception is the error raised while building the byte array, kept for
        /// diagnosis behind the fixed message.
        /// </summary>
        public ControlRequestToByteArrayException(Exception inner)
            : base(ErrorMessages.ControlRequestToByteArrayException, inner)
        {
        }

        protected ControlRequestToByteArrayException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// Исключение в контексте неверного формата байт при формировании ответа в сообщение запрос
    /// оборудования
    /// </summary>
    [Serializable]
    public class ControlResponseToByteArrayException : BaseApplicationException
    {
        /// <summary>
        /// Differs from ControlRequestToByteArrayException only in the ErrorMessages entry it uses,
        /// so a handler can tell from the type alone which direction of conversion failed.
        /// </summary>
        public ControlResponseToByteArrayException()
            : base(ErrorMessages.ControlResponseToByteArrayException)
        {
        }

        /// <summary>
        /// Keeps the underlying conversion error as InnerException; the message text does not
        /// change with it.
        /// </summary>
        public ControlResponseToByteArrayException(Exception inner)
            : base(ErrorMessages.ControlResponseToByteArrayException, inner)
        {
        }

        protected ControlResponseToByteArrayException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение при отправке ответа на управляющий запрос
    /// </summary>
    [Serializable]
    public class ControlResponseSendException : DifferentPublishException
    {
        /// <summary>
        /// Derives from DifferentPublishException rather than BaseApplicationException, so its
        /// constructor bodies can choose a publish route through the inherited publishVariant.
        /// </summary>
        public ControlResponseSendException()
            : base(ErrorMessages.ControlResponseSendException)
        {
            // A failure to send a control response is routed to LOCAL_LOG. The field is inherited,
            // so it can only be assigned in the body, after the base constructor has run.
            publishVariant = PublishVariants.LOCAL_LOG;
        }

        public ControlResponseSendException(Exception inner)
            : base(ErrorMessages.ControlResponseSendException, inner)
        {
            // Same LOCAL_LOG choice as the parameterless form, so both ways of creating this
            // exception publish the same way.
            publishVariant = PublishVariants.LOCAL_LOG;
        }

        /// <summary>
        /// The deserialization path assigns no publishVariant here; its value is whatever the base
        /// constructor restores or leaves.
        /// </summary>
        protected ControlResponseSendException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }


    /// <summary>
    /// Исключение в контексте неверного формата байт при формировании сообщения оборудования
    /// в контейнер для передачи в control
    /// </summary>
    [Serializable]
    public class ExceptionContainerToByteArrayException : BaseApplicationException
    {
        /// <summary>
        /// Raised when an error container cannot be turned into bytes for transfer.
        /// ExceptionContainerParseException covers the reverse direction.
        /// </summary>
        public ExceptionContainerToByteArrayException()
            : base(ErrorMessages.ExceptionContainerToByteArrayException)
        {
        }

        public ExceptionContainerToByteArrayException(Exception inner)
            : base(ErrorMessages.ExceptionContainerToByteArrayException, inner)
        {
        }

        protected ExceptionContainerToByteArrayException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение в контексте неверного формата байт - невозможно извлечь контейнер 
    /// ошибки из принятого массива байт
    /// </summary>
    [Serializable]
    public class ExceptionContainerParseException : BaseApplicationException
    {
        /// <summary>
        /// Receiving-side counterpart: the received byte array could not be turned back into an
        /// error container.
        /// </summary>
        public ExceptionContainerParseException()
            : base(ErrorMessages.ExceptionContainerParseException)
        {
        }

        /// <summary>
        /// The inner exception carries the low-level reason why extraction from the bytes failed.
        /// </summary>
        public ExceptionContainerParseException(Exception inner)
            : base(ErrorMessages.ExceptionContainerParseException, inner)
        {
        }

        protected ExceptionContainerParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }


    /// <summary>
    /// Исключение при попытке вызова обработчика событий <see cref="IAMAppEvent"/>
    /// </summary>
    [Serializable]
    public class EventRaisedProcessingException : BaseApplicationException
    {
        /// <summary>
        /// A null raisedEvent is allowed. The conditional puts an empty string into the message
        /// instead of reading Message, so building the exception never dereferences null. Example:
        /// with raisedEvent null, the format gets "" as its only argument.
        /// </summary>
        public EventRaisedProcessingException(IAMAppEvent raisedEvent)
            : base(String.Format(ErrorMessages.EventRaisedProcessingException, raisedEvent != null ? raisedEvent.Message : ""))
        {
        }

        /// <summary>
        /// Same null guard as the one-argument form. The inner exception is the one thrown while
        /// the event was being processed.
        /// </summary>
        public EventRaisedProcessingException(IAMAppEvent raisedEvent, Exception inner)
            : base(String.Format(ErrorMessages.EventRaisedProcessingException, raisedEvent != null ? raisedEvent.Message : ""), inner)
        {
        }

        protected EventRaisedProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение при вызове метода\функции с непереданными аргументами (NULL)
    /// </summary>
    [Serializable]
    public class ObjectConstructorException : BaseApplicationException
    {
        /// <summary>
        /// objectName fills the only placeholder of ErrorMessages.ObjectConstructorException. A
        /// null objectName is formatted by String.Format as an empty string and does not throw.
        /// </summary>
        public ObjectConstructorException(string objectName)
            : base(String.Format(ErrorMessages.ObjectConstructorException, objectName))
        {
        }

        public ObjectConstructorException(string objectName, Exception inner)
            : base(String.Format(ErrorMessages.ObjectConstructorException, objectName), inner)
        {
        }

        protected ObjectConstructorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// Попытка создать порт при уже созданном порте
    /// </summary>
    [Serializable]
    public class PortListenerCreateException : BaseApplicationException
    {
        /// <summary>
        /// The parameter order fixes which placeholder each value fills: port goes into {0} and ip
        /// into {1} of the ErrorMessages format.
        /// </summary>
        public PortListenerCreateException(int port, string ip)
            : base(String.Format(ErrorMessages.PortListenerCreateException, port, ip))
        {
        }

        /// <summary>
        /// Same two values in the same placeholder order, plus the exception raised while the
        /// listener was being created.
        /// </summary>
        public PortListenerCreateException(int port, string ip, Exception inner)
            : base(String.Format(ErrorMessages.PortListenerCreateException, port, ip), inner)
        {
        }

        protected PortListenerCreateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// Ошибка - при вызове метода\функции методу вызывается метод, который еще не реализован или не перегружен
    /// (не вызывать его из программы)
    /// </summary>
    [Serializable]
    public class MethodOrOperationNotImplementedException : BaseApplicationException
    {
        /// <summary>
        /// There are no details to format; the message is the fixed ErrorMessages text, whichever
        /// member was called.
        /// </summary>
        public MethodOrOperationNotImplementedException()
            : base(ErrorMessages.MethodOrOperationNotImplementedException)
        {
        }

        public MethodOrOperationNotImplementedException(Exception inner)
            : base(ErrorMessages.MethodOrOperationNotImplementedException, inner)
        {
        }

        protected MethodOrOperationNotImplementedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключения в контексте ошибки записи\чтения в низкоуровневой области памяти 
    /// </summary>
    [Serializable]
    public class UnmanagedByteQueueWriteException : BaseApplicationException
    {
        /// <summary>
        /// Both lengths go into the message, the queue length as {0} and the buffer length as {1}.
        /// There is no constructor without inner, so this type can only be raised while wrapping a
        /// lower-level failure during a write.
        /// </summary>
        public UnmanagedByteQueueWriteException(int queueLength, int bufferLength, Exception inner)
            : base(String.Format(ErrorMessages.UnmanagedByteQueueWriteException, queueLength, bufferLength),
                   inner)
        {
        }

        protected UnmanagedByteQueueWriteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Read-side twin of UnmanagedByteQueueWriteException. It takes the same arguments in the same
    /// order and likewise has a single public constructor, which requires an inner exception.
    /// </summary>
    [Serializable]
    public class UnmanagedByteQueueReadException : BaseApplicationException
    {
        public UnmanagedByteQueueReadException(int queueLength, int bufferLength, Exception inner)
            : base(String.Format(ErrorMessages.UnmanagedByteQueueReadException, queueLength, bufferLength),
                   inner)
        {
        }

        protected UnmanagedByteQueueReadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// Исключения в контексте попытки доступа к объекту в состоянии Dispose
    /// </summary>
    [Serializable]
    public class DisposedObjectOperationException : BaseApplicationException
    {
        /// <summary>
        /// Only a parameterless constructor is offered, so neither an inner exception nor the
        /// disposed object's name can be attached.
        /// </summary>
        public DisposedObjectOperationException() : base(ErrorMessages.DisposedObjectOperationException)
        {
        }

        protected DisposedObjectOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Неизвестный производитель оборудования, с которым работает драйвер
    /// </summary>
    [Serializable]
    public class UnknownManufacturerException : BaseApplicationException
    {
        /// <summary>
        /// The message gets connParams.ip as {0} and an empty string as {1}; that second slot is
        /// the one the note overload fills.
        /// </summary>
        public UnknownManufacturerException(ConString connParams)
            : base(string.Format(ErrorMessages.UnknownManufacturerException, connParams.ip, ""))
        {
        }
        /// <summary>
        /// The note is wrapped in a leading space and parentheses before formatting. Example: note
        /// "model X" turns {1} into " (model X)". A null note gives " ()", because string
        /// concatenation treats null as empty.
        /// </summary>
        public UnknownManufacturerException(ConString connParams, string note)
            : base(string.Format(ErrorMessages.UnknownManufacturerException, connParams.ip, " (" + note + ")"))
        {
        }

        /// <summary>
        /// The inner-exception form leaves {1} empty, like the one-argument form. No overload takes
        /// both a note and an inner exception.
        /// </summary>
        public UnknownManufacturerException(ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.UnknownManufacturerException, connParams.ip, ""), inner)
        {
        }

        protected UnknownManufacturerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Неизвестный формат аудио-данных
    /// </summary>
    [Serializable]
    public class UnknownAudioFormatException : BaseApplicationException
    {
        /// <summary>
        /// format is only placed into the message text; no check or conversion of it happens here.
        /// </summary>
        public UnknownAudioFormatException(String format)
            : base(String.Format(ErrorMessages.UnknownAudioFormatException, format))
        {
        }

        /// <summary>
        /// Keeps the original decoding or lookup error as InnerException behind the same formatted
        /// text.
        /// </summary>
        public UnknownAudioFormatException(String format, Exception inner)
            : base(String.Format(ErrorMessages.UnknownAudioFormatException, format), inner)
        {
        }

        protected UnknownAudioFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Неизвестный формат видео-данных
    /// </summary>
    [Serializable]
    public class UnknownVideoFormatException : BaseApplicationException
    {
        /// <summary>
        /// Video counterpart of UnknownAudioFormatException, with the same single-placeholder
        /// message built from format.
        /// </summary>
        public UnknownVideoFormatException(String format)
            : base(String.Format(ErrorMessages.UnknownVideoFormatException, format))
        {
        }

        public UnknownVideoFormatException(String format, Exception inner)
            : base(String.Format(ErrorMessages.UnknownVideoFormatException, format), inner)
        {
        }

        protected UnknownVideoFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Неверный IP-адрес
    /// </summary>
    [Serializable]
    public class WrongIPAddressException : BaseApplicationException
    {
        /// <summary>
        /// ipAddr is inserted into the message as given; this type neither parses nor validates it.
        /// </summary>
        public WrongIPAddressException(string ipAddr)
            : base(string.Format(ErrorMessages.WrongIPAddressException, ipAddr))
        {
        }

        public WrongIPAddressException(string ipAddr, Exception inner)
            : base(string.Format(ErrorMessages.WrongIPAddressException, ipAddr), inner)
        {
        }

        protected WrongIPAddressException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Неверные данные
    /// </summary>
    [Serializable]
    public class WrongDataException : BaseApplicationException
    {
        /// <summary>
        /// fieldName fills {0} and functionName {1}, so the message names the rejected field and
        /// the function where it was rejected.
        /// </summary>
        public WrongDataException(string fieldName, string functionName)
            : base(String.Format(ErrorMessages.WrongDataException, fieldName, functionName))
        {
        }

        public WrongDataException(string fieldName, string functionName, Exception inner)
            : base(String.Format(ErrorMessages.WrongDataException, fieldName, functionName), inner)
        {
        }

        protected WrongDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Файл не найден
    /// </summary>
    [Serializable]
    public class FileMissingException : BaseApplicationException
    {
        /// <summary>
        /// fileName fills the single placeholder; no file system check is made while the exception
        /// is built.
        /// </summary>
        public FileMissingException(string fileName)
            : base(String.Format(ErrorMessages.FileMissingException, fileName))
        {
        }

        public FileMissingException(string fileName, Exception inner)
            : base(String.Format(ErrorMessages.FileMissingException, fileName), inner)
        {
        }

        protected FileMissingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка в контексте чтения/записи файла
    /// </summary>
    [Serializable]
    public class FileOpeningException : DifferentPublishException
    {
        /// <summary>
        /// For a file-opening failure the default publish route is ONLINE_IAM_LOG, whereas the
        /// other DifferentPublishException types here that set a route use LOCAL_LOG. Callers
        /// choose another route through the overloads that take publishVariant.
        /// </summary>
        public FileOpeningException(string fileName)
            : base(String.Format(ErrorMessages.FileOpeningException, fileName))
        {
            publishVariant = PublishVariants.ONLINE_IAM_LOG;
        }

        /// <summary>
        /// Lets the caller choose where this failure is published instead of taking the
        /// ONLINE_IAM_LOG default.
        /// </summary>
        public FileOpeningException(string fileName, PublishVariants publishVariant)
            : base(String.Format(ErrorMessages.FileOpeningException, fileName))
        {
            // The base. qualifier is required. The parameter has the same name as the inherited
            // field, so an unqualified publishVariant would mean the parameter, assigning it to
            // itself and leaving the field untouched.
            base.publishVariant = publishVariant;
        }

        public FileOpeningException(string fileName, Exception inner)
            : base(String.Format(ErrorMessages.FileOpeningException, fileName), inner)
        {
            // The inner-exception form keeps the same ONLINE_IAM_LOG default as the one-argument
            // constructor.
            publishVariant = PublishVariants.ONLINE_IAM_LOG;
        }


        public FileOpeningException(string fileName, PublishVariants publishVariant, Exception inner)
            : base(String.Format(ErrorMessages.FileOpeningException, fileName), inner)
        {
            // Same shadowing as in the two-argument form: base. targets the inherited field, not
            // the parameter.
            base.publishVariant = publishVariant;
        }

        protected FileOpeningException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка в контексте чтения/записи файла
    /// </summary>
    [Serializable]
    public class FileSavingException : BaseApplicationException
    {
        /// <summary>
        /// Unlike FileOpeningException, this type derives from BaseApplicationException and so has
        /// no publishVariant to set.
        /// </summary>
        public FileSavingException(string fileName)
            : base(String.Format(ErrorMessages.FileSavingException, fileName))
        {
        }

        public FileSavingException(string fileName, Exception inner)
            : base(String.Format(ErrorMessages.FileSavingException, fileName), inner)
        {
        }

        protected FileSavingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }


    /// <summary>
    /// Ошибка в фунции System.IO.DriveInfo.AvailableFreeSpace
    /// </summary>
    [Serializable]
    public class GetFreeFolderSpaceException : BaseApplicationException
    {
        /// <summary>
        /// Offered only with an inner exception, which is the error raised while querying free
        /// space for directory.
        /// </summary>
        public GetFreeFolderSpaceException(string directory, Exception inner)
            : base(String.Format(ErrorMessages.GetFreeFolderSpaceException, directory), inner)
        {
        }

        protected GetFreeFolderSpaceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }


    /// <summary>
    /// В папке недостаточно свободного места
    /// </summary>
    [Serializable]
    public class NotEnoughFreeFolderSpaceException : BaseApplicationException
    {
        /// <summary>
        /// directory fills {0}, totalLength {1} and requiredLength {2}. Both sizes are Int64, so
        /// values above Int32.MaxValue format without overflow. The type compares nothing itself;
        /// the caller decides that the space is too small.
        /// </summary>
        public NotEnoughFreeFolderSpaceException(string directory, Int64 totalLength, Int64 requiredLength)
            : base(String.Format(ErrorMessages.NotEnoughFreeFolderSpaceException, directory, totalLength, requiredLength))
        {
        }
        protected NotEnoughFreeFolderSpaceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }


        /// <summary>
        /// Ошибка парсинга имени источника
        /// </summary>
    [Serializable]
    public class SourceNameParseException : BaseApplicationException
    {
        /// <summary>
        /// sourceName is placed into the message unchanged, so the text shows exactly the string
        /// that failed to parse.
        /// </summary>
        public SourceNameParseException(string sourceName)
            : base(String.Format(ErrorMessages.SourceNameParseException, sourceName))
        {
        }

        public SourceNameParseException(string sourceName, Exception inner)
            : base(String.Format(ErrorMessages.SourceNameParseException, sourceName), inner)
        {
        }

        protected SourceNameParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// Ошибка выделения памяти
    /// </summary>
    [Serializable]
    public class MemoryAllocationException : BaseApplicationException
    {
        /// <summary>
        /// element names what could not be allocated and fills the single placeholder.
        /// </summary>
        public MemoryAllocationException(string element)
            : base(String.Format(ErrorMessages.MemoryAllocationException, element))
        {
        }

        public MemoryAllocationException(string element, Exception inner)
            : base(String.Format(ErrorMessages.MemoryAllocationException, element), inner)
        {
        }

        protected MemoryAllocationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Попытка чтения слишком маленьким буфером на UnmanagedBytesQueue
    /// </summary>
    [Serializable]
    public class NotEnoughBufferLengthException : BaseApplicationException
    {
        /// <summary>
        /// When only the buffer length is known, a separate format entry,
        /// NotEnoughBufferLengthExceptionNoRequired, is used, so the message needs no slot for the
        /// required size.
        /// </summary>
        public NotEnoughBufferLengthException(Int32 bufferLength)
            : base(String.Format(ErrorMessages.NotEnoughBufferLengthExceptionNoRequired, bufferLength))
        {
        }
        /// <summary>
        /// Two-value form: bufferLength is {0} and requiredDataLength {1}. Example: reading 100
        /// bytes into a 64-byte buffer passes 64 and 100 in that order.
        /// </summary>
        public NotEnoughBufferLengthException(Int32 bufferLength, Int32 requiredDataLength)
            : base(String.Format(ErrorMessages.NotEnoughBufferLengthException, bufferLength, requiredDataLength))
        {
        }
        /// <summary>
        /// Same two placeholders as the two-argument form, plus the underlying error raised during
        /// the read.
        /// </summary>
        public NotEnoughBufferLengthException(Int32 bufferLength, Int32 requiredDataLength, Exception inner)
            : base(String.Format(ErrorMessages.NotEnoughBufferLengthException, bufferLength, requiredDataLength), inner)
        {
        }

        protected NotEnoughBufferLengthException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение в контексте попытки ожидания семафора с 
    /// неправильным параметром NumberOfRetries
    /// </summary>
    [Serializable]
    public class MaxSemaphoreCountExceedException : DifferentPublishException
    {
        /// <summary>
        /// semaphoreName and context fill {0} and {1}. This string context is unrelated to the
        /// StreamingContext used by the serialization constructor. Publishing goes to LOCAL_LOG.
        /// </summary>
        public MaxSemaphoreCountExceedException(string semaphoreName, string context)
            : base(string.Format(ErrorMessages.MaxSemaphoreCountExceedException, semaphoreName, context))
        {
            publishVariant = PublishVariants.LOCAL_LOG;
        }

        /// <summary>
        /// The wrapping form publishes to LOCAL_LOG as well, so the route does not depend on
        /// whether a cause is attached.
        /// </summary>
        public MaxSemaphoreCountExceedException(string semaphoreName, string context, Exception inner)
            : base(string.Format(ErrorMessages.MaxSemaphoreCountExceedException, semaphoreName, context), inner)
        {
            publishVariant = PublishVariants.LOCAL_LOG;
        }

        protected MaxSemaphoreCountExceedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Внутренняя ошибка прослушивателя TCP-сервера
    /// </summary>
    [Serializable]
    public class TcpServerInternalException : BaseApplicationException
    {
        /// <summary>
        /// message is formatted into ErrorMessages.TcpServerInternalException rather than used as
        /// the whole text, so the final message is that entry with message in its {0} slot.
        /// </summary>
        public TcpServerInternalException(string message)
            : base(string.Format(ErrorMessages.TcpServerInternalException, message))
        {
        }

        public TcpServerInternalException(string message, Exception inner)
            : base(string.Format(ErrorMessages.TcpServerInternalException, message), inner)
        {
        }

        protected TcpServerInternalException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// Неподходящий формат запроса
    /// </summary>
    [Serializable]
    public class UnknownRequestFormatException : DifferentPublishException
    {
        /// <param name="expectedType">Ожидаемый тип запроса, элемент или контейнер</param>
        public UnknownRequestFormatException(string expectedType, int requestLength, string requestStartChars) 
            : base(string.Format(ErrorMessages.UnknownRequestFormatException, expectedType, requestLength, requestStartChars))
        {
        }

        /// <summary>
        /// No constructor of this type assigns publishVariant, so it publishes with whatever
        /// DifferentPublishException itself provides.
        /// </summary>
        protected UnknownRequestFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }


    /// <summary>
    /// Ошибка работы с сокетом
    /// </summary>
    [Serializable]
    public class WrapperSocketException : DifferentPublishException
    {
        /// <summary>
        /// Код ошибки сокета (SocketErrorCode)
        /// </summary>
        public SocketError ErrorType { get; private set; }		


        /// <summary>
        /// Used when no socket error is available. The name of SocketError.SocketError, the code -1
        /// and GetDescription(-1) fill the three placeholders. SocketError.SocketError has the
        /// value -1, so the name, code and description agree.
        /// </summary>
        public WrapperSocketException()
            : base(String.Format(ErrorMessages.WrapperSocketException,
                                 Enum.GetName(typeof(SocketError), SocketError.SocketError), -1, GetDescription(-1)))
        {
        }

        /// <summary>
        /// Every format argument checks separately whether inner is a SocketException, so a
        /// non-socket inner exception still yields a full message: the generic SocketError name,
        /// the code "-1" and its description. The inner exception is passed to String.Format as a
        /// fifth argument, so it appears in the text only if the format string has a slot for it;
        /// it is also passed to the base constructor as InnerException.
        /// </summary>
        public WrapperSocketException(Exception inner)
            : base(String.Format(ErrorMessages.WrapperSocketException,
                                 inner is SocketException ? Enum.GetName(typeof(SocketError), (inner as SocketException).SocketErrorCode) : Enum.GetName(typeof(SocketError), SocketError.SocketError),
                                 inner is SocketException ? (inner as SocketException).ErrorCode.ToString() : "-1",
                                 GetDescription(inner is SocketException ? (inner as SocketException).ErrorCode : -1),
                                 inner), inner)
        {
            // For a non-socket inner exception, the cast (SocketError)(-1) gives
            // SocketError.SocketError, matching the "-1" written into the message. Example: an
            // IOException inner yields SocketError.SocketError; a SocketException whose
            // SocketErrorCode is TimedOut yields TimedOut.
            ErrorType = inner is SocketException ? (inner as SocketException).SocketErrorCode : (SocketError) (-1);
        }


        /// <summary>
        /// Получение описания ошибки по его номеру
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        static string GetDescription(int errorCode)
        {
            // The int code is cast directly to SocketError and matched by value. Codes that match
            // no case, including values outside the enum, fall through to default. Because callers
            // pass SocketException.ErrorCode, a description is found only when that number equals
            // the value of a listed SocketError member.
            switch ((SocketError)errorCode)
            {
                // This is the -1 case, reached from the parameterless constructor and from any
                // non-socket inner exception.
                case SocketError.SocketError: return "Произошла неопознанная ошибка объекта Socket";
                case SocketError.Success: return "Операция объекта Socket выполнена успешно";
                case SocketError.OperationAborted: return "Перекрывающаяся операция была прервана из-за закрытия объекта Socket";
                case SocketError.IOPending: return "приложение инициировало перекрывающуюся операцию, которая не может быть закончена немедленно";

                case SocketError.Interrupted: return "Блокирующее обращение к объекту Socket отменено";
                case SocketError.Disconnecting: return "Выполняется правильная последовательность отключения";
                case SocketError.Fault: return "поставщиком основного сокета обнаружен недопустимый указатель адреса";
                case SocketError.Shutdown: return "Запрос на отправку или получение данных отклонён так как объект Socket уже закрыт";
                case SocketError.VersionNotSupported: return "Версия основного поставщика сокета выходит за пределы допустимого диапазона";
                case SocketError.SystemNotReady: return "Подсистема сети недоступна";
                case SocketError.NotInitialized: return "основной поставщик сокета не инициализирован";
                case SocketError.InProgress: return "Выполняется блокирующая операция";
                case SocketError.ProcessLimit: return "слишком много процессов используется основным поставщиком сокета";
                case SocketError.InvalidArgument: return "Предоставлен недопустимый аргумент для члена объекта Socket";
                case SocketError.AlreadyInProgress: return "операция незаблокированного объекта Soket уже выполняется";
                case SocketError.IsConnected: return "объект Socket уже подключен";
                case SocketError.NotSocket: return "Предпринята попытка выполнить операцию объекта Socket не на сокете";
                case SocketError.DestinationAddressRequired: return "требуемый адрес был пропущен в операции на объекте socket";
                case SocketError.MessageSize: return "у датаграммы слишком большая длина";
                case SocketError.ProtocolType: return "Неверный тип протокола для данного объекта Socket";
                case SocketError.ProtocolOption: return "Для объекта Socket был использован неизвестный, недопустимый или неподдерживаемый параметр или уровень";
                case SocketError.ProtocolFamilyNotSupported: return "семейство адресов не реализовано или не настроено";
                case SocketError.SocketNotSupported: return "Указанный тип сокета не поддерживается в данном семействе адресов";
                case SocketError.OperationNotSupported: return "семейство адресов не поддерживается семейством протоколов";
                case SocketError.ProtocolNotSupported: return "Протокол не реализован или не настроен";
                case SocketError.AddressFamilyNotSupported: return "Указанное семейство адресов не поддерживается";
                case SocketError.AddressAlreadyInUse: return "Обычно разрешается использовать только адрес";
                case SocketError.AddressNotAvailable: return "указанный IP адрес в данном контексте является недопустимым";
                case SocketError.NetworkDown: return "Сеть недоступна";
                case SocketError.NetworkUnreachable: return "не существует маршрута к удалённому узлу";
                case SocketError.NetworkReset: return "Приложение пытается задать значение KeepAlive для подключения, которое уже отключено";
                case SocketError.ConnectionAborted: return "подключение разорвано платформой .NET Framework или поставщиком основного сокета";
                case SocketError.ConnectionReset: return "подключение сброшено удалённым компьютером";
                case SocketError.NoBufferSpaceAvailable: return "отсутствует свободное буферное пространство для операции объекта Socket";
                case SocketError.NotConnected: return "приложение пытается отправить или получить данные, а объект Socket не подключен";
                case SocketError.ConnectionRefused: return "удалённый узел активно отказывает в подключении";
                case SocketError.AccessDenied: return "произведена попытка доступа к объекту Socket способом, запрещённым его разрешениями доступа";
                case SocketError.HostDown: return "ошибка при выполнении операции, вызванная отключением удалённого узла";
                case SocketError.HostUnreachable: return "отсутствует сетевой маршрут к указанному узлу";
                case SocketError.TooManyOpenSockets: return "слишком много открытых сокетов в основном поставщике сокета.";
                case SocketError.WouldBlock: return "Опреация на незаблокированном сокете не может быть закончена немедленно";
                case SocketError.TimedOut: return "окончилось время ожидания попытки подключения, или произошёл сбой при отклике подключённого узла";
                case SocketError.HostNotFound: return "такой узел не существует. Данное имя не является ни официальным именем узла ни псевдонимом";
                case SocketError.TryAgain: return "Не удалось разрешить имя хоста. Попробуйте попытку позже";
                case SocketError.NoRecovery: return "неустранимая ошибка или не удаётся найти запрошенную базу данных";
                case SocketError.NoData: return "требуемое имя или IP-адрес не найдены на сервере имён";
                case SocketError.TypeNotFound: return "Указанный класс не найден";
                // Fallback for every unlisted value. Each branch returns a literal, so
                // GetDescription never returns null and the message always has a third argument.
                default: return "?";
            }
        }

        /// <summary>
        /// Walks from exception down the InnerException chain and returns the first
        /// WrapperSocketException it meets, or null if the chain has none. The argument itself is
        /// checked first, so a WrapperSocketException passed in is returned as is.
        /// </summary>
        public static WrapperSocketException FindInStack(Exception exception)
        {
            WrapperSocketException ret = null;
            // Expects a non-null exception. The do-while runs its body before testing, and with
            // tmp null the body would read InnerException from null.
            Exception tmp = exception;
            do
            {
                // Example: for an IOException whose inner is a WrapperSocketException wrapping a
                // SocketException, the first pass steps past the IOException and the second pass
                // returns the wrapper, never reaching the SocketException.
                if (tmp is WrapperSocketException)
                {
                    ret = (WrapperSocketException)tmp;
                    // Breaking here stops at the outermost match, so a wrapper nested inside
                    // another wrapper is never the one returned.
                    break;
                }
                tmp = tmp.InnerException;
            }
            while (tmp != null);
            // ret stays null if the chain ends without a match, so callers must check for null
            // before reading ErrorType.
            return ret;
        }
        protected WrapperSocketException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение, возникающее при ошибках соединения с хостом {<see cref="HostUnreachableException"/>}
    /// </summary>
    [Serializable]
    public class HostUnreachableException : DifferentPublishException
    {
        /// <summary>
        /// inner defaults to null, so one signature serves calls with and without a cause. host
        /// fills {0} and port {1}, and publishing goes to LOCAL_LOG.
        /// </summary>
        public HostUnreachableException(string host, int port, Exception inner = null)
            : base(String.Format(ErrorMessages.HostUnreachableException, host, port), inner)
        {
            publishVariant = PublishVariants.LOCAL_LOG;
        }

        protected HostUnreachableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение, возникающее при ошибках определения IP-адреса хоста через DNS {<see cref="FailedGetIpByDnsException"/>}
    /// </summary>
    [Serializable]
    public class FailedGetIpByDnsException : DifferentPublishException
    {
        /// <summary>
        /// Neither public constructor assigns publishVariant, so the DifferentPublishException
        /// default applies. url fills the single placeholder.
        /// </summary>
        public FailedGetIpByDnsException(string url) : base(String.Format(ErrorMessages.FailedGetIpByDnsException, url)) { }
        public FailedGetIpByDnsException(string url, Exception inner) : base(String.Format(ErrorMessages.FailedGetIpByDnsException, url), inner) { }
        protected FailedGetIpByDnsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Исключение, возникающее в случае ошибки на сервере при попытке получения списков {<see cref="GetListErrorException"/>}
    /// </summary>
    [Serializable]
    public class GetListErrorException : BaseApplicationException
    {
        /// <summary>
        /// String.Format is called with no arguments, so the ErrorMessages text must contain no
        /// placeholders; a {0} in it would raise FormatException while the exception is being
        /// constructed.
        /// </summary>
        public GetListErrorException() : base(String.Format(ErrorMessages.GetListErrorException)) { }
        public GetListErrorException(Exception inner) : base(String.Format(ErrorMessages.GetListErrorException), inner) { }
        protected GetListErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Исключение, возникающее в случае ошибки получения имени инстанции из параметров реестра {<see cref="ErrorInstanceNameException"/>}
    /// </summary>
    [Serializable]
    public class ErrorInstanceNameException : BaseApplicationException
    {
        /// <summary>
        /// Uses the same argument-less String.Format as GetListErrorException, under the same rule
        /// that the format text holds no placeholders.
        /// </summary>
        public ErrorInstanceNameException() : base(String.Format(ErrorMessages.ErrorInstanceNameException)) { }
        public ErrorInstanceNameException(Exception inner) : base(String.Format(ErrorMessages.ErrorInstanceNameException), inner) { }
        protected ErrorInstanceNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение на ошибки обновления в списке серверов БД {<see cref="RefreshDBServersException"/>}
    /// </summary>
    [Serializable]
    public class RefreshDBServersException : DifferentPublishException
    {
        /// <summary>
        /// Both public constructors set LOCAL_LOG in a one-line body, so a failed refresh of the DB
        /// server list is published to the local log either way.
        /// </summary>
        public RefreshDBServersException() : base(String.Format(ErrorMessages.RefreshDBServersException)) { publishVariant = PublishVariants.LOCAL_LOG; }
        public RefreshDBServersException(Exception inner) : base(String.Format(ErrorMessages.RefreshDBServersException), inner) { publishVariant = PublishVariants.LOCAL_LOG; }
        protected RefreshDBServersException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Ошибка перевода в числовое значение переменной 'Host' адреса сервера БД {<see cref="HostIpIncorrectException"/>}
    /// </summary>
    [Serializable]
    public class HostIpIncorrectException : ApplicationException
    {
        /// <summary>
        /// Derives from System.ApplicationException rather than BaseApplicationException. A null or
        /// empty host is shown as "()" so the message slot is never blank. Example: host "" formats
        /// as "()", and host "abc" as "abc".
        /// </summary>
        public HostIpIncorrectException(string host) : base(String.Format(ErrorMessages.HostIpIncorrectException, String.IsNullOrEmpty(host) ? "()" : host)) { }
        protected HostIpIncorrectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Внутреннее исключение невычленяемой обработки ошибки {<see cref="InternalException"/>}
    /// </summary>
    [Serializable]
    public class InternalException : BaseApplicationException
    {
        /// <summary>
        /// exceptionClass fills {0} and exceptionMessage {1}, carrying another exception's type
        /// name and text as plain strings rather than as an InnerException.
        /// </summary>
        public InternalException(string exceptionClass, string exceptionMessage)
            : base(String.Format(ErrorMessages.InternalException, exceptionClass, exceptionMessage)) { }
        protected InternalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


    /// <summary>
    /// Ошибка преобразования данных из одного типа в другой
    /// </summary>
    [Serializable]
    public class DataConvertException : DifferentPublishException
    {
        /// <summary>
        /// data, srcType and dstType fill {0}, {1} and {2}: the value that failed to convert, then
        /// the source and target type names. Publishing goes to LOCAL_LOG.
        /// </summary>
        public DataConvertException(string data, string srcType, string dstType) 
            : base(string.Format(ErrorMessages.DataConvertException, data, srcType, dstType))
        {
            publishVariant = PublishVariants.LOCAL_LOG;
        }

        /// <summary>
        /// The wrapping form keeps the conversion error as InnerException and uses the same
        /// LOCAL_LOG route.
        /// </summary>
        public DataConvertException(string data, string srcType, string dstType, Exception inner)
            : base(string.Format(ErrorMessages.DataConvertException, data, srcType, dstType), inner)
        {
            publishVariant = PublishVariants.LOCAL_LOG;
        }

        /// <summary>
        /// As with the other DifferentPublishException types, deserialization adds no fields and
        /// leaves publishVariant to the base.
        /// </summary>
        protected DataConvertException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
