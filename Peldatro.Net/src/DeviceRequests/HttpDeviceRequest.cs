using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using log4net;

using Peldatro.Log4net.Extensions;
#pragma warning disable 618
#pragma warning restore 618


namespace Peldatro.Net.DeviceRequests
{
    /// <summary>
    /// Запрос, выполняемый к устройству по протоколу HTTP.
    /// </summary>
    public class HttpDeviceRequest : SharedDeviceRequest
    {
        /// <summary>
        /// URI.
        /// </summary>
        public Uri Uri { get; private set; }
        /// <summary>
        /// Настройки, используемые запросом.
        /// </summary>
        public new HttpDeviceRequestParams RequestParams => (HttpDeviceRequestParams)base.RequestParams;



        protected override bool DoRun(DeviceRequestState state, CancellationToken token)
        {
            HttpWebRequest request;
            try
            {
                if (ServicePointManager.DefaultConnectionLimit < int.MaxValue) ServicePointManager.DefaultConnectionLimit = int.MaxValue;
                request = (HttpWebRequest)WebRequest.Create(Uri);

                // Установка параметров запроса.
                request.Method = RequestParams.Method;
                request.Timeout = (int)RequestParams.ConnectTimeout.TotalMilliseconds;
                request.ReadWriteTimeout = (int)RequestParams.ReadWriteTimeout.TotalMilliseconds;
                request.Proxy = null;

                // Если требуется - выполнение авторизации с параметрами из кеша аутентификации.
                bool useBasic = false;
                if (RequestParams.UseAuthenticationCache)
                {
                    var authParameters = AuthenticationCache.Instance.GetAuthParameters(Uri.GetComponents(UriComponents.HostAndPort, UriFormat.Unescaped));
                    if (authParameters != null)
                    {
                        string authString = HttpAuthentication.GetAuthorizationHeadValue(authParameters, RequestParams.Login, RequestParams.Password, Uri.PathAndQuery, request.Method);
                        if (!string.IsNullOrEmpty(authString))
                        {
                            request.Headers.Add("Authorization", authString);
                            useBasic = true;
                        }
                    }
                }

                // Если требуется - выполнение базовой авторизации.
                if (!useBasic && RequestParams.UseBasicAuth)
                {
                    request.Headers.Add("Authorization: Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(RequestParams.Login + ":" + RequestParams.Password)));
                }

                // Если есть данные для отправки - установка.
                if (RequestParams.ContentData != null)
                {
                    request.ContentLength = RequestParams.ContentData.Length;
                    request.ContentType = RequestParams.ContentType;
                }


                using (token.Register(() => AbortRequest(request)))
                {
                    // Если есть данные для отправки - отправка.
                    if (RequestParams.ContentData != null)
                    {
                        using (Stream requestStream = request.GetRequestStream()) requestStream.Write(RequestParams.ContentData, 0, RequestParams.ContentData.Length);
                    }


                    // Получение ответа.
                    using (WebResponse response = request.GetResponse())
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
                            {
                                // Установка признака начала работы внутреннего запроса.
                                OnInnerRequestRunning(state);

                                // Цикл обработки строк ответа.
                                try
                                {
                                    for (; ; )
                                    {
                                        // Проверка прерывания.
                                        if (token.IsCancellationRequested) return false;

                                        string dataLine = reader.ReadLine();

                                        // Повторная проверка прерывания после чтения строки.
                                        if (token.IsCancellationRequested) return false;

                                        if (dataLine == null) break;

                                        if (log.IsVerboseEnabled) log.VerboseFormat(LogMessages.DReq_ReceivedData, GetLogPrefix(state.RequestID), dataLine);

                                        OnDataReceived(state, dataLine);
                                    }
                                }
                                finally
                                {
                                    // Установка признака начала завершения работы внутреннего запроса.
                                    OnInnerRequestCompleting(state);
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch
            {
                // При отмене исключение не пробрасывается.
                if (token.IsCancellationRequested) return false;
                throw;
            }
        }

        private void AbortRequest(HttpWebRequest request)
        {
            // Прерывание выполняется в отдельном потоке, т.к. оно может выполняться долго.
            Task.Factory.StartNew(() =>
            {
                try { request.Abort(); } catch { }
            });
        }



        protected override string GetFormattedRequestQuery()
        {
            return Uri.ToString();
        }

        /// <summary>
        /// Возвращает префикс, который следует вывести перед выводимой в журнал строкой, соответствующей запросу.
        /// </summary>
        /// <param name="requestID">Идентификатор запроса.</param>
        /// <returns>Указанная строка.</returns>
        public override string GetLogPrefix(int requestID)
        {
            var log = base.GetLogPrefix(requestID);
            return log.Insert(log.LastIndexOf(']'), string.Format("/{0}:{1}", Uri.Host, Uri.Port));
        }

        public override string ToString()
        {
            return string.Format("{0}(\"{1}\")", GetType().Name, Uri);
        }



        /// <summary>
        /// Создаёт экземпляр <see cref="HttpDeviceRequest"/>.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestParams">Настройки создания запроса.</param>
        public HttpDeviceRequest(Uri uri, HttpDeviceRequestParams requestParams) : base(requestParams)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            Uri = uri;
        }

        /// <summary>
        /// Возвращает разделяемый объект запроса, выполняемого к устройству по протоколу HTTP для указанного URI.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestParams">Настройки создания запроса.</param>
        /// <returns>Либо новый объект <see cref="HttpDeviceRequest"/>, либо ранее созданный с такими же параметрами.</returns>
        public static HttpDeviceRequest GetShared(Uri uri, HttpDeviceRequestParams requestParams)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            if (requestParams == null) throw new ArgumentNullException(nameof(requestParams));

            string sharedKey = string.Format("{0}, {1}, {2}", typeof(HttpDeviceRequest).Name, requestParams, uri);
            return (HttpDeviceRequest)GetShared(sharedKey, () => new HttpDeviceRequest(uri, requestParams));
        }
    }
}
