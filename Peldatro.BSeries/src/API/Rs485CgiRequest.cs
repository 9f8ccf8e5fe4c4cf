/*
 * Reads and changes the configuration of RS-485 switching devices and triggers their outputs
 * through the rs485_cgi endpoint on conString.HttpHost. Each operation exists twice. The async
 * form goes through HttpSource.GetResponseAsync with the caller's token. The blocking form builds
 * an HttpWebRequest with HttpSource.GetWebRequest, wraps it in a CameraResponse and aborts the
 * request if anything fails. Both forms check the reply with ThrowExceptionIfErrorRespose and wrap
 * every failure in CameraParamsReceptionException or CameraParamsSetException. Get replies are
 * turned into IOControllerSettingsRs485 objects by ParseGetResponse, grouped by the number in each
 * devmodel or devenable key.
 */
namespace Peldatro.BSeries.API
{
    using Peldatro.Camera;
    using Peldatro.WebSourceView;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using VideoSource;
    using System;
    using System.Threading;

    internal class Rs485CgiRequest :
        BSeriesCgiRequest
    {
        #region constructors
        public Rs485CgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }
        #endregion
        #region public methods
        /// <summary>
        /// Returns only the Values of the parsed dictionary, so callers get the controller objects
        /// without the number taken from the reply keys.
        /// </summary>
        public async System.Threading.Tasks.Task
            <IEnumerable<IOControllerSettingsRs485>> GetIOControllerSettingsAsync(
            CancellationToken cancelToken = default(CancellationToken))
        {
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/rs485_cgi?action=get";

                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: cancelToken).ConfigureAwait(continueOnCapturedContext: false);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);

                // ParseGetResponse returns a dictionary keyed by the number in each reply key;
                // only its values leave this method.
                return ParseGetResponse(resp.BodyLines).Values;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    nameof(GetIOControllerSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Получить параметры конфигурации коммутирующих устройств.
        /// </summary>
        public IEnumerable<IOControllerSettingsRs485>
            GetIOControllerSettings(CancellationToken cancelToken = default(CancellationToken))
        {
            // Declared outside the try so the catch can abort the request once it exists. A
            // failure inside GetWebRequest leaves it null, and then nothing is aborted.
            System.Net.HttpWebRequest req = null;
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/rs485_cgi?action=get";

                req = HttpSource.GetWebRequest(
                    requestStr, conString, (IRequestTimeout)networkTimeouts, true, true);

                var resp = new CameraResponse(req, (ConString)null, 0, true, (Func<string, string>)null, default(CancellationToken), true);

                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);

                return ParseGetResponse(resp.BodyLines).Values;
            }
            catch (Exception exc)
            {
                if (req != null)
                {
                    // Abort cancels the request so it does not stay pending after the failure; the
                    // original exception is then wrapped and rethrown.
                    req.Abort();
                }

                throw new CameraParamsReceptionException(
                    conString,
                    nameof(GetIOControllerSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Enables or disables one device. The same on/off value goes to both DevEnableN and
        /// DevReinitEnableN, where N is settings.DeviceIndex. For DeviceIndex 1 and Enabled true
        /// the query is ?action=set&amp;DevEnable1=on&amp;DevReinitEnable1=on.
        /// </summary>
        public async System.Threading.Tasks.Task
            SetIOControllerSettingsAsync(IOControllerSettingsRs485 settings, CancellationToken token = default(CancellationToken))
        {
            // A null settings throws outside the try, so it reaches the caller unwrapped.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/rs485_cgi?action=set";
                string enabledValue = settings.Enabled ? "on" : "off";
                requestStr = $"{requestStr}&DevEnable{settings.DeviceIndex}={enabledValue}";
                requestStr = $"{requestStr}&DevReinitEnable{settings.DeviceIndex}={enabledValue}";

                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: token).ConfigureAwait(continueOnCapturedContext: false);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(SetIOControllerSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Установить параметры конфигурации коммутирующих устройств.
        /// </summary>
        public void SetIOControllerSettings(
            IOControllerSettingsRs485 settings, CancellationToken token = default(CancellationToken))
        {
            // Checked before the web request is created, so no request needs aborting for a null
            // argument.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            System.Net.HttpWebRequest req = null;
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/rs485_cgi?action=set";
                string enabledValue = settings.Enabled ? "on" : "off";
                requestStr = $"{requestStr}&DevEnable{settings.DeviceIndex}={enabledValue}";
                requestStr = $"{requestStr}&DevReinitEnable{settings.DeviceIndex}={enabledValue}";

                req = HttpSource.GetWebRequest(
                        requestStr, conString, (IRequestTimeout)networkTimeouts, true, true);

                var resp = new CameraResponse(req, (ConString)null, 0, true, (Func<string, string>)null, default(CancellationToken), true);

                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                // Same cleanup as in GetIOControllerSettings: abort the request if it was created,
                // then wrap the failure.
                if (req != null)
                {
                    req.Abort();
                }

                throw new CameraParamsSetException(
                    conString,
                    nameof(SetIOControllerSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Sends action=door with Index set to controllerIndex; with the defaults the query is
        /// ?action=door&amp;Index=0.
        /// </summary>
        public async System.Threading.Tasks.Task
            TriggerOutputAsync(int contactIndex = 0, int controllerIndex = 0, CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/rs485_cgi" +
                    $"?action=door&Index={controllerIndex}";
                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: token).ConfigureAwait(continueOnCapturedContext: false);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(TriggerOutputAsync),
                    exc);
            }
        }
        /// <summary>
        /// Blocking form of TriggerOutputAsync that builds the same door request through
        /// GetWebRequest.
        /// </summary>
        public void TriggerOutput(int contactIndex = 0, int controllerIndex = 0, CancellationToken token = default(CancellationToken))
        {
            System.Net.HttpWebRequest req = null;

            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/rs485_cgi" +
                    $"?action=door&Index={controllerIndex}";
                req = HttpSource.GetWebRequest(
                        requestStr, conString, (IRequestTimeout)networkTimeouts, true, true);

                var resp = new CameraResponse(req, (ConString)null, 0, true, (Func<string, string>)null, default(CancellationToken), true);

                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                if (req != null)
                {
                    req.Abort();
                }

                throw new CameraParamsSetException(
                    conString,
                    nameof(TriggerOutput),
                    exc);
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// Builds controllers from reply keys named devmodelN and devenableN. The N in a key
        /// decides which entry it updates, so both keys for N=2 fill one object. A key whose
        /// remainder after removing the prefix is not an integer is skipped.
        /// </summary>
        private Dictionary<int, IOControllerSettingsRs485> ParseGetResponse(Hashtable respBodyLines)
        {
            // Running counter: the first time a new N is seen, Index and DeviceIndex get the
            // counter's value. They therefore number devices in the order the Hashtable enumerates
            // them, not by N.
            int index = 0;
            Dictionary<int, IOControllerSettingsRs485> result = new Dictionary<int, IOControllerSettingsRs485>();
            foreach (string key in respBodyLines.Keys)
            {
                if (key.Contains("devmodel"))
                {
                    // Replace removes the prefix, so devmodel3 yields device number 3.
                    if (int.TryParse(key.Replace("devmodel", string.Empty), out int deviceIndex))
                    {
                        if (!result.ContainsKey(deviceIndex))
                        {
                            result[deviceIndex] = new IOControllerSettingsRs485();
                            result[deviceIndex].Index = result[deviceIndex].DeviceIndex = index;
                            index++;
                        }

                        result[deviceIndex].Model = respBodyLines[key].ToString();
                        // Model ncs102 in any letter case selects ControllerType.NCS102; every
                        // other model is set to Rs485.
                        if (result[deviceIndex].Model.Equals("ncs102", StringComparison.OrdinalIgnoreCase))
                        {
                            result[deviceIndex].Type = ControllerType.NCS102;
                        }
                        else
                        {
                            result[deviceIndex].Type = ControllerType.Rs485;
                        }
                    }
                }
                else
                {
                    if (key.Contains("devenable"))
                    {
                        if (int.TryParse(key.Replace("devenable", string.Empty), out int deviceIndex))
                        {
                            if (!result.ContainsKey(deviceIndex))
                            {
                                result[deviceIndex] = new IOControllerSettingsRs485();
                                result[deviceIndex].Index = result[deviceIndex].DeviceIndex = index;
                                index++;
                            }

                            // Enabled is true only when the lowercased value is on, so ON and On
                            // also count; any other value gives false.
                            result[deviceIndex].Enabled = respBodyLines[key].ToString().ToLower() == "on";
                        }
                    }
                }
            }

            // Runs after all keys are read, so each output takes its controller's final Enabled
            // value whatever order the Hashtable yielded the keys in.
            foreach (var controller in result.Values.Cast<IOControllerSettings>())
            {
                controller.Outputs.ForAll(o => o.Enabled = controller.Enabled);
            }

            return result;
        }        
        #endregion
    }
}
