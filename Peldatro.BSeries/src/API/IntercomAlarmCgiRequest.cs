/*
 * Reads and writes SOS call settings through the intercom alarm CGI endpoint. GetSosOptions sends
 * a get request and parses the response lines into a SosOptions, where "on" enables the call and
 * the number is copied as text. SetSosOptions appends only the fields that are set and skips the
 * request entirely when none are. Other failures are rethrown as reception or set exceptions named
 * "SosOptions", while ThreadAbortException is not wrapped.
 */
using System;
using System.Collections;
using System.Threading;

using VideoSource;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Requests via CGI cgi-bin/intercom_alarm_cgi
    /// </summary>
    internal class IntercomAlarmCgiRequest : BSeriesCgiRequest
    {
        #region Construction and initializing

        public IntercomAlarmCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        { }

        #endregion // Construction and initializing

        #region Requests info

        /// <summary>
        /// Gets SOS call options.
        /// </summary>
        /// <returns></returns>
        public SosOptions GetSosOptions()
        {
            var options = new SosOptions();
            const string requestURI = "/cgi-bin/intercom_alarm_cgi?action=get";

            try
            {
                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode); 

                // Replaces the empty object created above with the parsed result.
                options = ParseGetResponse(resp.BodyLines);
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    "SosOptions",
                    exc);
            }

            return options;
        }

        /// <summary>
        /// Sets SOS call options.
        /// </summary>
        /// <param name="options"></param>
        public void SetSosOptions(SosOptions options)
        {
            try
            {
                string requestURI = "/cgi-bin/intercom_alarm_cgi?action=set";
                // Records the length before any parameters are added, so the check below can tell
                // whether anything was appended.
                int baseLength = requestURI.Length;
                FillSetRequest(options, ref requestURI);

                // When no field is set, no request is sent at all. For example, CallEnabled and
                // CallNumber both null leave the URI at its base length.
                if (requestURI.Length == baseLength)
                {
                    return;
                }

                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode); 
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    "SosOptions",
                    exc);
            }
        }

        /// <summary>
        /// Fields whose keys are missing stay at their SosOptions defaults.
        /// </summary>
        private SosOptions ParseGetResponse(Hashtable respBodyLines)
        {
            var options = new SosOptions();
            string parameterName;

            parameterName = "soscallactive";
            if (respBodyLines.Contains(parameterName))
            {
                // Only the exact value "on" counts as enabled; anything else, including "off",
                // reads as disabled. This matches the words FillSetRequest sends.
                options.CallEnabled = respBodyLines[parameterName].ToString() == "on";
            }

            parameterName = "soscallnumber";
            if (respBodyLines.Contains(parameterName))
            {
                options.CallNumber = respBodyLines[parameterName].ToString();
            }

            return options;
        }

        /// <summary>
        /// CallEnabled is nullable, so an unset flag is left out rather than sent as off. A null
        /// number is likewise left out, while an empty string is still sent as an empty
        /// SOSCallNumber.
        /// </summary>
        private void FillSetRequest(SosOptions options, ref string requestStr)
        {
            if (options.CallEnabled.HasValue)
            {
                requestStr += "&SOSCallActive=" + (options.CallEnabled.Value ? "on" : "off");
            }

            if (options.CallNumber != null)
            {
                // The number goes through the base class's ToEscapedString before being appended
                // to the query.
                requestStr += "&SOSCallNumber=" + base.ToEscapedString(options.CallNumber);
            }
        }

        #endregion Requests info
    }
}
