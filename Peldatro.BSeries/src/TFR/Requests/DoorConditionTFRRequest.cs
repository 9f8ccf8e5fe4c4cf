/*
 * Reads the door output hold time from a TFR device through "action/GetDoorCondition" and returns
 * it as output controller settings. The async and sync methods do the same work and differ only in
 * how the response is obtained. Both abort the request when the token is cancelled. Both parse
 * info.IOStayTime through TryGetDurationMsClosureFromJson and write it to the first output's
 * TriggerDurationMs. On failure, the request is aborted and the error is wrapped in
 * CameraParamsReceptionException.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.Camera;

using Newtonsoft.Json.Linq;

namespace Peldatro.BSeries.TFR.Requests
{
    class DoorConditionTFRRequest : BaseTFRRequest
    {
        internal DoorConditionTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        { }

        internal async Task<IOControllerSettings> GetOutputSensorConfigAsync(CancellationToken token = new CancellationToken())
        {
            // The result starts enabled as an output controller. If IOStayTime is missing or not
            // an integer, the first output's TriggerDurationMs is left untouched.
            var outData = new IOControllerSettings() { Enabled = true, Type = ControllerType.Output };
            HttpWebRequest webRequest = null;
            try
            {
                webRequest = HttpSource.GetWebRequest(GetRequestString("action/GetDoorCondition"),
                            this.conString, this.networkTimeouts, enableKeepAlive: true);

                // Cancellation aborts the web request. The registration is disposed with this
                // using block, so a cancel after the response is read has no effect.
                using (token.Register(webRequest.Abort))
                using (var webResponse = (HttpWebResponse)await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    CheckResponceStatusOK(webResponse);
                    string resultString = GetResponceBodyLines(webResponse);

                    if (TryGetDurationMsClosureFromJson(resultString, out int? duration))
                    {
                        // ElementAt(0) throws if Outputs is empty, and that is reported through
                        // the catch as a reception error.
                        outData.Outputs.ElementAt(0).TriggerDurationMs = duration;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // do nothing
            }
            catch (Exception e)
            {
                // Aborting on failure drops the pending request before the error is wrapped.
                webRequest?.Abort();
                throw new CameraParamsReceptionException(this.conString, "GetOutputSensorConfigAsync", e);
            }
            return outData;
        }

        internal IOControllerSettings GetOutputSensorConfig(CancellationToken token = new CancellationToken())
        {
            var outData = new IOControllerSettings() { Enabled = true, Type = ControllerType.Output };
            HttpWebRequest webRequest = null;
            try
            {
                webRequest = HttpSource.GetWebRequest(GetRequestString("action/GetDoorCondition"),
                            this.conString, this.networkTimeouts, enableKeepAlive: true);

                // Same cancellation wiring as the async version, here around a blocking
                // GetResponse.
                using (token.Register(webRequest.Abort))
                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    CheckResponceStatusOK(webResponse);
                    string resultString = GetResponceBodyLines(webResponse);

                    if (TryGetDurationMsClosureFromJson(resultString, out int? duration))
                    {
                        outData.Outputs.ElementAt(0).TriggerDurationMs = duration;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // do nothing
            }
            catch(Exception e)
            {
                if(webRequest != null)
                {
                    webRequest.Abort();
                }
                throw new CameraParamsReceptionException(this.conString, "GetOutputSensorConfigAsync", e);
            }
            return outData;
        }


        /// <summary>
        /// Example: an IOStayTime read as "3000" sets duration to 3000 and returns true. A missing
        /// or non-numeric value leaves duration null and returns false. A body that is not a JSON
        /// object throws from JObject.Parse.
        /// </summary>
        public bool TryGetDurationMsClosureFromJson(string str,out int? duration)
        {
            var infoJToken = JObject.Parse(str)["info"];
            duration = null;
            if (TryGetParameterValue(infoJToken, "IOStayTime", out string durationMsStr) && int.TryParse(durationMsStr, out int durationMs))
            {
                duration = durationMs;
                return true;
            }
            return false;
        }
    }
}
