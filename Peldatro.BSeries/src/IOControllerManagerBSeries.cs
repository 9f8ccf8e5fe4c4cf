/*
 * Drives the output contacts of B-series cameras. It reports a single IO controller profile,
 * chosen from a standard table by camera model, and opens or closes contacts on request.
 * TriggerOutput and TriggerOutputAsync run the same steps, one blocking and one awaiting. Each
 * resolves the controller and the output index, then records the pin in
 * closeOutputContactProcessing under a lock so that a second request for an equal pin is rejected.
 * Intercom models then go through the contact-program-aware TriggerOutputForIntercom path, and
 * other models go to the base implementation. The shared dictionary also feeds the request timeout
 * for controllers that cannot close several contacts at once, so any change to one path should be
 * made to its twin as well.
 */
using Peldatro;
using Peldatro.Camera;
using Peldatro.Camera.Components;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Base for B-series IO managers. Subclasses can override the requestTimeout-taking
    /// ChangeTriggerState overloads, which by default drop the timeout and call the four-argument
    /// overloads.
    /// </summary>
    public abstract class IOControllerManagerBSeries : IOControllerManagerBase
    {
        /// <summary>
        /// Logger shared by all subclasses. It is named after this declaring type, not after the
        /// runtime subclass.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Pins whose trigger call is still running, each mapped to its UTC start time and the
        /// linked cancellation source for that call. Entries live only for the length of one
        /// TriggerOutput call. Every access locks on the dictionary itself.
        /// </summary>
        protected Dictionary<ProcessingPin, Tuple<DateTime, CancellationTokenSource>> closeOutputContactProcessing;

        protected BSeriesBaseCamera bSeriesBaseCamera;

        public IOControllerManagerBSeries(BSeriesBaseCamera device)
            : base(device)
        {
            // The parameter is already typed as BSeriesBaseCamera, so this holds the same object
            // that is passed to the base constructor.
            bSeriesBaseCamera = device as BSeriesBaseCamera;
            closeOutputContactProcessing = new Dictionary<ProcessingPin, Tuple<DateTime, CancellationTokenSource>>();
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed task, because building the list
        /// needs no I/O.
        /// </summary>
        public override Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default)
        {
            return Task.FromResult(GetIOControllerSettings(token));
        }

        public override IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default)
        {
            // Looks up the standard controller profile for this camera model, taking into account
            // whether the camera has an output sensor.
            var standartSettings = Support.ControllerOptionsStandart.Distribute(camera.CamModel, camera.IsOutputSensorSupported);

            // A known type from the table wins. Without one, a camera with an output sensor is
            // reported as a Digital controller, and otherwise the entry stays Unknown and Enabled
            // keeps its default. Each branch returns exactly one element, and Index is never
            // assigned, so a lookup by controllerIndex finds it only when the requested index
            // equals Index's default.
            if (standartSettings.ControllerType != ControllerType.Unknown)
            {
                return new IOControllerSettings[] { new IOControllerSettings { Type = standartSettings.ControllerType, Enabled = true } };
            }
            else if (camera.IsOutputSensorSupported)
            {
                return new IOControllerSettings[] { new IOControllerSettings { Type = ControllerType.Digital, Enabled = true } };
            }
            else
            {
               return new IOControllerSettings[] { new IOControllerSettings { Type = ControllerType.Unknown } };
            }
        }

        public override Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
            SetIOControllerSettings(controllerSettings, token);
            // Returns an already completed task, and the string result is never read by the
            // caller.
            return Task.FromResult(string.Empty);
        }

        public override void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
            // Hands the settings to the camera, which applies them to its output sensor
            // configuration.
            bSeriesBaseCamera.UpdateOutputSensorConfigAsync(controllerSettings);
        }

        /// <summary>
        /// The status argument is the state the contact is driven to. The method returns without
        /// doing anything when the camera reports no output sensor.
        /// </summary>
        public override async Task TriggerOutputAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1, CancellationToken token = default)
        {
            if (!camera.IsOutputSensorSupported)
            {
                return;
            }

            var controller = await GetIOControllerAsync(controllerIndex, token).ConfigureAwait(false);

            // An outputIndex of -1 stands for the default contact, which is taken from the
            // standard contact-program profile for this controller type.
            if (outputIndex == -1)
            {
                outputIndex = GetDefaultOutputContactNumber(controller.Type);
            }

            // The key combines the output index, the controller index and the output's configured
            // trigger duration, with 1000 ms used when none is set. That duration is what the
            // non-simultaneous timeout sum adds up for each active pin. ElementAt throws when
            // outputIndex is past the end of the outputs.
            var processingPin = new ProcessingPin(outputIndex, controllerIndex, controller.Outputs.ElementAt(outputIndex).TriggerDurationMs ?? 1000);
            CancellationTokenSource cancellationTokenSource = null;

            try
            {
                // The check and the add happen under one lock, so two concurrent calls for the
                // same pin cannot both pass.
                lock (closeOutputContactProcessing)
                {
                    if (closeOutputContactProcessing.ContainsKey(processingPin))
                    {
                        // A request for a pin that is already being processed is rejected, not
                        // queued.
                        throw new OutputContactAlreadyProcessingException(camera.conString, outputIndex);
                    }

                    // A linked source lets the intercom path be cancelled by the caller's token.
                    // It is stored next to the start time so the entry carries both.
                    cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
                    closeOutputContactProcessing.Add(processingPin, new Tuple<DateTime, CancellationTokenSource>(DateTime.UtcNow, cancellationTokenSource));
                }

                // Intercom models take the contact-program path with the linked token. Every other
                // model is handled by the base implementation with the caller's token.
                if (BCamModels.IsIntercom(camera.CamModel))
                {
                    await TriggerOutputForIntercomAsync(status, outputIndex, controllerIndex, triggeredDurationMs, cancellationTokenSource.Token).ConfigureAwait(false);
                }
                else
                {
                    await base.TriggerOutputAsync(status, outputIndex, controllerIndex, triggeredDurationMs, token).ConfigureAwait(false);
                }
            }
            finally
            {
                // Removal and disposal sit in finally so the pin can be triggered again after a
                // failure or a cancellation.
                lock (closeOutputContactProcessing)
                {
                    closeOutputContactProcessing.Remove(processingPin);
                }
                cancellationTokenSource?.Dispose();
            }
        }

        /// <summary>
        /// Blocking twin of TriggerOutputAsync. It resolves the controller and pin, registers the
        /// pin and dispatches in the same order.
        /// </summary>
        public override void TriggerOutput(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1, CancellationToken token = default)
        {
            if (!camera.IsOutputSensorSupported)
            {
                return;
            }

            var controller = GetIOController(controllerIndex, token);

            if (outputIndex == -1)
            {
                outputIndex = GetDefaultOutputContactNumber(controller.Type);
            }

            var processingPin = new ProcessingPin(outputIndex, controllerIndex, controller.Outputs.ElementAt(outputIndex).TriggerDurationMs ?? 1000);
            CancellationTokenSource cancellationTokenSource = null;

            try
            {
                lock (closeOutputContactProcessing)
                {
                    if (closeOutputContactProcessing.ContainsKey(processingPin))
                    {
                        throw new OutputContactAlreadyProcessingException(camera.conString, outputIndex);
                    }

                    cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
                    closeOutputContactProcessing.Add(processingPin, new Tuple<DateTime, CancellationTokenSource>(DateTime.UtcNow, cancellationTokenSource));
                }

                if (BCamModels.IsIntercom(camera.CamModel))
                {
                    TriggerOutputForIntercom(status, outputIndex, controllerIndex, triggeredDurationMs, cancellationTokenSource.Token);
                }
                else
                {
                    base.TriggerOutput(status, outputIndex, controllerIndex, triggeredDurationMs, token);
                }
            }
            finally
            {
                lock (closeOutputContactProcessing)
                {
                    closeOutputContactProcessing.Remove(processingPin);
                }
                cancellationTokenSource?.Dispose();
            }
        }

        /// <summary>
        /// Sets the contact to status, raises state-change events, and then acts on
        /// triggeredDurationMs. A value of 0 leaves the contact as set, a negative value waits
        /// (when closing) until 3000 ms before requestTimeout, and a positive value waits that long
        /// and then sends the opposite state.
        /// </summary>
        private async Task TriggerOutputForIntercomAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1, CancellationToken token = default)
        {
            var requestTimeout = 0;
            // May be null when the camera has no program for this contact number.
            var outputContactProgram = camera.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == outputIndex);
            // Only the exact value -1 is rejected here. Other negative durations pass and take the
            // negative branch below.
            if (outputContactProgram == null && triggeredDurationMs == -1)
            {
                throw new ArgumentOutOfRangeException(outputIndex.ToString());
            }

            var controller = await GetIOControllerAsync(controllerIndex, token).ConfigureAwait(false);
            if (controller == null || controller == null)
            {
                // The error reports the connection string and the camera MAC formatted with
                // dashes.
                throw new NotFoundControllerException(controllerIndex, camera.conString, MACAddress.MacAddressToString(camera.MacAddress, "-"));
            }

            var pin = controller.Outputs.ElementAt(outputIndex);
            var ex = (Exception)null;

            try
            {
                // When the controller can close contacts simultaneously, the timeout is this
                // contact's own closure duration from its program, or else the pin's
                // TriggerDurationMs, or else it stays 0.
                if (controller.Type.SupportsSimultaneousClosure())
                {
                    if (outputContactProgram != null)
                    {
                        requestTimeout = (int)outputContactProgram?.DurationClosure;
                    }
                    else if (pin != null)
                    {
                        if (pin.TriggerDurationMs.HasValue)
                        {
                            requestTimeout = pin.TriggerDurationMs.Value;
                        }
                    }
                }
                else
                {
                    // Otherwise the timeout is the sum of TriggeredDurationOnDeviceMs over all
                    // pins in progress, plus 6000 ms minus the time since the oldest of them
                    // started. For example, pins of 1000 and 2000 ms with the oldest started 500
                    // ms ago give 3000 + 6000 - 500 = 8500.
                    var dateTimeMinimalProcessing = DateTime.MaxValue;
                    lock (closeOutputContactProcessing)
                    {
                        foreach (var processing in closeOutputContactProcessing)
                        {
                            requestTimeout += processing.Key.TriggeredDurationOnDeviceMs;
                            if (dateTimeMinimalProcessing > processing.Value.Item1)
                            {
                                dateTimeMinimalProcessing = processing.Value.Item1;
                            }
                        }
                    }
                    // MaxValue remains only when the dictionary was empty, and in that case no
                    // 6000 ms allowance is added.
                    if (dateTimeMinimalProcessing != DateTime.MaxValue)
                    {
                        requestTimeout += 6000 - (int)(DateTime.UtcNow - dateTimeMinimalProcessing).TotalMilliseconds;
                    }
                }

                // The start time is taken after the timeout is computed, so the wait below
                // subtracts only the time spent on the state-change request.
                var dateTimeStartTrigger = DateTime.UtcNow;
                // When the contact's program already has this status, both the device request and
                // the first event are skipped. A contact without a program always gets the
                // request.
                if (IsNeedfulChangeTriggerState(status, outputIndex, controllerIndex))
                {
                    if (outputContactProgram != null)
                    {
                        // The program state is updated before the event is raised, so handlers see
                        // the new value.
                        outputContactProgram.Closure = status;
                    }
                    OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, status, null, false));
                    await ChangeTriggerStateAsync(status, outputIndex, controllerIndex, requestTimeout, token).ConfigureAwait(false);
                }

                if (triggeredDurationMs == 0)
                {
                    //do nothing
                }
                else if (triggeredDurationMs < 0)
                {
                    // With a negative duration, only closing waits. For example, requestTimeout
                    // 8500 with a request that took 200 ms gives a delay of 8500 - 3000 - 200 =
                    // 5300 ms. No request restoring the state is sent here, but finally still
                    // records and reports the opposite state.
                    if (status)
                    {
                        int elapsedTimeMs = Convert.ToInt32((DateTime.UtcNow - dateTimeStartTrigger).TotalMilliseconds);
                        int delay = requestTimeout - 3000 - elapsedTimeMs;
                        if (delay > 0)
                        {
                            await Task.Delay(delay, token).ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    // With a positive duration, the method waits, then reports and sends the
                    // opposite state. Together with finally, a successful run raises the !status
                    // event twice.
                    await Task.Delay(triggeredDurationMs, token).ConfigureAwait(false);
                    OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, !status, null, false));
                    await ChangeTriggerStateAsync(!status, outputIndex, controllerIndex, requestTimeout, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates unwrapped, and finally still reports the opposite state
                // because the duration is not 0.
                throw;
            }
            catch (ThreadAbortException)
            {
                //do nothing
            }
            catch (Exception e)
            {
                // ex is set before the throw so that finally passes the failure along in its
                // event.
                ex = new CloseOutputContactException(camera.conString, outputIndex, e);
                throw ex;
            }
            finally
            {
                // The revert is reported whenever a duration was requested or the call failed.
                // With a duration of 0 and success, the contact is left as set and nothing more is
                // reported.
                if (triggeredDurationMs != 0 || ex != null)
                {
                    if (outputContactProgram != null)
                    {
                        outputContactProgram.Closure = !status;
                    }
                    OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, !status, ex, false));
                }
            }
        }

        /// <summary>
        /// Blocking twin of TriggerOutputForIntercomAsync. It waits on the token's wait handle
        /// instead of Task.Delay.
        /// </summary>
        private void TriggerOutputForIntercom(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1, CancellationToken token = default)
        {
            var requestTimeout = 0;
            var outputContactProgram = camera.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == outputIndex);
            if (outputContactProgram == null && triggeredDurationMs == -1)
            {
                throw new ArgumentOutOfRangeException(outputIndex.ToString());
            }

            var controller = GetIOController(controllerIndex, token);
            if (controller == null || controller == null)
            {
                throw new NotFoundControllerException(controllerIndex, camera.conString, MACAddress.MacAddressToString(camera.MacAddress, "-"));
            }

            var pin = controller.Outputs.ElementAt(outputIndex);
            var ex = (Exception)null;

            try
            {
                if (controller.Type.SupportsSimultaneousClosure())
                {
                    if (outputContactProgram != null)
                    {
                        requestTimeout = (int)outputContactProgram?.DurationClosure;
                    }
                    else if (pin != null)
                    {
                        if (pin.TriggerDurationMs.HasValue)
                        {
                            requestTimeout = pin.TriggerDurationMs.Value;
                        }
                    }
                }
                else
                {
                    var dateTimeMinimalProcessing = DateTime.MaxValue;
                    lock (closeOutputContactProcessing)
                    {
                        foreach (var processing in closeOutputContactProcessing)
                        {
                            requestTimeout += processing.Key.TriggeredDurationOnDeviceMs;
                            if (dateTimeMinimalProcessing > processing.Value.Item1)
                            {
                                dateTimeMinimalProcessing = processing.Value.Item1;
                            }
                        }
                    }
                    if (dateTimeMinimalProcessing != DateTime.MaxValue)
                    {
                        requestTimeout += 6000 - (int)(DateTime.UtcNow - dateTimeMinimalProcessing).TotalMilliseconds;
                    }
                }

                var dateTimeStartTrigger = DateTime.UtcNow;
                if (IsNeedfulChangeTriggerState(status, outputIndex, controllerIndex))
                {
                    if (outputContactProgram != null)
                    {
                        outputContactProgram.Closure = status;
                    }
                    OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, status, null, false));
                    ChangeTriggerState(status, outputIndex, controllerIndex, requestTimeout, token);
                }

                if (triggeredDurationMs == 0)
                {
                    //do nothing
                }
                else if (triggeredDurationMs < 0)
                {
                    if (status)
                    {
                        int elapsedTimeMs = Convert.ToInt32((DateTime.UtcNow - dateTimeStartTrigger).TotalMilliseconds);
                        int delay = requestTimeout - 3000 - elapsedTimeMs;
                        if (delay > 0)
                        {
                            // WaitOne returns early when the token is cancelled, and the following
                            // check turns that into an OperationCanceledException.
                            token.WaitHandle.WaitOne(delay);
                        }
                        token.ThrowIfCancellationRequested();
                    }
                }
                else
                {
                    // Same as above: cancellation cuts the wait short and is thrown before the
                    // opposite state is sent.
                    token.WaitHandle.WaitOne(triggeredDurationMs);
                    token.ThrowIfCancellationRequested();
                    OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, !status, null, false));
                    ChangeTriggerState(!status, outputIndex, controllerIndex, requestTimeout, token);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                //do nothing
            }
            catch (Exception e)
            {
                ex = new CloseOutputContactException(camera.conString, outputIndex, e);
                throw ex;
            }
            finally
            {
                if (triggeredDurationMs != 0 || ex != null)
                {
                    if (outputContactProgram != null)
                    {
                        outputContactProgram.Closure = !status;
                    }
                    OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, !status, ex, false));
                }
            }
        }

        /// <summary>
        /// The default ignores requestTimeout. Subclasses that need the computed timeout override
        /// this overload.
        /// </summary>
        protected virtual async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, int requestTimeout = -1, CancellationToken token = default)
        {
            await ChangeTriggerStateAsync(status, outputIndex, controllerIndex, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking counterpart that also ignores requestTimeout by default.
        /// </summary>
        protected virtual void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, int requestTimeout = -1, CancellationToken token = default)
        {
            ChangeTriggerState(status, outputIndex, controllerIndex, token);
        }

        /// <summary>
        /// Настройки контроллера с указанным индексом (null, если такого нет)
        /// </summary>
        protected async Task<IOControllerSettings> GetIOControllerAsync(int controllerIndex, CancellationToken token = default)
        {
            // Goes through the virtual settings method, so a subclass's controller list is the one
            // searched.
            var controllers = await GetIOControllerSettingsAsync(token).ConfigureAwait(false);
            return controllers?.FirstOrDefault(c => c.Index == controllerIndex);
        }

        protected IOControllerSettings GetIOController(int controllerIndex, CancellationToken token = default)
        {
            return GetIOControllerSettings(token)?.FirstOrDefault(c => c.Index == controllerIndex);
        }

        /// <summary>
        /// Нужно ли менять состояние контакта: не нужно, если программа контакта уже в этом состоянии
        /// </summary>
        protected bool IsNeedfulChangeTriggerState(bool status, int outputIndex, int controllerIndex)
        {
            // A null program list also counts as needing a change, like a missing program.
            var outputContactProgram = camera.OutputContactProgramList?.FirstOrDefault(item => item.NumberContact == outputIndex);
            return outputContactProgram == null || outputContactProgram.Closure != status;
        }

        protected override int GetDefaultOutputContactNumber(ControllerType type)
        {
            // Picks the first contact in the standard profile for this type and model that is
            // enabled by default, and falls back to the base numbering when the profile has none.
            var profileOc = Support.OutputContactProgramStandart.Distribute(type, camera.CamModel).Where(oc => oc.EnabledDefault).FirstOrDefault();
            return profileOc == null ? base.GetDefaultOutputContactNumber(type) : profileOc.NumberContact;
        }
    }
}
