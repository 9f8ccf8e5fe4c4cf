/*
 * Sends intercom_cgi HTTP requests to a B-Series device to read and write its intercom settings
 * and alarm-signal delay, read its firmware version, and trigger a door output. Each public method
 * builds a query string and sends it through HttpSource using the connection string and timeouts
 * given to the base class. The reply is checked with ThrowExceptionIfErrorRespose, and its
 * key/value lines are then read by a private parsing helper. Setters append their parameters to
 * the query through a ref string. Failures other than a thread abort are wrapped in a reception or
 * set exception that names the operation.
 */
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Запросы к устройствам Peldatro B-Series по intercom_cgi.
    /// </summary>
    internal class IntercomCgiRequest : BSeriesCgiRequest
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="conString">Строка подключения к устройству.</param>
        /// <param name="networkTimeouts">Предоставляет доступ к таймаутам при выполнении запросов к камере по сети.</param>
        public IntercomCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }


        #region Методы
        /// <summary>
        /// Получение настроек громкой связи.
        /// </summary>
        /// <returns>Настройки громкой связи.</returns>
        public MultiuserIntercomOptions GetMultiuserIntercomOptions()
        {
            // Holds default-constructed settings until the reply passes the error check, and is
            // then replaced by the parsed result.
            var options = new MultiuserIntercomOptions();
            try
            {
                const string requestStr = "/cgi-bin/intercom_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                // The error check runs before parsing, so an error reply surfaces as the wrapped
                // exception instead of being parsed as settings.
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);

                // ParseGetResponse converts the device's second values into milliseconds.
                options = ParseGetResponse(response.BodyLines);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Every failure is wrapped in CameraParamsReceptionException together with the
                // options type name, including Convert.ToInt32 errors raised while parsing.
                throw new CameraParamsReceptionException(conString, nameof(MultiuserIntercomOptions), ex);
            }

            return options;
        }

        /// <summary>
        /// Установка настроек громкой связи.
        /// </summary>
        public void SetMultiuserIntercomOptions(MultiuserIntercomOptions options)
        {
            try
            {
                string requestStr = "/cgi-bin/intercom_cgi?action=set";
                // FillSetRequest appends every field after "action=set", so the times, apartment
                // number, door code and its flags are always sent, whether or not they changed.
                FillSetRequest(options, ref requestStr);

                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, nameof(MultiuserIntercomOptions), ex);
            }
        }

        /// <summary>
        /// Получение версии прошивки МС.
        /// </summary>
        /// <returns>Версия прошивки.</returns>
        public string GetMCFirmwareVersion()
        {
            string fwVersion = "";
            try
            {
                const string requestStr = "/cgi-bin/intercom_cgi?action=fwversion";
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);

                fwVersion = ParseGetMCFirmwareResponse(response.BodyLines);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Unlike the other getters, this failure is published as OperationNotSupported, so
                // a device that lacks the action is reported as not having the feature.
                throw new CameraParamsReceptionException(conString, nameof(GetMCFirmwareVersion), ex, "", PublishVariants.OperationNotSupported);
            }

            return fwVersion;
        }

        /// <summary>
        /// Получение задержки посылки тревожного сигнала
        /// </summary>
        /// <returns>Задержка посылки тревожного сигнала</returns>
        public int? GetSosDelay()
        {
            int? sosDelay = 0;
            try
            {
                // The delay is read from the same action=get reply that carries the intercom
                // settings.
                const string requestStr = "/cgi-bin/intercom_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);

                // Becomes null when the reply has no sosdelay key, so the caller gets null rather
                // than the initial 0.
                sosDelay = ParseGetSosDelayResponse(response.BodyLines);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, nameof(GetSosDelay), ex);
            }

            return sosDelay;
        }

        /// <summary>
        /// Установка задержки посылки тревожного сигнала
        /// </summary>
        /// <param name="sosDelay">Задержка посылки тревожного сигнала в секундах</param>
        public void SetSosDelay(int? sosDelay)
        {
            try
            {
                const string requestStr = "/cgi-bin/intercom_cgi?action=set";
                // The length of the bare request is kept so the code can tell whether
                // FillSetSosDelayRequest appended anything.
                var dataLen = requestStr.Length;
                string request = requestStr;
                FillSetSosDelayRequest(sosDelay, ref request);
                // With a null delay nothing is appended and no request is sent; with 30 the
                // request gains "&SosDelay=30" and is sent.
                if (request.Length != dataLen)
                {
                    CameraResponse response = HttpSource.GetCameraResponse(request, conString, networkTimeouts);
                    ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, nameof(SetSosDelay), ex);
            }
        }

        /// <summary>
        /// Активация выхода intercom
        /// </summary>
        /// <param name="outputNum">Номер выхода, 0 - основной выход, 1 - альтернативный выход</param>
        public void ActivateOutput(int outputNum, int timeoutMs, CancellationToken token = default)
        {
            try
            {
                // Any value other than 0 selects altdoor, so 1, 2 and -1 all trigger the
                // alternative output.
                var requestStr = "/cgi-bin/intercom_cgi?action=" + (outputNum == 0 ? "maindoor" : "altdoor");
                // The caller's timeoutMs and token are used here instead of the shared network
                // timeouts.
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, timeoutMs, 0, (Func<string, string>)null, token);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, nameof(ActivateOutput), ex);
            }
        }

        /// <summary>
        /// Активация выхода intercom
        /// </summary>
        public async Task ActivateOutputAsync(int outputNum, CancellationToken cancelToken)
        {
            try
            {
                // Unlike the synchronous overload, this builds an absolute http URL from HttpHost,
                // because GetResponseAsync is given a Uri.
                var host = "http://" + conString.HttpHost;
                var requestStr = host + "/cgi-bin/intercom_cgi?action=" + (outputNum == 0 ? "maindoor" : "altdoor");
                var uri = new Uri(requestStr);

                CameraResponse response = await HttpSource.GetResponseAsync(uri, conString, networkTimeouts,
                    null, null, cancelToken).ConfigureAwait(false);

                // Here the error check receives the full URL, not only the path.
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (Exception ex)
            {
                // There is no ThreadAbortException filter here, so every exception is wrapped in
                // CameraParamsSetException, including one raised when cancelToken is cancelled.
                throw new CameraParamsSetException(conString, nameof(ActivateOutputAsync), ex);
            }
        }
        #endregion


        #region Вспомогательные методы
        /// <summary>
        /// Получение настроек громкой связи из ответа устройства.
        /// </summary>
        private MultiuserIntercomOptions ParseGetResponse(Hashtable respBodyLines)
        {
            // Fields whose key is missing from the reply keep the values set by the
            // MultiuserIntercomOptions constructor.
            MultiuserIntercomOptions options = new MultiuserIntercomOptions();

            // Времена устройство выдает в секундах, в настройках они хранятся в миллисекундах.
            var key = "dooropentime";
            if (respBodyLines.Contains(key))
            {
                // For example, dooropentime 5 becomes DoorOpenTime 5000.
                options.DoorOpenTime = Convert.ToInt32(respBodyLines[key]) * 1000; // Время открытия двери
            }

            key = "calltimeout";
            if (respBodyLines.Contains(key))
            {
                options.CallTimeout = Convert.ToInt32(respBodyLines[key]) * 1000; // Время до автоматического сброса вызова
            }

            key = "talktimeout";
            if (respBodyLines.Contains(key))
            {
                options.TalkTimeout = Convert.ToInt32(respBodyLines[key]) * 1000; // Время на переговоры
            }

            key = "conciergeapartment";
            if (respBodyLines.Contains(key))
            {
                // The apartment number is not a time, so it is not scaled.
                options.ConciergeApartment = Convert.ToInt32(respBodyLines[key]); // Номер квартиры консьержа
            }

            key = "dooropenmode"; // on - открыта постоянно, off - по запросу
            if (respBodyLines.Contains(key))
            {
                // Any value other than exactly "on", including "ON", reads as false; the same
                // holds for every on/off key below.
                options.IsKeepDoorsOpenEnabled = (respBodyLines[key].ToString() == "on");
            }

            key = "maindooropenmode"; // состояние основного выхода, on - открыта постоянно, off - по запросу
            if (respBodyLines.Contains(key))
            {
                // The main output goes in first, so KeepDoorsOpen[0] is the main door and the
                // entry added next is the alternative one, the order FillSetRequest reads them in.
                options.KeepDoorsOpen = new System.Collections.Generic.List<bool> { respBodyLines[key].ToString() == "on" };
            }

            key = "altdooropenmode"; // состояние альтернативного выхода, on - открыта постоянно, off - по запросу
            if (respBodyLines.Contains(key))
            {
                // Appends to the list built from maindooropenmode, so the value lands at index 1
                // only when that key was present.
                options.KeepDoorsOpen.Add(respBodyLines[key].ToString() == "on");
            }

            key = "doorcode"; // Код открытия двери
            if (respBodyLines.Contains(key))
            {
                options.DoorCode = respBodyLines[key].ToString();
            }

            key = "doorcodeactive"; // on - открытие двери по коду включено, off - выключено
            if (respBodyLines.Contains(key))
            {
                options.IsDoorCodeEnabled = (respBodyLines[key].ToString() == "on");
            }

            key = "autocollectkeys";
            if (respBodyLines.Contains(key))
            {
                options.IsAutoCollectKeysEnabled = (respBodyLines[key].ToString() == "on");
            }

            return options;
        }

        /// <summary>
        /// Добавление к строке запроса составных параметров, переданных в объекте.
        /// </summary>
        private void FillSetRequest(MultiuserIntercomOptions options, ref string requestStr)
        {
            // Времена устройству передаются в секундах, в настройках они хранятся в миллисекундах.
            requestStr += $"&DoorOpenTime={options.DoorOpenTime / 1000}";
            // Integer division truncates, so a CallTimeout of 2500 ms is sent as 2 s.
            requestStr += $"&CallTimeout={options.CallTimeout / 1000}";
            requestStr += $"&TalkTimeout={options.TalkTimeout / 1000}";
            requestStr += $"&ConciergeApartment={options.ConciergeApartment}";
            // When IsKeepDoorsOpenEnabled is set, the per-output modes are not sent at all, even
            // if KeepDoorsOpen holds values.
            if (options.IsKeepDoorsOpenEnabled != null) // Предпочитаем использование параметра "dooropenmode"
            {
                requestStr += $"&DoorOpenMode={((bool)options.IsKeepDoorsOpenEnabled ? "on" : "off")}";
            }
            else if (options.KeepDoorsOpen != null)
            {
                // The count checks let a one-entry list send only MainDoorOpenMode; entries after
                // the second are ignored.
                if (options.KeepDoorsOpen.Count > 0)
                {
                    requestStr += $"&MainDoorOpenMode={(options.KeepDoorsOpen[0] ? "on" : "off")}";
                }
                if (options.KeepDoorsOpen.Count > 1)
                {
                    requestStr += $"&AltDoorOpenMode={(options.KeepDoorsOpen[1] ? "on" : "off")}";
                }
            }
            requestStr += $"&DoorCode={options.DoorCode}";
            // Booleans are always sent, so DoorCodeActive and AutoCollectKeys go out as off when
            // false rather than being omitted.
            requestStr += $"&DoorCodeActive={(options.IsDoorCodeEnabled ? "on" : "off")}";
            requestStr += $"&AutoCollectKeys={(options.IsAutoCollectKeysEnabled ? "on" : "off")}";
        }

        /// <summary>
        /// Получение версии прошивки МС из ответа устройства.
        /// </summary>
        private string ParseGetMCFirmwareResponse(Hashtable bodyLines)
        {
            var fwversion = "";
            // A missing key gives an empty result instead of raising.
            if (bodyLines.Contains("fwversion"))
                fwversion = bodyLines["fwversion"].ToString();
            return fwversion;
        }

        /// <summary>
        /// Получение задержки посылки тревожного сигнала в секундах из ответа устройства.
        /// </summary>
        private int? ParseGetSosDelayResponse(Hashtable bodyLines)
        {
            // null rather than 0 marks a reply without sosdelay, so callers can tell "not
            // reported" apart from a zero delay.
            int? sosDelay = null;
            string key = "sosdelay";
            if (bodyLines.Contains(key))
                sosDelay = Convert.ToInt32(bodyLines[key]);
            return sosDelay;
        }

        /// <summary>
        /// Добавление к строке запроса задержки посылки тревожного сигнала
        /// </summary>
        private void FillSetSosDelayRequest(int? sosDelay, ref string requestStr)
        {
            // A null value leaves the device setting untouched: nothing is appended, and
            // SetSosDelay sees that the length is unchanged.
            if (sosDelay != null)
                requestStr += $"&SosDelay={sosDelay.Value}";
        }
        #endregion
    }
}
