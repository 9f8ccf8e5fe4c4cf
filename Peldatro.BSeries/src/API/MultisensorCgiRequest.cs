/*
 * Reads all input-pin settings with one multisensor request and writes them back with one sensor
 * request per pin. Before the get response is split into key/value lines, each pair of spaces is
 * replaced by a line break. The pin count under sensornum then drives parsing of numbered pins by
 * the base class's per-pin parser. Writes send channel indexes from zero in list order, each with
 * auth appended and the pin's fields added by FillSetRequest.
 */
using System;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using System.Threading;
using System.Collections;
using Peldatro.BSeries.Support;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Requests via CGI cgi-bin/multisensor_cgi and cgi-bin/sensor_cgi
    /// </summary>
    internal class MultisensorCgiRequest : SensorCgiRequest
    {
        #region Construction and initializing

        public MultisensorCgiRequest(
            ConString conString,
            INetworkTimeoutAggregator networkTimeouts,
            SensorOptionsStandart sensorOptionsStandart,
            HttpAuthenticationProtocol? authProtocol = null)
            : base(conString, networkTimeouts, sensorOptionsStandart, authProtocol)
        { }

        #endregion // Construction and initializing

        #region Requests info

        /// <summary>
        /// Gets all sensor (input pins) options.
        /// </summary>
        /// <returns></returns>
        public override PinOptions GetInputOptions()
        {
            PinOptions pinOptions = null;

            try
            {
                string requestURI = "/cgi-bin/multisensor_cgi?action=get";
                requestURI = AppendAuthIfNeeded(requestURI);

                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString,
                    networkTimeouts, 0, FixResponse);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode); 

                // A device error has already been turned into an exception above, so parsing runs
                // only on a successful response.
                pinOptions = ParseGetResponse(resp.BodyLines);
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    "GetInputOptions",
                    exc);
            }

            return pinOptions;

            // Passed to GetCameraResponse. It returns the text with each non-overlapping pair of
            // spaces replaced by CRLF, so four spaces become two line breaks and a single space
            // stays as it is.
            string FixResponse(string responseText)
            {
                return responseText.Replace("  ", "\r\n");
            }
        }

        /// <summary>
        /// Sets all sensor (input pins) options.
        /// </summary>
        /// <param name="options"></param>
        public override void SetInputOptions(PinOptions options)
        {
            try
            {
                // Channel numbers start at 0 and follow the order of options.Pins, while
                // ParseGetResponse reads pins numbered from 1, so pin n of the response is channel
                // n-1 here. Each pin is a separate request, so a failure stops the loop and leaves
                // the pins already sent applied.
                int i = 0;
                // The foreach casts every element to BSeriesInputPin, so any other Pin type throws
                // InvalidCastException, which is then wrapped as CameraParamsSetException.
                foreach (BSeriesInputPin inputPin in options.Pins)
                {
                    string requestURI = string.Format("/cgi-bin/sensor_cgi?action=set&channel={0}", i++);
                    requestURI = AppendAuthIfNeeded(requestURI);
                    FillSetRequest(inputPin, ref requestURI);

                    var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                    // Throws DeviceProtocolParameterErrorException if error
                    ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode);
                }
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    "SetInputOptions",
                    exc);
            }
        }

        /// <summary>
        /// Parse the response of a device like  
        /// <para>
        ///     action=get
        ///      channel     = 0\r\n
        ///      sensornum   = 1\r\n
        ///      sensorenable.1  = close\r\n
        ///      sensorstate.1   = low\r\n
        ///      sensorresponse.1= 0\r\n
        ///      statesw.1       = open\r\n
        ///</para>or
        ///<para>
        ///     action=get\r\n
        ///     channel=0\r\n
        ///     sensornum=1\r\n
        ///     sensorenable.1=close\r\n
        ///     sensorstate.1=low\r\n
        ///     sensorresponse.1=0\r\n
        /// </para>
        /// </summary>
        /// <param name="bodyLines"></param>
        /// <returns></returns>
        private PinOptions ParseGetResponse(Hashtable bodyLines)
        {
            // If sensornum is missing, the count stays 0 and an empty PinOptions is returned.
            // Otherwise each pin from 1 to the count is parsed with its number as the key suffix
            // string: for example, sensornum 2 parses with "1" and then "2".
            System.Collections.Generic.List<Pin> pins = null;

            int pinsCount = 0;
            string parameterName = "sensornum";
            if (bodyLines.Contains(parameterName))
            {
                // Converts the raw stored object, so a numeric string converts and a non-numeric
                // one throws FormatException, which the caller wraps.
                pinsCount = Convert.ToInt32(bodyLines[parameterName]); 
            }
            pins = new System.Collections.Generic.List<Pin>(pinsCount);

            for (int i = 1; i < (pinsCount + 1); i++)
            {
                pins.Add(ParseGetResponse(bodyLines, i.ToString()));
            }

            return new PinOptions(pins);
        }

        #endregion Requests info
    }
}
