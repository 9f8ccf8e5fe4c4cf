/*
 * Drives the camera's bezopasnost_cgi endpoint: reading and setting the security status, reading
 * the multicontroller firmware version and firing one of two outputs. The SOS delay is read and
 * written through common_cgi instead. Status values are converted to and from their wire form by
 * BaseCgiHelper.DecodeSecurityStatus and EncodeSecurityStatus. This class only chooses the
 * secstatus key and the SecStatus parameter. Each request goes through
 * HttpSource.GetCameraResponse, then ThrowExceptionIfErrorRespose, then a private parser or
 * request filler. Failures other than ThreadAbortException are rewrapped as reception or set
 * exceptions naming the operation.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using Peldatro.Camera;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.BSeries.Xml;
using System.Xml.Schema;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Клиент bezopasnost_cgi
    /// </summary>
    class BezopasnostCgiHelper : BaseCgiHelper
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString"Строка подключения к камере></param>
        /// <param name="networkTimeouts">Аггрегатор сетевых таймаутов</param>
        public BezopasnostCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }

        /// <summary>
        /// Получить состояние постановки и снятия с охраны
        /// </summary>
        /// <returns>Состяние постановки и снятия с охраны</returns>
        public SecurityStatus GetSecurityStatus()
        {
            // Unknown is also what the parser returns when the reply has no secstatus entry.
            var result = SecurityStatus.Unknown;
            try
            {
                var requestStr = "/cgi-bin/bezopasnost_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                result = ParseGetSecurityStatusResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "SecurityStatus", e);
            }
            return result;
        }

        /// <summary>
        /// Установить состояние постановки и снятия с охраны
        /// </summary>
        /// <param name="status">Состяние постановки и снятия с охраны</param>
        public void SetSecurityStatus(SecurityStatus status)
        {
            try
            {
                var requestStr = "/cgi-bin/bezopasnost_cgi?action=set";
                // Appends the encoded status, giving a path of the form
                // action=set&SecStatus=<encoded value>.
                FillSetRequest(status, ref requestStr);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "SecurityStatus", e);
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
                var requestStr = "/cgi-bin/bezopasnost_cgi?action=fwversion";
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
            // Starts at 0, but a call that reaches the parser replaces it with the parser's value,
            // which is null when sosdelay is absent. Callers therefore see null, not 0, for a
            // missing entry.
            int? result = 0;
            try
            {
                // The delay lives in common_cgi, not bezopasnost_cgi, even though this helper owns
                // it.
                var requestStr = "/cgi-bin/common_cgi?action=get";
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
                var requestStr = "/cgi-bin/common_cgi?action=set";
                // The path length before filling is kept so the method can tell whether
                // FillSetSosDelayRequest added anything.
                int lengthStart = requestStr.Length;
                FillSetSosDelayRequest(sosDelay, ref requestStr);
                // Example: sosDelay null appends nothing, the lengths match, and the method
                // returns without any network call. A value of 30 appends "&SosDelay=30" and the
                // request is sent.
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
                // outputNum 0 selects apply1; every other value, including 1, 2 or -1, selects
                // apply2.
                var requestStr = "/cgi-bin/bezopasnost_cgi?action=" + (outputNum==0?"apply1":"apply2");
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
        private SecurityStatus ParseGetSecurityStatusResponse(Hashtable respBodyLines)
        {
            SecurityStatus res = SecurityStatus.Unknown;
            string key = "secstatus";
            // A missing secstatus entry returns Unknown without calling the decoder.
            if (respBodyLines.Contains(key))
                res = BaseCgiHelper.DecodeSecurityStatus(respBodyLines[key].ToString());
            return res;
        }

        /// <summary>
        /// Заполнить запрос
        /// </summary>
        private void FillSetRequest(SecurityStatus status, ref string requestStr)
        {
            requestStr += "&SecStatus=" + BaseCgiHelper.EncodeSecurityStatus(status);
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
            // A null delay leaves the path unchanged; SetSosDelay relies on this to skip the
            // request.
            if (sosDelay != null)
                requestStr += string.Format("&SosDelay={0}", (int)sosDelay);
        }
    }
}
