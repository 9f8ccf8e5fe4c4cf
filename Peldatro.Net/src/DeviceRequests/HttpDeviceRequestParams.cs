/*
 * Extends the general device-request settings with what an HTTP call needs: authentication mode
 * and credentials, connect and read/write timeouts, the method, and an optional body with its
 * content type. The constructor fills in defaults and rejects inconsistent combinations before it
 * stores the values. ToString splices these fields into the base class's text. GetShared builds
 * its lookup key from that text, so equal settings map to one shared request object.
 */
using System;
using System.Text;



namespace Peldatro.Net.DeviceRequests
{
    /// <summary>
    /// Контейнер параметров HTTP-запроса к устройству.
    /// </summary>
    public class HttpDeviceRequestParams : DeviceRequestParams
    {
        /// <summary>
        /// Использовать кеш аутентификации.
        /// </summary>
        public bool UseAuthenticationCache { get; }
        /// <summary>
        /// Использовать базовый тип аутентификации.
        /// </summary>
        public bool UseBasicAuth { get; }
        /// <summary>
        /// Логин для авторизации при создании запроса.
        /// </summary>
        public string Login { get; }
        /// <summary>
        /// Пароль для авторизации при создании запроса.
        /// </summary>
        public string Password { get; }
        /// <summary>
        /// Тайм-аут соединения для запроса.
        /// </summary>
        public TimeSpan ConnectTimeout { get; }
        /// <summary>
        /// Тайм-аут чтения/записи для запроса.
        /// </summary>
        public TimeSpan ReadWriteTimeout { get; }
        /// <summary>
        /// HTTP-метод запроса.
        /// </summary>
        public string Method { get; }
        /// <summary>
        /// Тело запроса.
        /// </summary>
        public byte[] ContentData { get; }
        /// <summary>
        /// Тип тела запроса.
        /// </summary>
        public string ContentType { get; }



        /// <summary>
        /// Each pair is written as ", Name=value" with a leading comma, because the whole block is
        /// appended after the base class's last field.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat(", {0}={1}", nameof(UseAuthenticationCache), UseAuthenticationCache);
            stringBuilder.AppendFormat(", {0}={1}", nameof(UseBasicAuth), UseBasicAuth);
            // Login and password appear only when an authentication mode is on; otherwise they
            // leave the text and the shared key unchanged.
            if (UseAuthenticationCache || UseBasicAuth)
            {
                stringBuilder.AppendFormat(", {0}={1}", nameof(Login), Login);
                // A null or empty password is written as is; any other is replaced by "#" plus the
                // eight-digit hex form of its string hash.
                stringBuilder.AppendFormat(", {0}={1}", nameof(Password), string.IsNullOrEmpty(Password) ? Password : "#" + Password.GetHashCode().ToString("X8"));
            }
            stringBuilder.AppendFormat(", {0}={1}", nameof(ConnectTimeout), ConnectTimeout);
            stringBuilder.AppendFormat(", {0}={1}", nameof(ReadWriteTimeout), ReadWriteTimeout);
            stringBuilder.AppendFormat(", {0}={1}", nameof(Method), Method);
            // The body is decoded as UTF-8 for display, and a null body prints as empty quotes.
            stringBuilder.AppendFormat(", {0}=\"{1}\"", nameof(ContentData), ContentData == null ? "" : Encoding.UTF8.GetString(ContentData));
            stringBuilder.AppendFormat(", {0}=\"{1}\"", nameof(ContentType), ContentType);
            var baseString = base.ToString();
            // LastIndexOf(')') finds the closing parenthesis of the base text, so the HTTP fields
            // land inside it, right after Description.
            return baseString.Insert(baseString.LastIndexOf(')'), stringBuilder.ToString());
        }



        /// <summary>
        /// The restart-interval and run-delay defaults are applied before the base call, and
        /// exceptions are always published. The base constructor still rejects negative values.
        /// </summary>
        public HttpDeviceRequestParams(bool restartOnError = false, bool restartOnSuccess = false, TimeSpan? restartMinInterval = null, TimeSpan? runDelay = null, bool useAuthenticationCache = false, bool useBasicAuth = false, string login = null, string password = null, TimeSpan? connectTimeout = null, TimeSpan? readWriteTimeout = null, string method = "GET", byte[] contentData = null, string contentType = null, Func<InnerRequestErrorInfo, TimeSpan?> getRestartMinInterval = null, string description = null) : base(restartOnError, restartOnSuccess, restartMinInterval ?? TimeSpan.FromSeconds(2), runDelay ?? TimeSpan.Zero, restartOnSuccess, true, getRestartMinInterval, description) // Если установлен флаг перезапуска при удачном завершении, запрос является долгосрочным, в противном случае кратковременным.
        {
            // Whenever the cache or basic authentication is enabled, both credentials must be
            // non-null, though empty strings pass.
            if ((useAuthenticationCache || useBasicAuth) && login == null) throw new ArgumentNullException(nameof(login));
            if ((useAuthenticationCache || useBasicAuth) && password == null) throw new ArgumentNullException(nameof(password));
            // Both timeouts default to 30 seconds; zero is accepted and only negative values
            // throw.
            if (connectTimeout == null) connectTimeout = TimeSpan.FromSeconds(30);
            else if (connectTimeout < TimeSpan.Zero) throw new ArgumentInvalidException(nameof(connectTimeout));
            if (readWriteTimeout == null) readWriteTimeout = TimeSpan.FromSeconds(30);
            else if (readWriteTimeout < TimeSpan.Zero) throw new ArgumentInvalidException(nameof(readWriteTimeout));
            // The method only has to be non-blank; it is not checked against known HTTP verbs.
            if (string.IsNullOrWhiteSpace(method)) throw new ArgumentInvalidException(nameof(method));
            // A body requires a non-blank content type, but a content type without a body is
            // allowed.
            if (contentData != null && string.IsNullOrWhiteSpace(contentType)) throw new ArgumentInvalidException(nameof(contentType));

            UseAuthenticationCache = useAuthenticationCache;
            UseBasicAuth = useBasicAuth;
            Login = login;
            Password = password;
            ConnectTimeout = (TimeSpan)connectTimeout;
            ReadWriteTimeout = (TimeSpan)readWriteTimeout;
            Method = method;
            ContentData = contentData;
            ContentType = contentType;
        }
    }
}
