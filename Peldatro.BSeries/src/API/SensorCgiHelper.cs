/*
 * Reads and writes the settings of one alarm input on the conString channel through sensor_cgi.
 * GetInputOptions splits the reply into lines, checks it for error text, and maps its lowercase
 * keys onto a BSeriesInputPin wrapped in PinOptions. SetInputOptions appends only the parameters
 * that sensorOptionsStandart marks as supported. The optional number suffix in ParseGetResponse
 * lets the same parsing serve numbered inputs.
 */
using System;
using System.Collections;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Log4net.Extensions;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    internal class SensorCgiHelper : BaseLegacyAuthCgiHelper
    {
        /// <summary>
        /// Tells which parameters the device supports and supplies the default daily schedule.
        /// Parsing works on a copy of that schedule, so this object is not changed.
        /// </summary>
        protected SensorOptionsStandart sensorOptionsStandart;

        public SensorCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, SensorOptionsStandart sensorOptionsStandart, FirmwareVersion firmwareVersion) :
            base(conString, networkTimeouts, firmwareVersion)
        {
            this.sensorOptionsStandart = sensorOptionsStandart;
        }

        public SensorCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, SensorOptionsStandart sensorOptionsStandart) :
            base(conString, networkTimeouts, false)
        {
                this.sensorOptionsStandart = sensorOptionsStandart;
        }

        public virtual PinOptions GetInputOptions()
        {
            PinOptions result = null;
            string request = "";
            try
            {
                request = string.Format("/cgi-bin/sensor_cgi?action=get&channel={0}", conString.channel);
                request = AppendLegacyAuthIfNeeded(request);

                // The reply transform replaces each double space with CRLF, so parameters
                // separated by two spaces are read as separate body lines.
                CameraResponse response = HttpSource.GetCameraResponse(
                    request,
                    conString,
                    networkTimeouts,
                    0,
                    resp => resp.Replace("  ", "\r\n"));
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);

                result = new PinOptions(ParseGetResponse(response.BodyLines));
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "GetInputOptions", HandleCommonException(ex, request));
            }

            return result;
        }

        public virtual void SetInputOptions(PinOptions options)
        {
            try
            {
                string request = string.Format("/cgi-bin/sensor_cgi?action=set&channel={0}", conString.channel);
                request = AppendLegacyAuthIfNeeded(request);

                // Only the first pin is written. A pin of another type fails the cast, and that
                // exception is wrapped below like any other failure.
                FillSetRequest((BSeriesInputPin)options.Pins[0], ref request);

                CameraResponse response = HttpSource.GetCameraResponse(
                    request,
                    conString,
                    networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "SetInputOptions", ex);
            }
        }

        /// <summary>
        /// Key names are the lowercase ones the device returns plus requestedNumberStr, so "2"
        /// reads detectswitch2. Each missing key leaves the pin's default in place.
        /// </summary>
        protected BSeriesInputPin ParseGetResponse(Hashtable bodyLines, string requestedNumberStr = "")
        {
            BSeriesInputPin pin = new BSeriesInputPin();

            string paramName = "detectswitch" + requestedNumberStr;
            // The match is exact and case-sensitive: only open enables the input, and any other
            // value disables it.
            if (bodyLines.Contains(paramName)) pin.Enabled = (bodyLines[paramName].ToString() == "open");

            paramName = "sensortype" + requestedNumberStr;
            if (bodyLines.Contains(paramName))
            {
                switch (bodyLines[paramName].ToString().ToLower())
                {
                    case "normalopen":
                        pin.NormalState = PinNormalState.NormalOpen;
                        break;

                    case "normalclose":
                        pin.NormalState = PinNormalState.NormalClosed;
                        break;

                    // An unrecognised type falls back to normally open instead of failing.
                    default:
                        pin.NormalState = PinNormalState.NormalOpen;
                        break;
                }
            }

            paramName = "outputswitch" + requestedNumberStr;
            if (bodyLines.Contains(paramName)) pin.AlarmLinkage.OutputSwitch = (bodyLines[paramName].ToString() == "open");

            paramName = "outputduration" + requestedNumberStr;
            // A non-numeric duration throws a FormatException, which GetInputOptions wraps in
            // CameraParamsReceptionException.
            if (bodyLines.Contains(paramName)) pin.AlarmLinkage.OutputDuration = Convert.ToInt32(bodyLines[paramName].ToString());

            // Cloned so the schedule helper fills a copy and the shared default stays untouched
            // for later parses.
            pin.DailySchedule = sensorOptionsStandart.DailyScheduleDefault.DeepClone();
            DailyScheduleHelper.ParseGetResponse(bodyLines, pin.DailySchedule, requestedNumberStr);

            return pin;
        }

        /// <summary>
        /// Appends to the request through ref. Set keys are written in mixed case, while get keys
        /// are read in lowercase.
        /// </summary>
        protected void FillSetRequest(BSeriesInputPin pin, ref string requestStr)
        {
            if (sensorOptionsStandart.SensorOnSupported)
            {
                requestStr += "&DetectSwitch=" + (pin.Enabled ? "open" : "close");
            }

            if (sensorOptionsStandart.SensorTypeSupported)
            {
                requestStr += "&SensorType=" + ((pin.NormalState == PinNormalState.NormalClosed) ? "NormalClose" : "NormalOpen");
            }

            if (sensorOptionsStandart.AlarmLinkage.OutputSwitchSupported)
            {
                requestStr += "&OutputSwitch=" + (pin.AlarmLinkage.OutputSwitch ? "open" : "close");
            }

            if (sensorOptionsStandart.AlarmLinkage.OutputDurationSupported)
            {
                requestStr += string.Format("&OutputDuration={0}", pin.AlarmLinkage.OutputDuration);
            }

            // A pin without a schedule sends no schedule parameters, even when the device supports
            // them.
            if (sensorOptionsStandart.DailyScheduleSupported && pin.DailySchedule != null)
            {
                DailyScheduleHelper.FillSetRequest(pin.DailySchedule, ref requestStr);
            }
        }
    }
}
