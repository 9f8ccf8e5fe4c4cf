/*
 * Reads the camera's output-pin configuration and drives its output, each in an async and a
 * blocking form with the same logic. The getters list the Output parameter group once and take the
 * pin count from root.output.nbrofoutputs. They choose a controller type from that count, then
 * fill each pin's normal state and enabled flag from its per-index keys. The setters send an
 * output action and require an HTTP 200 answer. Cancellation is rethrown unchanged; other failures
 * are wrapped in camera-specific exceptions carrying the connection string.
 */
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.NSeries.CgiRequests
{
    internal class OutputParamRequest : NSeriesCgiRequest
    {
        public OutputParamRequest(Camera nCamera)
            : base(nCamera)
        {
        }

        public async Task<IOControllerSettings> GetIOControllerSettingsAsync(CancellationToken token = default(CancellationToken))
        {
            IOControllerSettings ret = null;
            // Stays 0 when the count key is missing, which leaves Type unset and skips the per-pin
            // loop.
            int outputPinsNumber = 0;

            try
            {
                CameraResponse response = await SendAsync("param?action=list&group=Output", token).ConfigureAwait(false);

                string key = @"root.output.nbrofoutputs";

                if (response.BodyLines.ContainsKey(key))
                {
                    // Convert.ToInt32 parses the stored value; text that is not a whole number
                    // throws and is wrapped below.
                    outputPinsNumber = Convert.ToInt32(response.BodyLines[key]);
                }

                ret = new IOControllerSettings() { Enabled = true };

                // Example: a count of 4 gives Type Group and four pins with Index 0 to 3, each
                // enabled with a 1000 ms trigger duration, before the per-pin keys below may
                // change them.
                if (outputPinsNumber > 3)   //more than 3 =>group camera
                {
                    ret.Type = ControllerType.Group;

                    ret.Outputs = new List<Pin>(outputPinsNumber);

                    for (int i = 0; i < outputPinsNumber; i++)
                    {
                        (ret.Outputs as List<Pin>).Add(new Pin() { Index = i, Enabled = true, TriggerDurationMs = 1000 });
                    }
                }
                else
                {
                    // For 1 to 3 outputs only Type is set here, and the loop below reads those
                    // pins from ret.Outputs as the settings object provides them; any other count,
                    // such as 0, sets no type.
                    switch (outputPinsNumber)
                    {
                        case 1:
                            {
                                ret.Type = ControllerType.OneInOneOut;
                                break;
                            }
                        case 2:
                            {
                                ret.Type = ControllerType.Output2;
                                break;
                            }
                        case 3:
                            {
                                ret.Type = ControllerType.OneInTwoOut;
                                break;
                            }
                    }
                }

                // For pin i the keys are root.output.o{i}.do and root.output.o{i}.active, so i = 2
                // reads root.output.o2.do; a missing key leaves that pin value as it was.
                for (int i = 0; i < outputPinsNumber; i++)
                {
                    Pin pin = ret.Outputs.ElementAt(i);

                    //pinNormalState               
                    key = string.Format("root.output.o{0}.do", i);

                    if (response.BodyLines.ContainsKey(key))
                    {
                        // Values are compared after ToLower, so L and H match as well; any other
                        // value leaves NormalState unchanged.
                        if ((response.BodyLines[key] as string).ToLower() == "l")
                        {
                            pin.NormalState = PinNormalState.NormalClosed;
                        }
                        else if ((response.BodyLines[key] as string).ToLower() == "h")
                        {
                            pin.NormalState = PinNormalState.NormalOpen;
                        }
                    }                    
                    
                    //pinEnabled
                    key = string.Format("root.output.o{0}.active", i);

                    if (response.BodyLines.ContainsKey(key))
                    {
                        // Only the value open, in any letter case, enables the pin; any other
                        // present value disables it.
                        pin.Enabled = (response.BodyLines[key] as string).ToLower() == "open";
                    }
                }

            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                // Returns whatever was built before the abort, which is null if it came before the
                // settings object was created.
                return ret;
            }
            catch (Exception e)
            {
                // Every other failure, such as a failed request or an unparsable count, is wrapped
                // with the connection string and the method name.
                throw new CameraParamsReceptionException(conString, "GetIOControllerSettingsAsync", e);
            }

            return ret;
        }

        /// <summary>
        /// Blocking twin of GetIOControllerSettingsAsync, with the same parsing and the same method
        /// label in its wrapped exception.
        /// </summary>
        public IOControllerSettings GetIOControllerSettings(CancellationToken token = default(CancellationToken))
        {
            IOControllerSettings ret = null;
            int outputPinsNumber = 0;

            try
            {
                CameraResponse response = Send("param?action=list&group=Output", token);

                string key = @"root.output.nbrofoutputs";

                if (response.BodyLines.ContainsKey(key))
                {
                    outputPinsNumber = Convert.ToInt32(response.BodyLines[key]);
                }

                ret = new IOControllerSettings() { Enabled = true };

                if (outputPinsNumber > 3)   //more than 3 =>group camera
                {
                    ret.Type = ControllerType.Group;

                    ret.Outputs = new List<Pin>(outputPinsNumber);

                    for (int i = 0; i < outputPinsNumber; i++)
                    {
                        (ret.Outputs as List<Pin>).Add(new Pin() { Index = i, Enabled = true, TriggerDurationMs = 1000 });
                    }
                }
                else
                {
                    switch (outputPinsNumber)
                    {
                        case 1:
                            {
                                ret.Type = ControllerType.OneInOneOut;
                                break;
                            }
                        case 2:
                            {
                                ret.Type = ControllerType.Output2;
                                break;
                            }
                        case 3:
                            {
                                ret.Type = ControllerType.OneInTwoOut;
                                break;
                            }
                    }
                }

                for (int i = 0; i < outputPinsNumber; i++)
                {
                    Pin pin = ret.Outputs.ElementAt(i);

                    //pinNormalState               
                    key = string.Format("root.output.o{0}.do", i);

                    if (response.BodyLines.ContainsKey(key))
                    {
                        if ((response.BodyLines[key] as string).ToLower() == "l")
                        {
                            pin.NormalState = PinNormalState.NormalClosed;
                        }
                        else if ((response.BodyLines[key] as string).ToLower() == "h")
                        {
                            pin.NormalState = PinNormalState.NormalOpen;
                        }
                    }

                    //pinEnabled
                    key = string.Format("root.output.o{0}.active", i);

                    if (response.BodyLines.ContainsKey(key))
                    {
                        pin.Enabled = (response.BodyLines[key] as string).ToLower() == "open";
                    }
                }

            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                return ret;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "GetIOControllerSettingsAsync", e);
            }

            return ret;
        }

        public async Task SetOutputPinStateAsync(bool close, CancellationToken token = default(CancellationToken))
        {
            try
            {
                // The action value is fixed apart from its last encoded character, which close
                // selects: %2F when true, %5C when false.
                string requestStr = String.Format(@"output?action=1%3A" + (close ? @"%2F" : @"%5C"));

                CameraResponse response = await SendAsync(requestStr, token).ConfigureAwait(false);

                // A null or non-200 response counts as failure; the exception thrown here is
                // caught by the general handler below and becomes the inner exception of a second
                // CameraParamsSetException.
                if (response == null || response.ResponseCode != HttpStatusCode.OK)
                    throw new CameraParamsSetException(conString, "OutputPinsConfig");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "OutputPinsConfig", ex);
            }
        }   
        
        /// <summary>
        /// Blocking twin of SetOutputPinStateAsync, built on Send with the same checks and
        /// wrapping.
        /// </summary>
        public void SetOutputPinState(bool close, CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = String.Format(@"output?action=1%3A" + (close ? @"%2F" : @"%5C"));

                CameraResponse response = Send(requestStr, token);

                if (response == null || response.ResponseCode != HttpStatusCode.OK)
                    throw new CameraParamsSetException(conString, "OutputPinsConfig");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "OutputPinsConfig", ex);
            }
        }
    }
}
