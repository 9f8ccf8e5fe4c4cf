/*
 * Talks to the camera's intercom_cgi endpoint for several groups of settings. These are the
 * multi-user intercom options, the multicontroller firmware version, the SOS delay and the two
 * door outputs. The options cover door open time, call and talk timeouts, the concierge apartment,
 * door-open mode, door code and automatic key collection. Durations are held in milliseconds on
 * MultiuserIntercomOptions but sent and received in whole seconds. ParseGetResponse therefore
 * multiplies by 1000 and FillSetRequest divides by 1000. On/off flags map to booleans by exact
 * comparison with "on". Every call checks the reply with ThrowExceptionIfErrorRespose and rewraps
 * other failures with the operation name.
 */
using System;
using System.Collections;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Клиент intercom_cgi
    /// </summary>
    class IntercomCgiHelper : BaseCgiHelper
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString"Строка подключения к камере></param>
        /// <param name="networkTimeouts">Аггрегатор сетевых таймаутов</param>
        public IntercomCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }

        /// <summary>
        /// Получить дополнительные настройки подключения БВП задач распределения вызова
        /// </summary>
        public VideoSource.MultiuserIntercomOptions GetMultiuserIntercomOptions()
        {
            VideoSource.MultiuserIntercomOptions res = new VideoSource.MultiuserIntercomOptions();
            try
            {
                var requestStr = "/cgi-bin/intercom_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                // The parser always returns a fresh object, so fields whose keys are missing keep
                // the defaults of a new MultiuserIntercomOptions.
                res = ParseGetResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "MultiuserIntercomOptions", e);
            }
            return res;
        }

        /// <summary>
        /// Установить дополнительные настройки подключения БВП задач распределения вызова
        /// </summary>
        public void SetMultiuserIntercomOptions(VideoSource.MultiuserIntercomOptions options)
        {
            try
            {
                var requestStr = "/cgi-bin/intercom_cgi?action=set";
                // All eight fields are always sent, so values left at their defaults on the passed
                // object are sent too. Starting from the object returned by
                // GetMultiuserIntercomOptions keeps unchanged settings as they are.
                FillSetRequest(options, ref requestStr);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "MultiuserIntercomOptions", e);
            }
        }

        /// <summary>
        /// Получить версию прошивки мультиконтроллера
        /// </summary>
        public string GetMCFirmwareVersion()
        {
            string result = "";
            try
            {
                var requestStr = "/cgi-bin/intercom_cgi?action=fwversion";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                result = ParseGetMCFirmwareResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "GetMCFirmwareVersion", e);
            }
            return result;
        }

        /// <summary>
        /// Получить задержку тревоги при постановкеи снятии с охраны
        /// </summary>
        /// <returns>Задержка тревоги</returns>
        public int? GetSosDelay()
        {
            // A call that reaches the parser replaces this 0 with the parsed value, which is null
            // when sosdelay is absent.
            int? result = 0;
            try
            {
                // Issues the same action=get request as GetMultiuserIntercomOptions but reads only
                // the sosdelay entry.
                var requestStr = "/cgi-bin/intercom_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                result = ParseGetSosDelayResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "GetSosDelay", e);
            }
            return result;
        }

        /// <summary>
        /// Установить задержку тревоги при постановке и снятии с охраны
        /// </summary>
        /// <param name="sosDelay">Задержка тревоги</param>
        public void SetSosDelay(int? sosDelay)
        {
            try
            {
                var requestStr = "/cgi-bin/intercom_cgi?action=set";
                // The path length is kept so a null delay, which appends nothing, can skip the
                // request.
                int lengthStart = requestStr.Length;
                FillSetSosDelayRequest(sosDelay, ref requestStr);
                if (requestStr.Length == lengthStart)
                    return; // Не меняется, запрос не обязателен
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "SetSosDelay", e);
            }
        }

        /// <summary>
        /// Активировать выход
        /// </summary>
        /// <param name="outputNum">Номер выхода</param>
        /// <param name="timeoutMs">Таймаут ожидания ответа</param>
        public void ActivateOutput(int outputNum, int timeoutMs)
        {
            try
            {
                // outputNum 0 selects maindoor; every other value selects altdoor.
                var requestStr = "/cgi-bin/intercom_cgi?action=" + (outputNum==0?"maindoor":"altdoor");
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, timeoutMs);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "ActivateOutput", e);
            }
        }


        /// <summary>
        /// Разобрать полученные от камеры хэштаблицы с параметрами
        /// </summary>
        private VideoSource.MultiuserIntercomOptions ParseGetResponse(Hashtable respBodyLines)
        {
            VideoSource.MultiuserIntercomOptions res = new VideoSource.MultiuserIntercomOptions();
            string key = "dooropentime";
            if (respBodyLines.Contains(key))
                res.DoorOpenTime = Convert.ToInt32(respBodyLines[key])*1000;
            key = "calltimeout";
            if (respBodyLines.Contains(key))
                res.CallTimeout = Convert.ToInt32(respBodyLines[key])*1000;
            key = "talktimeout";
            if (respBodyLines.Contains(key))
                res.TalkTimeout = Convert.ToInt32(respBodyLines[key])*1000;
            key = "conciergeapartment";
            if (respBodyLines.Contains(key))
                res.ConciergeApartment = Convert.ToInt32(respBodyLines[key]);
            key = "dooropenmode";
            if (respBodyLines.Contains(key))
                res.IsKeepDoorsOpenEnabled = (respBodyLines[key].ToString()=="on")?true:false;
            key = "doorcode";
            if (respBodyLines.Contains(key))
                res.DoorCode = respBodyLines[key].ToString();
            key = "doorcodeactive";
            if (respBodyLines.Contains(key))
                res.IsDoorCodeEnabled = (respBodyLines[key].ToString()=="on") ? true : false;
            key = "autocollectkeys";
            if (respBodyLines.Contains(key))
                res.IsAutoCollectKeysEnabled = (respBodyLines[key].ToString() == "on") ? true : false;

            return res;
        }


        /// <summary>
        /// Заполнить запрос
        /// </summary>
        private void FillSetRequest(VideoSource.MultiuserIntercomOptions options, ref string requestStr)
        {
            // Integer division truncates. For example, 2500 ms is sent as 2 and 999 ms as 0, so
            // sub-second parts are lost on the way out.
            requestStr += string.Format("&DoorOpenTime={0}", options.DoorOpenTime/1000);
            requestStr += string.Format("&CallTimeout={0}", options.CallTimeout/1000);
            requestStr += string.Format("&TalkTimeout={0}", options.TalkTimeout/1000);
            requestStr += string.Format("&ConciergeApartment={0}", options.ConciergeApartment);
            // Comparing with true means any other value sends off.
            requestStr += "&DoorOpenMode=" + ((options.IsKeepDoorsOpenEnabled == true) ? "on":"off");
            // DoorCode is concatenated without escaping. A null code concatenates as empty, giving
            // "&DoorCode=".
            requestStr += "&DoorCode=" + options.DoorCode;
            requestStr += "&DoorCodeActive=" + ((options.IsDoorCodeEnabled == true) ? "on" : "off");
            requestStr += "&AutoCollectKeys=" + ((options.IsAutoCollectKeysEnabled == true) ? "on" : "off");
        }


        /// <summary>
        /// Разобрать полученные от камеры хэштаблицы с параметрами
        /// </summary>
        private string ParseGetMCFirmwareResponse(Hashtable bodyLines)
        {
            string res = "";
            string key = "fwversion";
            if (bodyLines.Contains(key))
                res = bodyLines[key].ToString();
            return res;
        }

        /// <summary>
        /// Разобрать полученные от камеры хэштаблицы с параметрами
        /// </summary>
        private int? ParseGetSosDelayResponse(Hashtable bodyLines)
        {
            int? res = null;
            string key = "sosdelay";
            if (bodyLines.Contains(key))
                res = Convert.ToInt32(bodyLines[key]);
            return res;
        }

        /// <summary>
        /// Заполнить запрос
        /// </summary>
        private void FillSetSosDelayRequest(int? sosDelay, ref string requestStr)
        {
            // A null delay leaves the path unchanged, and SetSosDelay uses that to skip the
            // request.
            if (sosDelay != null)
                requestStr += string.Format("&SosDelay={0}", (int)sosDelay);
        }
    }
}
