/*
 * Defines serializable exception types whose messages are built by filling ErrorMessages templates
 * with constructor arguments through string.Format. All but one derive from
 * DifferentPublishException, and each of their message-building constructors sets publishVariant
 * to PublishVariants.Anyway after the base constructor has run.
 * ArgumentOutOfRangeExceptionWithRange instead derives from the framework
 * ArgumentOutOfRangeException and sets no publish variant. The protected (SerializationInfo,
 * StreamingContext) constructors only forward to the base and assign nothing themselves.
 * MarshalTools throws ByteArrayToStructureException and StructureToByteArrayException when a
 * buffer and a structure size don't fit, and uses their inner exception to wrap any other
 * marshalling failure.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    #region Общие исключения
    #region Используемые в разных режимах работы - однотипные исключения, публикуемые публично и не публикуемые

    /////////////////////////////////////////////////////////////////////////////////////
    // Аргумент функции недопустим
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ArgumentInvalidException : DifferentPublishException
    {
        /// <summary>
        /// name fills the first placeholder of the template; the assignment in the body runs after
        /// the base constructor, so it replaces whatever publish variant the base chose.
        /// </summary>
        public ArgumentInvalidException(string name) :
            base(string.Format(ErrorMessages.ArgumentInvalidException, name))
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// A null value is replaced by the literal text "null", because string.Format would
        /// otherwise render a null argument as an empty string. For example, name "port" with value
        /// null yields a message that shows "null" where the value goes.
        /// </summary>
        public ArgumentInvalidException(string name, object value) :
            base(string.Format(ErrorMessages.ArgumentInvalidExceptionWithValue, name, (value == null) ? "null" : value))
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// Used only when an instance is deserialized; publishVariant is not assigned here.
        /// </summary>
        protected ArgumentInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Умное исключение "Значение вне диапазона". Если конечные точки диапазона - обычные объекты, данное исключение будет вести себя точно так же, как и встроенное исключение .net-а
    // Если же объекты обладают перегрузкой ToString, то, в отличие от базового исключения, данное исключение содержит информацию о диапазоне в сообщении
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ArgumentOutOfRangeExceptionWithRange : ArgumentOutOfRangeException
    {
        /// <summary>
        /// actualValue goes to the base as its own argument, so it stays available through
        /// ActualValue, while only the formatted range text becomes the message. Borders are
        /// rendered with ToString, so borders 1 and 10 appear as "1" and "10", and an object
        /// without an override shows its type name.
        /// </summary>
        public ArgumentOutOfRangeExceptionWithRange(string paramName, Object actualValue, Object rangeLowBorder, Object rangeHighBorder) : 
            base(paramName, actualValue, string.Format(ErrorMessages.ArgumentOutOfRangeExceptionWithRange, rangeLowBorder, rangeHighBorder)) {}

        /// <summary>
        /// Forwards deserialization to ArgumentOutOfRangeException, which restores its own stored
        /// state.
        /// </summary>
        protected ArgumentOutOfRangeExceptionWithRange(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Значение перечисления EnumType обрабатывается неожиданным образом
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class EnumValueIsUnexpectedException<EnumType> : DifferentPublishException
    {
        /// <summary>
        /// EnumType has no constraint, so any type can be used; typeof(EnumType) is formatted as
        /// the type's full name, and an enum value without a defined name is shown as its number.
        /// </summary>
        public EnumValueIsUnexpectedException(EnumType value) : base(string.Format(ErrorMessages.EnumValueIsUnexpectedException, typeof(EnumType), value))
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// Each closed generic type such as EnumValueIsUnexpectedException&lt;SomeEnum&gt; is a
        /// separate type, so deserialization needs that same type argument.
        /// </summary>
        protected EnumValueIsUnexpectedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Не удалось получить типы, которые реализуют интерфейс
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class GetInterfaceImplementsTypesException : DifferentPublishException
    {
        /// <summary>
        /// The failure that prevented listing the implementing types is kept as the inner
        /// exception; only the interface name reaches the message.
        /// </summary>
        public GetInterfaceImplementsTypesException(string interfaceName, Exception inner) : base(string.Format(ErrorMessages.GetInterfaceImplementsTypesException, interfaceName), inner)
        { publishVariant = PublishVariants.Anyway; }

        protected GetInterfaceImplementsTypesException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Ошибка при обработке изменения какого-либо свойства
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class GeneralEventProcessingException : DifferentPublishException
    {
        /// <summary>
        /// sender is formatted with ToString, so a null sender leaves its place in the message
        /// empty.
        /// </summary>
        public GeneralEventProcessingException(string eventName, object sender, Exception inner) : base(string.Format(ErrorMessages.GeneralEventProcessingException, eventName, sender), inner)
        { publishVariant = PublishVariants.Anyway; }

        protected GeneralEventProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


    /////////////////////////////////////////////////////////////////////////////////////
    // Объект, требующий единственного запуска (например, объект, чей метод Start не является синхронным), уже запущен
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ObjectAlreadyRunningException : DifferentPublishException
    {
        /// <summary>
        /// obj is formatted with ToString, so the message names the running object only as far as
        /// its ToString describes it.
        /// </summary>
        public ObjectAlreadyRunningException(object obj) : base(string.Format(ErrorMessages.ObjectAlreadyRunningException, obj))
        { publishVariant = PublishVariants.Anyway; }

        protected ObjectAlreadyRunningException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Указанная асинхронная операция уже запущена
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class AsyncOperationAlreadyRunningException : DifferentPublishException
    {
        /// <summary>
        /// The template is passed unformatted, so any braces in it are kept literally instead of
        /// being read as placeholders.
        /// </summary>
        public AsyncOperationAlreadyRunningException() : base(ErrorMessages.AsyncOperationAlreadyRunningException)
        { publishVariant = PublishVariants.Anyway; }

        protected AsyncOperationAlreadyRunningException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Свойство объекта уже установлено
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class PropertyAlreadySetException : DifferentPublishException
    {
        /// <summary>
        /// Same pattern as the other property exceptions: only the property name is substituted
        /// into the template.
        /// </summary>
        public PropertyAlreadySetException(string name) : base(string.Format(ErrorMessages.PropertyAlreadySetException, name))
        { publishVariant = PublishVariants.Anyway; }

        protected PropertyAlreadySetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Свойство объекта не установлено
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class PropertyNotSetException : DifferentPublishException
    {
        /// <summary>
        /// Paired with PropertyAlreadySetException; both carry only the property name.
        /// </summary>
        public PropertyNotSetException(string name) : base(string.Format(ErrorMessages.PropertyNotSetException, name))
        { publishVariant = PublishVariants.Anyway; }

        protected PropertyNotSetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Свойство объекта недопустимо
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class PropertyInvalidException : DifferentPublishException
    {
        /// <summary>
        /// Says only that the property value is not acceptable; the value itself is not included.
        /// </summary>
        public PropertyInvalidException(string name) : base(string.Format(ErrorMessages.PropertyInvalidException, name))
        { publishVariant = PublishVariants.Anyway; }

        protected PropertyInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }




    /////////////////////////////////////////////////////////////////////////////////////
    // Объект не был освобождён гарантированным образом
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class DisposeException : DifferentPublishException
    {
        /// <summary>
        /// inner defaults to null, so the exception can be raised with or without an underlying
        /// cause from the disposal.
        /// </summary>
        public DisposeException(object obj, Exception inner = null) : base(string.Format(ErrorMessages.DisposeException, obj), inner)
        { publishVariant = PublishVariants.Anyway; }

        protected DisposeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Объект не был проинициализирован в нужной последовательности, получен сигнал о нарушении последовательности в работе
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ObjectNotInitializedException : DifferentPublishException
    {
        /// <summary>
        /// obj is formatted with ToString; the optional inner carries the failure that revealed the
        /// wrong initialization order.
        /// </summary>
        public ObjectNotInitializedException(object obj, Exception inner = null) :
            base(string.Format(ErrorMessages.ObjectNotInitializedException, obj), inner)
        { publishVariant = PublishVariants.Anyway; }

        protected ObjectNotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /////////////////////////////////////////////////////////////////////////////////////
    // Не удалось создать объект objName с параметром param
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ObjectCreatingException : DifferentPublishException
    {
        /// <summary>
        /// Both public constructors produce the same message; they differ only in whether an inner
        /// exception is attached.
        /// </summary>
        public ObjectCreatingException(string objName, string param) : base(string.Format(ErrorMessages.ObjectCreatingException, objName, param))
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// Used when object creation failed with an exception that should stay reachable through
        /// InnerException.
        /// </summary>
        public ObjectCreatingException(string objName, string param, Exception inner) : base(string.Format(ErrorMessages.ObjectCreatingException, objName, param), inner)
        { publishVariant = PublishVariants.Anyway; }

        protected ObjectCreatingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Проверка контрольной суммы не пройдена
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class WrongChecksumException : DifferentPublishException
    {
        /// <summary>
        /// Like AsyncOperationAlreadyRunningException, the template is used as-is without
        /// formatting.
        /// </summary>
        public WrongChecksumException(Exception inner = null) : base(ErrorMessages.WrongChecksumException, inner)
        { publishVariant = PublishVariants.Anyway; }

        protected WrongChecksumException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Передан некорректный диапазон
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class RangeInvalidException : DifferentPublishException
    {
        /// <summary>
        /// With two int arguments this overload is chosen; a call mixing int and double resolves to
        /// the double overload through implicit conversion.
        /// </summary>
        public RangeInvalidException(int low, int high) : base(string.Format(ErrorMessages.RangeInvalidException, low, high))
        { publishVariant = PublishVariants.Anyway; }
        /// <summary>
        /// Doubles are formatted with the current culture, so the decimal separator in the message
        /// follows the thread's culture.
        /// </summary>
        public RangeInvalidException(double low, double high) : base(string.Format(ErrorMessages.RangeInvalidException, low, high))
        { publishVariant = PublishVariants.Anyway; }

        protected RangeInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /////////////////////////////////////////////////////////////////////////////////////
    // Невозможно выполнить конвертирование байтового массива в структуру
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ByteArrayToStructureException : DifferentPublishException
    {
        /// <summary>
        /// The parameter order differs from the template order: structureType, structureSize,
        /// byteArraySize, flags fill placeholders 0 to 3. For example, MarshalTools reading an
        /// 8-byte structure from a 6-byte segment without AllowShorterArray passes (6, type, 8,
        /// flags).
        /// </summary>
        public ByteArrayToStructureException(int byteArraySize, Type structureType, int structureSize, ByteArrayToStructureFlags flags, Exception inner = null) :
            base(string.Format(ErrorMessages.ByteArrayToStructureException, structureType, structureSize, byteArraySize, flags), inner)
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// Deserialization forwards to DifferentPublishException like every other type in this
        /// group.
        /// </summary>
        protected ByteArrayToStructureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /////////////////////////////////////////////////////////////////////////////////////
    // Не удалось уместить структуру необходимого типа и размера в байтовом массиве переданного размера
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class StructureToByteArrayException : DifferentPublishException
    {
        /// <summary>
        /// Arguments keep template order; MarshalTools raises this when the target segment is
        /// shorter than Marshal.SizeOf of the structure, or wraps a marshalling failure as inner.
        /// </summary>
        public StructureToByteArrayException(Type structureType, int structureSize, int byteArraySize, Exception inner = null) :
            base(string.Format(ErrorMessages.StructureToByteArrayException, structureType, structureSize, byteArraySize), inner)
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// Nothing beyond the base state is restored.
        /// </summary>
        protected StructureToByteArrayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    #endregion Используемые в разных режимах работы - однотипные исключения, публикуемые публично и не публикуемые
    #endregion Общие исключения
}
