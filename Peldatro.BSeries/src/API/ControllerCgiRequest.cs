/*
 * Sends controller_cgi requests to a device to write or read its IO controller settings: the
 * controller type code, each output's open/close state and trigger delay, the sound flag and a
 * single always-open-door flag. The set methods turn an IOControllerSettings into query
 * parameters, checking each output against the contact descriptions that
 * OutputContactStandart.Distribute returns for the controller type. The get methods parse the
 * key/value response body back into a new IOControllerSettings. Each operation has an async twin
 * using HttpSource.GetResponseAsync and a blocking twin using HttpWebRequest with CameraResponse;
 * both twins build and parse the same strings. Outputs are numbered from zero in the model and
 * from one in request and response keys.
 */
using Peldatro.DifferentPublishExceptions;
using Peldatro.BSeries.Support;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;
using Peldatro.Camera;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Keeps no state of its own; conString and networkTimeouts come from BSeriesCgiRequest, so
    /// every call builds its request from scratch.
    /// </summary>
    internal class ControllerCgiRequest : BSeriesCgiRequest
    {
        public ControllerCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        { }

        /// <summary>
        /// Builds one GET query from the settings, sends it, and turns any failure into
        /// CameraParamsSetException. Example: type WithInputPinsNwiegand with output Index 0
        /// enabled and 1500 ms, where contact 0 supports both state and duration, yields
        /// "...action=set&amp;Type=3nwi&amp;Output1=open&amp;Delay1=1.5".
        /// </summary>
        public async Task SetControllerSettingsAsync(IOControllerSettings options, bool authInRequest, CancellationToken token)
        {
            try
            {
                // With authInRequest the login and password go into the query as user and pwd,
                // escaped, with null sent as an empty value; without it only the action is sent.
                string requestStr = authInRequest ?
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=set&user={Uri.EscapeDataString(conString.login ?? String.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? String.Empty)}" :
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=set";

                // Lists, for the chosen controller type, which contact numbers exist, whether each
                // accepts a state or a duration, and the allowed duration range.
                var outputs = OutputContactStandart.Distribute(options.Type);
                // A type outside these four cases, such as Unknown, adds no Type parameter at all.
                switch(options.Type)
                {
                    case ControllerType.SinglePin_EM:
                        requestStr += $"&Type=1";
                        break;
                    case ControllerType.WithInputPinsW:
                        requestStr += $"&Type=3";
                        break;
                    case ControllerType.WithInputPinsN:
                        requestStr += $"&Type=3n";
                        break;
                    case ControllerType.WithInputPinsNwiegand:
                        requestStr += $"&Type=3nwi";
                        break;
                }

                // The device takes one AlwaysOpenDoor flag that belongs to no output, so it is
                // gathered across outputs; the last non-null output with KeepTriggered set decides
                // its value.
                bool? alwaysopendoor = null;
                for(int i = 0; i < options.Outputs.Count(); i++)
                {
                    // Null entries in Outputs are skipped without error.
                    var outputContact = options.Outputs.ElementAt(i);
                    if(outputContact != null)
                    {
                        if(outputContact.KeepTriggered.HasValue)
                        {
                            alwaysopendoor = outputContact.KeepTriggered;
                        }
                        var num = outputContact.Index;
                        // An output whose Index matches no contact for this controller type is
                        // dropped, so none of its values are sent.
                        var outputContactItem = outputs.FirstOrDefault(item => item.NumberContact == num);
                        if(outputContactItem != null)
                        {
                            if(outputContactItem.EnabledSupported == true)
                            {
                                // Parameter names are one-based: Index 0 becomes Output1, Index 2
                                // becomes Output3.
                                requestStr += $"&Output{num + 1}={(outputContact.Enabled ? "open" : "close")}";
                            }
                            if(outputContactItem.DurationSupported == true)
                            {
                                if(outputContact.TriggerDurationMs.HasValue)
                                {
                                    // A duration is sent only when IsValueValid accepts it against
                                    // this contact's DurationMin and DurationMax; otherwise the
                                    // Delay parameter is left out and the device keeps its current
                                    // delay.
                                    if(outputContact.TriggerDurationMs.Value.IsValueValid(
                                        outputContactItem.DurationMin, outputContactItem.DurationMax))
                                    {
                                        // Milliseconds become seconds rounded to one decimal,
                                        // written with the invariant culture so the separator is
                                        // always a dot: 1234 ms gives 1.2, 1500 ms gives 1.5.
                                        requestStr += $"&Delay{num + 1}={Math.Round(outputContact.TriggerDurationMs.Value / 1000.0, 1).ToString(CultureInfo.InvariantCulture)}";
                                    }
                                }
                            }
                        }
                    }
                }
                // A null PlaySound leaves the parameter out; true sends open, false sends close.
                if(options.PlaySound.HasValue)
                {
                    requestStr += $"&PlaySound={(options.PlaySound.Value ? "open" : "close")}";
                }

                if(alwaysopendoor.HasValue)
                {
                    requestStr += $"&AlwaysOpenDoor={(alwaysopendoor.Value ? "open" : "close")}";
                }

                var res = await HttpSource.GetResponseAsync(new Uri(requestStr), conString, networkTimeouts, 
                    null, null, token).ConfigureAwait(false);
                // A non-OK status or a body containing "Request failed" raises
                // CameraResponseException; a body containing "Device is rebooting" raises
                // CameraRebootException. The catch below wraps both as the inner exception of
                // CameraParamsSetException.
                if (res != null)
                {
                    if (res.ResponseCode != HttpStatusCode.OK || res.BodyLinesStr.IndexOf("Request failed") >= 0)
                    {
                        throw new CameraResponseException(conString, res.BodyLinesStr);
                    }
                    // Device is rebooting
                    if (res.BodyLinesStr.IndexOf("Device is rebooting") >= 0)
                    {
                        throw new CameraRebootException(conString);
                    }
                }
                // Runs the shared response check from the base class after the checks specific to
                // this endpoint.
                ThrowExceptionIfErrorRespose(conString, requestStr, res.BodyLinesStr, res.ResponseCode);
            }
            catch(System.Threading.ThreadAbortException)
            {
            }
            catch(Exception ex)
            {
                // Every other failure, including those thrown above, reaches the caller as
                // CameraParamsSetException naming this method.
                throw new CameraParamsSetException(conString, nameof(SetControllerSettingsAsync), ex);
            }
        }

        /// <summary>
        /// Blocking twin of SetControllerSettingsAsync with the same query building and response
        /// checks; it works through an HttpWebRequest so the request can be aborted on failure.
        /// </summary>
        public void SetControllerSettings(IOControllerSettings options, bool authInRequest, CancellationToken token)
        {
            HttpWebRequest webRequest = null;
            try
            {
                string requestStr = authInRequest ?
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=set&user={Uri.EscapeDataString(conString.login ?? String.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? String.Empty)}" :
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=set";

                var outputs = OutputContactStandart.Distribute(options.Type);
                switch(options.Type)
                {
                    case ControllerType.SinglePin_EM:
                        requestStr += $"&Type=1";
                        break;
                    case ControllerType.WithInputPinsW:
                        requestStr += $"&Type=3";
                        break;
                    case ControllerType.WithInputPinsN:
                        requestStr += $"&Type=3n";
                        break;
                    case ControllerType.WithInputPinsNwiegand:
                        requestStr += $"&Type=3nwi";
                        break;
                }

                bool? alwaysopendoor = null;
                for(int i = 0; i < options.Outputs.Count(); i++)
                {
                    var outputContact = options.Outputs.ElementAt(i);
                    if(outputContact != null)
                    {
                        if(outputContact.KeepTriggered.HasValue)
                        {
                            alwaysopendoor = outputContact.KeepTriggered;
                        }
                        var num = outputContact.Index;
                        var outputContactItem = outputs.FirstOrDefault(item => item.NumberContact == num);
                        if(outputContactItem != null)
                        {
                            if(outputContactItem.EnabledSupported == true)
                            {
                                requestStr += $"&Output{num + 1}={(outputContact.Enabled ? "open" : "close")}";
                            }
                            if(outputContactItem.DurationSupported == true)
                            {
                                if(outputContact.TriggerDurationMs.HasValue)
                                {
                                    if(outputContact.TriggerDurationMs.Value.IsValueValid(
                                        outputContactItem.DurationMin, outputContactItem.DurationMax))
                                    {
                                        requestStr += $"&Delay{num + 1}={Math.Round(outputContact.TriggerDurationMs.Value / 1000.0, 1).ToString(CultureInfo.InvariantCulture)}";
                                    }
                                }
                            }
                        }
                    }
                }
                if(options.PlaySound.HasValue)
                {
                    requestStr += $"&PlaySound={(options.PlaySound.Value ? "open" : "close")}";
                }

                if(alwaysopendoor.HasValue)
                {
                    requestStr += $"&AlwaysOpenDoor={(alwaysopendoor.Value ? "open" : "close")}";
                }

                // The request is created with the connection's timeouts, and the status and body
                // are read through CameraResponse instead of the async helper.
                webRequest = HttpSource.GetWebRequest(requestStr, conString, networkTimeouts);
                var res = new CameraResponse(webRequest);
                if (res != null)
                {
                    if (res.ResponseCode != HttpStatusCode.OK || res.BodyLinesStr.IndexOf("Request failed") >= 0)
                    {
                        throw new CameraResponseException(conString, res.BodyLinesStr);
                    }
                    // Device is rebooting
                    if (res.BodyLinesStr.IndexOf("Device is rebooting") >= 0)
                    {
                        throw new CameraRebootException(conString);
                    }
                }
                ThrowExceptionIfErrorRespose(conString, requestStr, res.BodyLinesStr, res.ResponseCode);
            }
            catch(System.Threading.ThreadAbortException)
            {
            }
            catch(Exception ex)
            {
                // webRequest is still null if the failure came before it was created; otherwise
                // the pending request is aborted before the exception is wrapped.
                webRequest?.Abort();
                throw new CameraParamsSetException(conString, nameof(SetControllerSettings), ex);
            }
        }

        /// <summary>
        /// Reads the current settings. The result always starts with Enabled set to true, and Type
        /// keeps its default when the response has no "type" key.
        /// </summary>
        async public Task<IOControllerSettings> GetControllerSettingsAsync(bool authInRequest, CancellationToken token)
        {
            IOControllerSettings result = new IOControllerSettings {Enabled = true};

            try
            {
                string requestStr = authInRequest ?
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=get&user={Uri.EscapeDataString(conString.login ?? String.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? String.Empty)}" :
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=get";

                var res = await HttpSource.GetResponseAsync(new Uri(requestStr), conString, networkTimeouts, 
                    null, null, token).ConfigureAwait(false);
                ThrowExceptionIfErrorRespose(conString, requestStr, res.BodyLinesStr, res.ResponseCode);

                string Name = String.Empty;
                var respBodyLines = res.BodyLines;

                Name = "type";
                if(respBodyLines.Contains(Name))
                {
                    // The value is lower-cased before matching, so "3N" and "3n" both map to
                    // WithInputPinsN; any unrecognised code becomes Unknown.
                    switch(respBodyLines[Name].ToString().ToLower())
                    {
                        case "1":
                            result.Type = ControllerType.SinglePin_EM;
                            break;
                        case "3":
                            result.Type = ControllerType.WithInputPinsW;
                            break;
                        case "3n":
                            result.Type = ControllerType.WithInputPinsN;
                            break;
                        case "3nwi":
                            result.Type = ControllerType.WithInputPinsNwiegand;
                            break;
                        default:
                            result.Type = ControllerType.Unknown;
                            break;
                    }
                }

                // Model is just the enum name of the parsed type, for example "WithInputPinsW".
                result.Model = result.Type.ToString();
                List<Pin> outputs = new List<Pin>();
                // The loop runs once for each output contact the parsed type has. Contact n is
                // read from the keys delay{n+1} and status{n+1}: delay1=1.5 becomes 1500 ms, with
                // the fraction below a millisecond cut off by the int cast, and status1=1 becomes
                // Triggered true.
                for(int numberContact = 0; numberContact < result.Type.GetNumberOfOutputContacts(); numberContact++)
                {
                    int? delay = null;
                    bool? status = null;
                    Name = $"delay{numberContact + 1}";
                    if(respBodyLines.Contains(Name))
                        delay = (int)(Convert.ToDouble(respBodyLines[Name], CultureInfo.InvariantCulture) * 1000);
                    Name = $"status{numberContact + 1}";
                    if(respBodyLines.Contains(Name))
                        status = (respBodyLines[Name].ToString() == "1");
                    // A contact becomes a Pin only when its delay key is present; a status alone
                    // creates nothing. The list can therefore have gaps, so a position in outputs
                    // need not equal the Pin's Index.
                    if(delay != null)
                    {
                        Pin item = new Pin
                        {
                            Index = numberContact,
                            Enabled = true,
                            Triggered = status,
                            TriggerDurationMs = delay
                        };

                        outputs.Add(item);
                    }
                }

                Name = "playsound";
                if(respBodyLines.Contains(Name))
                {
                    // Only the exact value "open" gives true; any other value gives false.
                    result.PlaySound = (respBodyLines[Name].ToString() == "open");
                }

                // Т.к. ответ сервера для alwaysopendoor нет соответствия пину, то присваиваем этот режим последнему
                Name = "alwaysopendoor";
                // The flag is attached only for the Nwiegand type and only when exactly three
                // outputs were parsed; in every other case it is ignored. outputs[2] is the third
                // parsed Pin, which is also the last one.
                if(respBodyLines.Contains(Name) && result.Type == ControllerType.WithInputPinsNwiegand &&
                    outputs.Count == 3)
                {
                    outputs[2].KeepTriggered = (respBodyLines[Name].ToString() == "open");
                }
                // The parsed list replaces Outputs, so an output whose delay key was missing does
                // not appear in it.
                result.Outputs = outputs;
            }
            catch(System.Threading.ThreadAbortException)
            {}
            catch(Exception exc)
            {
                // Parse and transport failures alike, such as a delay value that is not a number,
                // reach the caller as CameraParamsReceptionException.
                throw new CameraParamsReceptionException(conString, 
                    nameof(GetControllerSettingsAsync), exc);
            }

            return result;
        }

        /// <summary>
        /// Blocking twin of GetControllerSettingsAsync with the same parsing rules; it reads
        /// through an HttpWebRequest that is aborted on failure.
        /// </summary>
        public IOControllerSettings GetControllerSettings(bool authInRequest, CancellationToken token)
        {
            IOControllerSettings result = new IOControllerSettings { Enabled = true };

            HttpWebRequest webRequest = null;
            try
            {
                string requestStr = authInRequest ?
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=get&user={Uri.EscapeDataString(conString.login ?? String.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? String.Empty)}" :
                    $"http://{conString.HttpHost}/cgi-bin/controller_cgi?action=get";

                webRequest = HttpSource.GetWebRequest(requestStr, conString, networkTimeouts);
                var res = new CameraResponse(webRequest);
                ThrowExceptionIfErrorRespose(conString, requestStr, res.BodyLinesStr, res.ResponseCode);

                string Name = String.Empty;
                var respBodyLines = res.BodyLines;

                Name = "type";
                if(respBodyLines.Contains(Name))
                {
                    switch(respBodyLines[Name].ToString().ToLower())
                    {
                        case "1":
                            result.Type = ControllerType.SinglePin_EM;
                            break;
                        case "3":
                            result.Type = ControllerType.WithInputPinsW;
                            break;
                        case "3n":
                            result.Type = ControllerType.WithInputPinsN;
                            break;
                        case "3nwi":
                            result.Type = ControllerType.WithInputPinsNwiegand;
                            break;
                        default:
                            result.Type = ControllerType.Unknown;
                            break;
                    }
                }

                result.Model = result.Type.ToString();
                List<Pin> outputs = new List<Pin>();
                for(int numberContact = 0; numberContact < result.Type.GetNumberOfOutputContacts(); numberContact++)
                {
                    int? delay = null;
                    bool? status = null;
                    Name = $"delay{numberContact + 1}";
                    if(respBodyLines.Contains(Name))
                        delay = (int)(Convert.ToDouble(respBodyLines[Name], CultureInfo.InvariantCulture) * 1000);
                    Name = $"status{numberContact + 1}";
                    if(respBodyLines.Contains(Name))
                        status = (respBodyLines[Name].ToString() == "1");
                    if(delay != null)
                    {
                        Pin item = new Pin
                        {
                            Index = numberContact,
                            Enabled = true,
                            Triggered = status,
                            TriggerDurationMs = delay
                        };

                        outputs.Add(item);
                    }
                }

                Name = "playsound";
                if(respBodyLines.Contains(Name))
                {
                    result.PlaySound = (respBodyLines[Name].ToString() == "open");
                }

                // Т.к. ответ сервера для alwaysopendoor нет соответствия пину, то присваиваем этот режим последнему
                Name = "alwaysopendoor";
                if(respBodyLines.Contains(Name) && result.Type == ControllerType.WithInputPinsNwiegand &&
                    outputs.Count == 3)
                {
                    outputs[2].KeepTriggered = (respBodyLines[Name].ToString() == "open");
                }
                result.Outputs = outputs;
            }
            catch(System.Threading.ThreadAbortException)
            {}
            catch(Exception exc)
            {
                // Aborts the request, when it was created, before the failure is wrapped.
                webRequest?.Abort();
                throw new CameraParamsReceptionException(conString, 
                    nameof(GetControllerSettings), exc);
            }

            return result;
        }
    }
}
