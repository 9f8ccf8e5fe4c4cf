/*
 * Reads and drives a camera's output pins through its CGI interface, with an awaitable and a
 * blocking version of each call that share the same logic. The getters request the Output
 * parameter group and read the root.output.nbrofoutputs entry. They turn that count into an
 * IOControllerSettings: counts of three or less get a fixed controller type, and larger counts get
 * an explicit pin list. The setters send one output.cgi action chosen by a bool. Both kinds use
 * the connection string and timeout aggregator held by the base class, and report failures as
 * camera-specific exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Camera;
using Peldatro.WebSourceView;

using VideoSource;

namespace Peldatro.BDSeries.CgiRequests
{
    /// <summary>
    /// Request wrapper with no state of its own beyond what it passes to the base constructor, so
    /// its calls can be made in any order.
    /// </summary>
    internal class OutputCgiRequest : BaseHttpRequest
    {
        public OutputCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }

        /// <summary>
        /// Any OK response yields Enabled = true, even when the count key is absent. In that case
        /// Type and Outputs keep the object's defaults.
        /// </summary>
        public async Task<IOControllerSettings> GetIOControllerSettingsAsync(CancellationToken token = default(CancellationToken))
        {
            IOControllerSettings ioCtrlSettings = null;

            string requestStr = $"http://{conString.HttpHost}/cgi-bin/admin/param.cgi?action=list&group=Output";

            try
            {
                Uri request = new Uri(requestStr);
                var result = await HttpSource.GetResponseAsync(request, conString, networkTimeouts, cancelToken: token).ConfigureAwait(false);

                // This is thrown inside the try, so a non-OK status reaches the caller as
                // CameraParamsReceptionException rather than HttpResponseException.
                if (result.ResponseCode != HttpStatusCode.OK)
                    throw new HttpResponseException(conString, request.ToString());

                ioCtrlSettings = new IOControllerSettings() { Enabled = true };

                if (result.BodyLines.ContainsKey("root.output.nbrofoutputs"))
                {
                    // Convert.ToInt32 throws on a non-numeric value, and that also ends in the
                    // catch below.
                    int pinCount = Convert.ToInt32(result.BodyLines["root.output.nbrofoutputs"]);

                    // Counts 1 to 3 map to a fixed controller type with no pin list. A larger
                    // count, for example 5, gives Type Unknown and pins indexed 0 to 4, each
                    // enabled with a 1000 ms trigger duration.
                    if (pinCount > 3)
                    {
                        ioCtrlSettings.Type = ControllerType.Unknown;
                        var pins = new List<Pin>(pinCount);
                        for (int i = 0; i < pinCount; i++)
                        {
                            pins.Add(new Pin() { Index = i, Enabled = true , TriggerDurationMs = 1000});
                        }
                        ioCtrlSettings.Outputs = pins;
                    }
                    else
                    {
                        switch (pinCount)
                        {
                            case 3:
                                ioCtrlSettings.Type = ControllerType.BDSeriesOut_3;
                                break;
                            case 2:
                                ioCtrlSettings.Type = ControllerType.BDSeriesOut_2;
                                break;
                            case 1:
                                ioCtrlSettings.Type = ControllerType.BDSeriesOut_1;
                                break;
                            // A count of zero or below leaves Type unchanged and Outputs unset.
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
                // The bare catch turns every failure, cancellation included, into this exception,
                // so a cancelled request cannot be told apart by its exception type.
                throw new CameraParamsReceptionException(conString, "output pins count", requestStr);
            }

            return ioCtrlSettings;
        }

        /// <summary>
        /// Blocking twin of GetIOControllerSettingsAsync with the same count-to-type mapping. It
        /// calls GetCameraResponse with isByForce set and passes the request as a string instead of
        /// a Uri.
        /// </summary>
        public IOControllerSettings GetIOControllerSettings(CancellationToken token = default(CancellationToken))
        {
            IOControllerSettings ioCtrlSettings = null;

            string requestStr = $"http://{conString.HttpHost}/cgi-bin/admin/param.cgi?action=list&group=Output";

            try
            {
                var result = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts, cancelToken: token, isByForce: true);

                if (result.ResponseCode != HttpStatusCode.OK)
                    throw new HttpResponseException(conString, requestStr);

                ioCtrlSettings = new IOControllerSettings() { Enabled = true };

                if (result.BodyLines.ContainsKey("root.output.nbrofoutputs"))
                {
                    int pinCount = Convert.ToInt32(result.BodyLines["root.output.nbrofoutputs"]);
                    if (pinCount > 3)
                    {
                        ioCtrlSettings.Type = ControllerType.Unknown;
                        var pins = new List<Pin>(pinCount);
                        for (int i = 0; i < pinCount; i++)
                        {
                            pins.Add(new Pin() { Index = i, Enabled = true, TriggerDurationMs = 1000 });
                        }
                        ioCtrlSettings.Outputs = pins;
                    }
                    else
                    {
                        switch (pinCount)
                        {
                            case 3:
                                ioCtrlSettings.Type = ControllerType.BDSeriesOut_3;
                                break;
                            case 2:
                                ioCtrlSettings.Type = ControllerType.BDSeriesOut_2;
                                break;
                            case 1:
                                ioCtrlSettings.Type = ControllerType.BDSeriesOut_1;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
                throw new CameraParamsReceptionException(conString, "output pins count", requestStr);
            }

            return ioCtrlSettings;
        }

        public async Task SetOutputPinStateAsync(bool close, CancellationToken token = default(CancellationToken))
        {
            try
            {
                // The action value is 1: followed by a backslash when close is true and by a
                // forward slash otherwise.
                Uri request = new Uri($"http://{conString.HttpHost}/cgi-bin/io/output.cgi?action=1:{(close ? @"\" : "/")}");
                var result = await HttpSource.GetResponseAsync(request, conString, networkTimeouts, cancelToken: token).ConfigureAwait(false);
                if (result.ResponseCode != HttpStatusCode.OK)
                    throw new HttpResponseException(conString, request.ToString());
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so callers can tell it apart. Any other
                // error, including a non-OK status, is wrapped with the original as the inner
                // exception.
                throw;
            }
            catch (Exception ex)
            {               
                throw new CameraParamsSetException(conString, "SetOutputPinStateAsync", ex);
            }
        }

        /// <summary>
        /// Synchronous counterpart of SetOutputPinStateAsync that sends the same action string
        /// through GetCameraResponse with isByForce set.
        /// </summary>
        public void SetOutputPinState(bool close, CancellationToken token = default(CancellationToken))
        {
            try
            {
                string request = $"http://{conString.HttpHost}/cgi-bin/io/output.cgi?action=1:{(close ? @"\" : "/")}";
                var result = HttpSource.GetCameraResponse(request, conString, networkTimeouts, cancelToken: token, isByForce: true);
                if (result.ResponseCode != HttpStatusCode.OK)
                    throw new HttpResponseException(conString, request.ToString());
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "SetOutputPinStateAsync", ex);
            }
        }
    }
}
