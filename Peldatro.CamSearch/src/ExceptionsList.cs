using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using System.Runtime.Serialization;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при добавлении (регистрации ) поисковика
    /// </summary>
    [Serializable]
    public class AddSearcherException : DifferentPublishException
    {
        /// <summary>
        /// The searcher type is formatted through Type.ToString(), which gives its full name.
        /// </summary>
        public AddSearcherException(Type searcherType, Exception inner)
            : base(string.Format(ErrorMessages.AddSearcherException, searcherType), inner)
        { publishVariant = PublishVariants.Both; }
        
        /// <summary>
        /// Each [Serializable] exception keeps a protected (SerializationInfo, StreamingContext)
        /// constructor, which .NET uses to rebuild it on deserialization. Remove one, and
        /// deserializing that type fails.
        /// </summary>
        protected AddSearcherException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при попытке вызвать тик таймера фоновым (дочерним) поисковиком
    /// </summary>
    [Serializable]
    public class BackgroundSearchTimerTickException : DifferentPublishException
    {
        /// <summary>
        /// string.Format with no arguments still parses braces. A single "{" or "}" in the resource
        /// string would throw FormatException, while "{{" prints as "{".
        /// </summary>
        public BackgroundSearchTimerTickException(Exception inner)
            : base(string.Format(ErrorMessages.BackgroundSearchTimerTickException), inner)
        { publishVariant = PublishVariants.Both; }
        
        protected BackgroundSearchTimerTickException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при закрытии процесса фонового (в нашем случае дочернего) сканирования
    /// </summary>
    [Serializable]
    public class CompletedDeviceSearchCallbackException : BaseApplicationException
    {
        /// <summary>
        /// This derives from BaseApplicationException, not DifferentPublishException, so it sets no
        /// publish variant. DeviceSearcher publishes it through ExceptionManager instead of
        /// throwing it.
        /// </summary>
        public CompletedDeviceSearchCallbackException(Exception inner)
            : base(string.Format(ErrorMessages.CompletedDeviceSearchCallbackException), inner)
        { }
        
        protected CompletedDeviceSearchCallbackException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при создании информации об устройстве
    /// </summary>
    [Serializable]
    public class CreateDeviceInfoException : DifferentPublishException
    {
        /// <summary>
        /// A null description becomes an empty string, so the message still formats.
        /// </summary>
        public CreateDeviceInfoException(string deviceDescription, Exception inner)
            : base(string.Format(ErrorMessages.CreateDeviceInfoException, deviceDescription ?? ""), inner)
        { publishVariant = PublishVariants.Both; }
        
        protected CreateDeviceInfoException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при попытке добавления устройства через обработчика события найденного устройства поисковиком
    /// </summary>
    [Serializable]
    public class DeviceFoundCallbackException : DifferentPublishException
    {
        /// <summary>
        /// DeviceSearcher publishes this around a failed found-callback instead of throwing it.
        /// </summary>
        public DeviceFoundCallbackException(Exception inner)
            : base(string.Format(ErrorMessages.DeviceFoundCallbackException), inner)
        { publishVariant = PublishVariants.Both; }
        
        protected DeviceFoundCallbackException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при поиске устройства по его MAC-адресу через класс DeviceModelFinder
    /// </summary>
    [Serializable]
    public class DeviceModelFindingException : BaseApplicationException
    {
        /// <summary>
        /// Like CompletedDeviceSearchCallbackException, this derives from BaseApplicationException
        /// and sets no publish variant.
        /// </summary>
        public DeviceModelFindingException(string deviceMac, Exception inner)
            : base(string.Format(ErrorMessages.DeviceModelFindingException, deviceMac), inner)
        { }
        
        protected DeviceModelFindingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при выявлении устройства неизвестной серии
    /// </summary>
    [Serializable]
    public class DeviceSeriesUnknowException : DifferentPublishException
    {
        /// <summary>
        /// Unlike its neighbours, this has no inner exception and does not set publishVariant, so
        /// the base class default applies.
        /// </summary>
        public DeviceSeriesUnknowException(string ip)
            : base(string.Format(ErrorMessages.DeviceSeriesUnknowException, ip))
        { }

        protected DeviceSeriesUnknowException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при получении каналов устройства
    /// </summary>
    [Serializable]
    public class GetDeviceChannelsException : DifferentPublishException
    {
        /// <summary>
        /// Address and port are joined as "host:port", so port 80 gives "host:80".
        /// </summary>
        public GetDeviceChannelsException(string ipAddress, int port, Exception inner)
            : base(string.Format(ErrorMessages.GetDeviceChannelsException, string.Format("{0}:{1}", ipAddress, port)), inner)
        { publishVariant = PublishVariants.Both; }

        /// <summary>
        /// A null ConString gives an empty device part instead of an exception.
        /// </summary>
        public GetDeviceChannelsException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.GetDeviceChannelsException, conString != null ? conString.HttpHost : ""), inner)
        { publishVariant = PublishVariants.Both; }

        protected GetDeviceChannelsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при занятости устройства поиска
    /// </summary>
    [Serializable]
    public class DeviceFinderIsBusyException : DifferentPublishException
    {
        public DeviceFinderIsBusyException(string macAddress)
            : base(string.Format(ErrorMessages.DeviceFinderIsBusyException, macAddress))
        { publishVariant = PublishVariants.Both; }
        
        protected DeviceFinderIsBusyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках в функциях FindDevicePort и FindDevice класса DeviceFinder
    /// </summary>
    [Serializable]
    public class FindDeviceException : DifferentPublishException
    {
        public FindDeviceException(string macAddress)
            : base(string.Format(ErrorMessages.FindDeviceException, macAddress))
        { publishVariant = PublishVariants.Both; }

        public FindDeviceException(string macAddress, Exception inner)
            : base(string.Format(ErrorMessages.FindDeviceException, macAddress), inner)
        { publishVariant = PublishVariants.Both; }
        
        protected FindDeviceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при получении ссылки устройства
    /// </summary>
    [Serializable]
    public class RestoreDeviceException : DifferentPublishException
    {
        /// <summary>
        /// The first placeholder gets "model (host)", with each part replaced by an empty string
        /// when null. A null model and null ConString give " ()". The second placeholder gets the
        /// MAC address.
        /// </summary>
        public RestoreDeviceException(string model, ConString conString, string macAddress)
            : base(string.Format(ErrorMessages.RestoreDeviceException, string.Format("{0} ({1})", model ?? "", conString != null ? conString.HttpHost : ""), macAddress))
        { publishVariant = PublishVariants.Both; }

        public RestoreDeviceException(string model, ConString conString, string macAddress, Exception inner)
            : base(string.Format(ErrorMessages.RestoreDeviceException, string.Format("{0} ({1})", model ?? "", conString != null ? conString.HttpHost : ""), macAddress), inner)
        { publishVariant = PublishVariants.Both; }

        protected RestoreDeviceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при работе поискового алгоритма открытого VPN
    /// </summary>
    [Serializable]
    public class VpnSearchException : DifferentPublishException
    {
        public VpnSearchException(Exception inner)
            : base(string.Format(ErrorMessages.VpnSearchException), inner)
        { publishVariant = PublishVariants.Both; }
        
        protected VpnSearchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при работе запуске полного сканирования
    /// </summary>
    [Serializable]
    public class StartSearchException : DifferentPublishException
    {
        /// <summary>
        /// Start and stop failures use PublishVariants.Log, while the other
        /// DifferentPublishException types here that set a variant use Both.
        /// </summary>
        public StartSearchException(Exception inner)
            : base(string.Format(ErrorMessages.StartSearchException), inner)
        { publishVariant = PublishVariants.Log; }
        
        protected StartSearchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение, генерируемое при ошибках, возникающих при остановке полного сканирования, запущенного фоновым сканированием устройств
    /// </summary>
    [Serializable]
    public class StopSearchException : DifferentPublishException
    {
        public StopSearchException(Exception inner)
            : base(string.Format(ErrorMessages.StopSearchException), inner)
        { publishVariant = PublishVariants.Log; }
        
        protected StopSearchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
