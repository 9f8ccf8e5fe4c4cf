/*
 * Reads and writes the TalkKey value through the camera's keyex_cgi endpoint. GetTalkKey sends
 * action=get and returns the talkkey entry of the parsed reply, or an empty string when the entry
 * is absent. SetTalkKey URL-escapes the value and sends action=set. Both methods check the reply
 * with ThrowExceptionIfErrorRespose. They rewrap other failures, except ThreadAbortException, in
 * CameraParamsReceptionException.
 */
using System;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Клиент keyex_cgi
    /// </summary>
    class KeyExCgiHelper : BaseCgiHelper
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString"Строка подключения к камере></param>
        /// <param name="networkTimeouts">Аггрегатор сетевых таймаутов</param>
        public KeyExCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }

        /// <summary>
        /// Получить обычный ключ
        /// </summary>
        public string GetTalkKey()
        {
            string result = "";
            try
            {
                var requestStr = "/cgi-bin/keyex_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                result = ParseGetTalkKeyResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "GetTalkKey", e);
            }
            return result;
        }

        /// <summary>
        /// Установить обычный ключ
        /// </summary>
        public void SetTalkKey(string key)
        {
            try
            {
                // EscapeDataString percent-encodes reserved characters, so "a b&c" becomes
                // "a%20b%26c". A null key is turned into "" first because EscapeDataString throws
                // on null, which sends "&TalkKey=".
                var requestStr = "/cgi-bin/keyex_cgi?action=set&TalkKey="+Uri.EscapeDataString(key ?? "");
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "SetTalkKey", e);
            }
        }


        /// <summary>
        /// Разобрать полученные от камеры хэштаблицы с параметрами
        /// </summary>
        private string ParseGetTalkKeyResponse(System.Collections.Hashtable bodyLines)
        {
            string res = "";
            string key = "talkkey";
            // A reply without talkkey yields "".
            if (bodyLines.Contains(key))
                res = bodyLines[key].ToString();
            return res;
        }
    }
}
