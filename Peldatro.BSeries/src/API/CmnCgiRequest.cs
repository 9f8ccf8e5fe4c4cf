using System;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using System.Threading;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Requests via CGI cgi-bin/kmn_cgi
    /// </summary>
    internal class CmnCgiRequest : BSeriesCgiRequest
    {
        #region Construction and initializing

        public CmnCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        { }

        #endregion // Construction and initializing

        #region Requests info

        /// <summary>
        /// Gets options of Common interface.
        /// Actually CMN interface does not have options and it is imply presence of CAN Bus
        /// If kmn_cgi not found, than device does not have CAN Bus
        /// </summary>
        /// <param name="requestLifetime"></param>
        /// <returns></returns>
        public CmnOptions GetCmnOptions(int requestLifetime = 0)
        {
            CmnOptions cmnOptions = null;

            const string requestURI = "/cgi-bin/kmn_cgi?action=get";

            try
            {
                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts, requestLifetime);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode); 

                cmnOptions = ParseGetResponse(resp.BodyLines);
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    "CmnOptions",
                    exc);
            }

            return cmnOptions;
        }

        private CmnOptions ParseGetResponse(System.Collections.Hashtable respBodyLines)
        {
            var cmnOptions = new CmnOptions();
            string parameterName;

            parameterName = "adapterscount";
            if (respBodyLines.Contains(parameterName))
            {
                cmnOptions.AdaptersCount =
                    Convert.ToInt32(respBodyLines[parameterName].ToString());
            }

            parameterName = "adaptertype";
            if (respBodyLines.Contains(parameterName))
            {
                cmnOptions.AdaptersModel =
                    (CmnAdapterModel)Convert.ToInt32(respBodyLines[parameterName].ToString());
            }          

            return cmnOptions;
        }

        #endregion Requests info
    }
}
