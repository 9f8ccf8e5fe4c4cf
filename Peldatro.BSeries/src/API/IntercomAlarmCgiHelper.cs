/*
 * Reads and writes the SOS button alarm settings through intercom_alarm_cgi. GetSosOptions parses
 * the key table of a get reply into SosOptions. SetSosOptions builds a set request only from the
 * fields that carry a value, and sends nothing if none does. Failures other than a thread abort
 * are wrapped in the reception or set exception with the name SosOptions.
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
    /// Помощник cgi "/cgi-bin/intercom_alarm_cgi".
    /// </summary>
    internal class IntercomAlarmCgiHelper : BaseCgiHelper
    {
        public IntercomAlarmCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }

        /// <summary>
        /// Возвращает параметры, связанные с тревогой, активируемой кнопкой SOS.
        /// </summary>
        public SosOptions GetSosOptions()
        {
            SosOptions options = new SosOptions();
            try
            {
                string request = "/cgi-bin/intercom_alarm_cgi?action=get";
                CameraResponse response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
                options = ParseGetResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "SosOptions", exc);
            }
            return options;
        }
        
        /// <summary>
        /// Устанавливает параметры, связанные с тревогой, активируемой кнопкой SOS.
        /// </summary>
        public void SetSosOptions(SosOptions options)
        {
            try
            {
                string request = "/cgi-bin/intercom_alarm_cgi?action=set";
                int initialLength = request.Length;
                FillSetRequest(options, ref request);
                // If FillSetRequest appended nothing, both CallEnabled and CallNumber are null,
                // and the method returns without contacting the device. For CallEnabled true and
                // CallNumber null the request becomes "...action=set&SOSCallActive=on".
                if (initialLength == request.Length)
                {
                    return;
                }
                CameraResponse response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "SosOptions", exc);
            }
        }
        
        /// <summary>
        /// Парсит заголовки ответа на запрос GetSosOptions в SosOptions.
        /// </summary>
        private SosOptions ParseGetResponse(Hashtable respBodyLines)
        {
            SosOptions options = new SosOptions();
            string key = "soscallactive";
            if (respBodyLines.Contains(key))
            {
                // Only the exact text "on" gives true, and any other value gives false. A missing
                // key leaves CallEnabled as SosOptions has it by default.
                options.CallEnabled = respBodyLines[key].ToString() == "on";
            }
            key = "soscallnumber";
            if (respBodyLines.Contains(key))
            {
                options.CallNumber = respBodyLines[key].ToString();
            }
            return options;
        }

        /// <summary>
        /// Заполняет запрос на установку настроек, связанных с тревогой, активируемой кнопкой SOS.
        /// </summary>
        private void FillSetRequest(SosOptions options, ref string requestStr)
        {
            // CallEnabled is nullable, so an unset value is simply left out of the request.
            if (options.CallEnabled.HasValue)
            {
                requestStr += "&SOSCallActive=" + (options.CallEnabled.Value ? "on" : "off");
            }
            // A null number is omitted, but an empty string is still sent, after EscapeCgiValue,
            // as an empty SOSCallNumber.
            if (options.CallNumber != null)
            {
                requestStr += "&SOSCallNumber=" + EscapeCgiValue(options.CallNumber);
            }
        }
    }
}
