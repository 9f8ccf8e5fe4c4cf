/*
 * Wraps the camera's audio_cgi endpoint to read and change the microphone input mode and the
 * headphone output mode. Every public method follows the same path. It builds a GET path and sends
 * it through HttpSource.GetCameraResponse, using the connection string and timeout aggregator held
 * by BaseCgiHelper. ThrowExceptionIfErrorRespose then rejects error responses, and one key is read
 * out of the parsed BodyLines table. Getters wrap failures in CameraParamsReceptionException and
 * setters in CameraParamsSetException, each tagged with the method name. A ThreadAbortException is
 * caught separately so it is never wrapped.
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
    /// Клиент Audio_cgi 
    /// cgi для настроек режимов работы каналов ввода\ввывода аудио
    /// иными словами работа с микрофоном и аудиорезистом через webинтерфейс
    /// </summary>
    class AudioCgiHelper : BaseCgiHelper
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString"Строка подключения к камере></param>
        /// <param name="networkTimeouts">Аггрегатор сетевых таймаутов</param>
        public AudioCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }

        /// <summary>
        /// Получить текущий режим работы микрофона
        /// </summary>
        public string GetAudioInput()
        {
            // Stays empty when the reply has no audioinput entry, so callers cannot tell a missing
            // key from an empty mode.
            string res = "";
            try
            {
                var requestStr = "/cgi-bin/audio_cgi?action=getaudioinput";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                // The error check runs before parsing, so an error body never reaches
                // ParseGetAudioInputResponse.
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                res = ParseGetAudioInputResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "GetAudioInput", e);
            }
            return res;
        }

        /// <summary>
        /// Установить режим работы микрофона
        /// </summary>
        public bool SetAudioInput(string inputString)
        {
            bool res = false;
            try
            {
                // inputString is appended to the query as-is with no escaping, so the caller must
                // pass a value that is already valid inside a query string.
                var requestStr = "/cgi-bin/audio_cgi?action=setaudioinput&AudioInputTypes=" + inputString;
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                // True only if the reply contains a result entry that parses as a boolean true.
                res = ParseSetAudioInputResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "SetAudioInput", e);
            }
            return res;
        }

        /// <summary>
        /// Получить текущий режим работы выхода на наушники
        /// </summary>
        public string GetAudioOutput()
        {
            string res = "";
            try
            {
                var requestStr = "/cgi-bin/audio_cgi?action=getaudiooutput";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                res = ParseGetAudioOutputResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "GetAudioOutput", e);
            }
            return res;
        }

        /// <summary>
        /// Установить режим работы выхода на наушники
        /// </summary>
        public bool SetAudioOutput(string outputString)
        {
            bool res = false;
            try
            {
                // Note the parameter name here is Outputtypes, spelled and cased differently from
                // the input setter's AudioInputTypes.
                var requestStr = "/cgi-bin/audio_cgi?action=setaudiooutput&Outputtypes=" + outputString;
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                // Reuses the input-set parser because the set-output reply is also read from the
                // result key.
                res = ParseSetAudioInputResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "SetAudioOutput", e);
            }
            return res;
        }

        /// <summary>
        /// разбор полученных хэштаблиц
        /// </summary>
        private string ParseGetAudioInputResponse(Hashtable respBodyLines)
        {
            string res = "";
            string key = "audioinput";
            // Both an empty table and a table without the key return "".
            if (respBodyLines.Count > 0 && respBodyLines.Contains(key))
                res = respBodyLines[key].ToString();
            return res;
        }

        /// <summary>
        /// разбор полученных хэштаблиц
        /// </summary>
        private string ParseGetAudioOutputResponse(Hashtable respBodyLines)
        {
            string res = "";
            string key = "audiooutput";
            // Same lookup as the input parser but on the audiooutput key.
            if (respBodyLines.Count > 0 && respBodyLines.Contains(key))
                res = respBodyLines[key].ToString();
            return res;
        }
        
        /// <summary>
        /// разбор полученных хэштаблиц
        /// </summary>
        private bool ParseSetAudioInputResponse(Hashtable respBodyLines)
        {
            bool res = false;
            string key = "result";
            if (respBodyLines.Count > 0 && respBodyLines.Contains(key))
                res = Convert.ToBoolean(respBodyLines[key].ToString());
            return res;
        }
    }
}
