/*
 * A SensorCgiHelper variant that reads all input sensors from multisensor_cgi in one request but
 * writes them back one channel at a time through sensor_cgi. Reading rewrites the response text,
 * reads the sensor count and parses each sensor with the base ParseGetResponse overload. Writing
 * appends legacy authentication when needed, then adds each pin's parameters via FillSetRequest.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Peldatro.Camera;
using Peldatro.BSeries.Support;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    internal class MultisensorCgiHelper : SensorCgiHelper
    {
        public MultisensorCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, SensorOptionsStandart sensorOptionsStandart, FirmwareVersion firmwareVersion)
            : base(conString, networkTimeouts, sensorOptionsStandart, firmwareVersion)
        {
        }
        public MultisensorCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, SensorOptionsStandart sensorOptionsStandart)
            : base(conString, networkTimeouts, sensorOptionsStandart)
        {
        }

        public override PinOptions GetInputOptions()
        {
            PinOptions options = null;
            try
            {
                string request = "/cgi-bin/multisensor_cgi?action=get";
                request = AppendLegacyAuthIfNeeded(request);

                // The delegate replaces every double space in the response text with CRLF, so
                // values separated by two spaces become separate lines. The 0 is the request
                // lifetime argument.
                CameraResponse response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0, responseText => responseText.Replace("  ", "\r\n"));

                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
                options = ParseGetResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "GetInputOptions", exc);
            }

            return options;
        }

        /// <summary>
        /// Устанавливает параметры входных сенсоров устройства.
        /// </summary>
        public override void SetInputOptions(PinOptions options)
        {
            try
            {
                int pinNumber = 0;
                // Channels are numbered 0, 1, 2 in the order of options.Pins, while reading uses
                // suffixes starting at 1. Every pin must be a BSeriesInputPin or the foreach cast
                // throws. A failing request stops the loop, and the channels before it have
                // already been written.
                foreach (BSeriesInputPin p in options.Pins)
                {
                    string request = string.Format("/cgi-bin/sensor_cgi?action=set&channel={0}", pinNumber++);
                    request = AppendLegacyAuthIfNeeded(request);

                    FillSetRequest(p, ref request);
                    var response = WebSourceView.HttpSource.GetCameraResponse(request, conString, networkTimeouts);
                    ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "SetInputOptions", exc);
            }
        } 
        
        private PinOptions ParseGetResponse(System.Collections.Hashtable bodyLines)
        {
            List<Pin> pins = null;
            int pinCount = 0;
            string key = "sensornum";
            if (bodyLines.Contains(key))
            {
                // Without a sensornum key the count stays 0 and an empty PinOptions is returned.
                // For sensornum 3 the pins are parsed with suffixes "1", "2" and "3".
                pinCount = System.Convert.ToInt32(bodyLines[key]);
            }
            pins = new List<Pin>(pinCount);
            for (int i = 1; i < pinCount + 1; i++)
            {
                pins.Add(ParseGetResponse(bodyLines, i.ToString()));
            }
            return new PinOptions(pins);
        }
    }
}
