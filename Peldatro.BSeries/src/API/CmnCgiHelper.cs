/*
 * Reads the device's communication adapter settings through the kmn_cgi get action and turns the
 * reply into a CmnOptions. GetCmnOptions sends the request with the given lifetime and hands the
 * status and body to ThrowExceptionIfErrorRespose. ParseGetResponse then maps the body keys. Any
 * other exception is wrapped in CameraParamsReceptionException with the name CmnOptions.
 */
using System;
using System.Collections;
using System.Threading;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Помощник cgi "/cgi-bin/kmn_cgi".
    /// </summary>
    internal class CmnCgiHelper : BaseCgiHelper
    {
        public CmnCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }

        /// <summary>
        /// Возвращает параметры адаптеров связи устройства.
        /// </summary>
        /// <param name="requestLifetime">Время жизни запроса в секундах.</param>
        public CmnOptions GetCmnOptions(int requestLifetime = 0)
        {
            CmnOptions options = null;
            try
            {
                string request = "/cgi-bin/kmn_cgi?action=get";
                var response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts, requestLifetime, null);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
                options = ParseGetResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "CmnOptions", exc);
            }
            return options;
        }

        /// <summary>
        /// Парсит заголовки ответа на запрос GetCmnOptions в CmnOptions.
        /// </summary>
        private CmnOptions ParseGetResponse(Hashtable respBodyLines)
        {
            var cmnOptions = new CmnOptions();
            string key = "adapterscount";
            // Each key is optional, and a missing key leaves the CmnOptions default. A non-numeric
            // value makes Convert.ToInt32 throw, and GetCmnOptions wraps that exception.
            if (respBodyLines.Contains(key))
            {
                cmnOptions.AdaptersCount = Convert.ToInt32(respBodyLines[key].ToString());
            }
            key = "adaptertype";
            if (respBodyLines.Contains(key))
            {
                // The number is cast to CmnAdapterModel without a range check, so a value with no
                // named member still comes through as that number.
                cmnOptions.AdaptersModel = (CmnAdapterModel)Convert.ToInt32(respBodyLines[key].ToString());
            }
            return cmnOptions;
        }
    }
}
