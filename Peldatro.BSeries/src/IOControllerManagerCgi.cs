/*
 * Reads and writes a camera's or intercom's input/output controller settings over its CGI
 * interface, and switches controller outputs on and off. A full read builds one list from up to
 * three sources in a fixed order: the device's own embedded controller (DKS-series models only), a
 * controller reported by the controller CGI, and RS-485 controllers reached through the embedded
 * one. If none of these yields anything, it falls back to the base class. Each controller is then
 * renumbered by its position in the list, and the list replaces the shared cache, so Index values
 * match the latest full read. Writes and output switching pick a request type by the controller's
 * Type and the device class. Every operation has an async and a blocking form that follow the same
 * steps.
 */
using Peldatro;
using Peldatro.BSeries.API;
using Peldatro.BSeries.ZenroRel;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Класс для управления контроллерами входов и выходов камеры через CGI.
    /// </summary>
    internal class IOControllerManagerCgi : IOControllerManagerBSeries
    {
        #region Construction

        /// <summary>
        /// Параметры контроллеров, прочитанные последними (по возрастанию индекса).
        /// </summary>
        private readonly List<IOControllerSettings> controllerSettingsCache = new List<IOControllerSettings>();

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="device">Ссылка на объект камера.</param>
        public IOControllerManagerCgi(BSeriesBaseCamera device) : base(device) { }

        #endregion Construction

        #region Methods that work acync

        /// <summary>
        /// Метод для получения параметров всех контроллеров устройства (входа, выхода и т.д.).
        /// </summary>
        /// <param name="token">Объект отмены операции.</param>
        /// <returns>Возвращает коллекцию параметров контроллеров.</returns>
        public override async Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default)
        {
            // Controllers are collected in the order embedded, controller CGI, RS-485. This order
            // decides the Index each one receives at the end of the method.
            var controllerSettings = new List<IOControllerSettings>(0);

            // Declared outside the model checks because the RS-485 step below runs only when an
            // embedded controller was built. It stays null for non-DKS models and for DKS-series
            // devices of any other class.
            IOControllerSettings embeddedCtrOpt = null;

            if (!string.IsNullOrEmpty(camera.CamModel))
            {
                // The embedded controller is built only for DKS-series models. An empty CamModel
                // skips this step entirely.
                if (BCamModels.IsDKSSeries(camera.CamModel))
                {
                    // DeviceDKS reads per-output keep-open flags as well as the door open time,
                    // while DeviceDKSZenroRelSlim takes only the door open time. Any other
                    // DKS-series class gets no embedded controller.
                    if (camera is API.DeviceDKS)
                    {
                        embeddedCtrOpt = GetEmbeddedControllerSettingsDKS();
                    }
                    else if (camera is ZenroRel.DeviceDKSZenroRelSlim)
                    {
                        embeddedCtrOpt = GetEmbeddedControllerSettingsDKSZenroRelSlim();
                    }

                    if (embeddedCtrOpt != null)
                    {
                        controllerSettings.Add(embeddedCtrOpt);
                    }
                }
            }


            // Queried only when the device's support table names the controller CGI as its
            // output-settings protocol. A null reply adds nothing to the list.
            if (bSeriesBaseCamera.CamSupportFunctions.OutputSensorSettingsProtocol == OutputSensorSettingsProtocol.ControllerCGI)
            {
                var ctrCgi = new ControllerCgiRequest(camera.conString, camera.NetworkTimeouts);

                // The flag is true only for CameraAPI devices, matching the authInRequest value
                // the set path passes for the same class.
                var controllerAPIOption = await ctrCgi.GetControllerSettingsAsync(camera is API.CameraAPI, token).ConfigureAwait(false);

                if (controllerAPIOption != null)
                {
                    controllerSettings.Add(controllerAPIOption);
                }
            }

            // RS-485 controllers are wired through the embedded controller, so they are looked up
            // only when it exists. Their output durations are then taken from it.
            if (embeddedCtrOpt != null)
            {
                var controller485 = await GetControllerRs485SettingsAsync(embeddedCtrOpt, token).ConfigureAwait(false);

                if (controller485 != null && controller485.Any())
                {
                    controllerSettings.AddRange(controller485);
                }
            }

            // The base-class read is used only when all three sources above produced nothing. Its
            // result replaces them rather than being merged with them.
            if (!controllerSettings.Any())
            {
                var cgiSettings = await base.GetIOControllerSettingsAsync(token).ConfigureAwait(false);

                controllerSettings.AddRange(cgiSettings);
            }

            // Index is overwritten by list position, whatever the sources reported. Example: an
            // embedded controller, one controller-CGI entry and two RS-485 entries get 0, 1, 2 and
            // 3.
            for (int i = 0; i < controllerSettings.Count; i++)
            {
                controllerSettings[i].Index = i;
            }

            // The cache is replaced as a whole under its own lock, so readers that also lock it
            // never see a half-filled list. It holds references to the same objects that are
            // returned, so later changes to them show in the cache too.
            lock (controllerSettingsCache)
            {
                controllerSettingsCache.Clear();
                controllerSettingsCache.AddRange(controllerSettings);
            }

            return controllerSettings;
        }

        /// <summary>
        /// Returns null when the device does not support an RS-485 controller. The caller treats
        /// null the same as an empty result.
        /// </summary>
        private async Task<IEnumerable<IOControllerSettings>> GetControllerRs485SettingsAsync(IOControllerSettings embeddedCtrOpt, CancellationToken token)
        {
            if (bSeriesBaseCamera.CamSupportFunctions.RS485ControllerSupported)
            {
                var rs485Controller = new Rs485CgiRequest(camera.conString, camera.NetworkTimeouts);

                var controller485 = await rs485Controller.GetIOControllerSettingsAsync(token).ConfigureAwait(false);

                // Аппаратная привязка rs-485 управляется через встроенный контроллер
                // Согласно прошивки DKS v.4.5.5.2 (В указанной прошивке проверенной на тестовой модели) реализовано следующее поведение:
                // У устройств управляемых по rs-485 ProperyName (Длительность EAS -> Длительность Сработки) устанавливается таким же
                // как и у встроенного контроллера.
                if (embeddedCtrOpt != null && embeddedCtrOpt.Outputs.Any())
                {
                    // Every output of every RS-485 controller gets the trigger duration of the
                    // embedded controller's first output. Example: if that output is 3000 ms, all
                    // RS-485 outputs read 3000 ms, whatever the device reported for them.
                    foreach (var contr in controller485)
                    {
                        foreach (var output in contr.Outputs)
                        {
                            output.TriggerDurationMs = embeddedCtrOpt.Outputs.First().TriggerDurationMs;
                        }
                    }
                }

                // When the embedded controller has no outputs, the RS-485 durations are returned
                // as the device reported them.
                return controller485;
            }

            return null;
        }

        /// <summary>
        /// Builds an enabled embedded controller and fills its outputs from the multiuser intercom
        /// options. If those options are unavailable, the outputs keep whatever values the
        /// IOControllerSettings constructor gives them.
        /// </summary>
        private IOControllerSettings GetEmbeddedControllerSettingsDKS()
        {
            var intercom = new IOControllerSettings
            {
                Type = ControllerType.Embedded,
                Model = string.Empty,
                Enabled = true
            };

            try 
            {
                // If either manager in this chain is absent, mio is null and no output is changed.
                var mio = camera.Intercom?.MultiuserIntercomOptionsManager?.GetMultiuserIntercomOptions();

                if (mio != null)
                {
                    // The pins iterated are the ones the new IOControllerSettings object creates.
                    // Each pin's Index is also used as the position of its keep-open flag.
                    foreach (var pin in intercom.Outputs)
                    {
                        pin.Enabled = true;

                        // A per-output keep-open flag takes priority over the global switch: such
                        // a pin gets duration 0 and stays triggered. A pin whose flag is false or
                        // null falls through to the global check below.
                        if (mio.KeepDoorsOpen is not null && mio.KeepDoorsOpen[pin.Index] is true)
                        {
                            pin.TriggerDurationMs = 0;
                            pin.KeepTriggered = mio.KeepDoorsOpen[pin.Index];
                        }
                        else if (mio.IsKeepDoorsOpenEnabled is true)
                        {
                            // Global keep-doors-open mode gives duration 0 and a permanent trigger
                            // to every pin whose own flag is not true.
                            pin.TriggerDurationMs = 0;
                            pin.KeepTriggered = true;
                        }
                        else
                        {
                            // Otherwise the pin pulses for the door open time, and KeepTriggered
                            // keeps its default value.
                            pin.TriggerDurationMs = mio.DoorOpenTime;
                        }
                    }
                }
            }
            catch (CameraParamsReceptionException e)
            {
                // When CheckInnerException matches a CameraForbiddenResponseException, the account
                // cannot read the options. The failure is logged as a warning and the controller
                // is still returned with its default outputs. Any other reception error is
                // rethrown with its stack intact.
                if (e.CheckInnerException(item => item is CameraForbiddenResponseException))
                {
                    // The log arguments are the device IP, the MAC address with colons (or "---"
                    // when unknown), the current security level, the Administrator level, and the
                    // duration of the first output.
                    log.WarnFormat(LogMessages.Log_UndefinedOutputSensorConfig,
                                   camera.conString.ip,
                                   camera.MacAddress != null ? MACAddress.MacAddressToString(camera.MacAddress, ":") : "---",
                                   camera.SecurityLevel.ToString(),
                                   UserSecurityLevelType.Administrator.ToString(),
                                   intercom.Outputs?.First()?.TriggerDurationMs);
                }
                else
                {
                    throw;
                }
            }

            return intercom;
        }

        /// <summary>
        /// Works like the DKS variant but without keep-open handling: every output is enabled and
        /// pulses for the door open time.
        /// </summary>
        private IOControllerSettings GetEmbeddedControllerSettingsDKSZenroRelSlim()
        {
            var intercom = new IOControllerSettings
            {
                Type = ControllerType.Embedded,
                Model = string.Empty,
                Enabled = true
            };

            try
            {
                // If the intercom or its options manager is absent, the outputs keep their default
                // values.
                var mio = camera.Intercom?.MultiuserIntercomOptionsManager?.GetMultiuserIntercomOptions();

                if (mio != null)
                {
                    foreach (var pin in intercom.Outputs)
                    {
                        pin.Enabled = true;
                        pin.TriggerDurationMs = mio.DoorOpenTime;
                    }
                }
            }
            catch (CameraParamsReceptionException e)
            {
                // A forbidden response is logged and the default controller is returned; any other
                // reception error is rethrown, as in the DKS variant.
                if (e.CheckInnerException(item => item is CameraForbiddenResponseException))
                {
                    log.WarnFormat(LogMessages.Log_UndefinedOutputSensorConfig,
                                   camera.conString.ip,
                                   camera.MacAddress != null ? MACAddress.MacAddressToString(camera.MacAddress, ":") : "---",
                                   camera.SecurityLevel.ToString(),
                                   UserSecurityLevelType.Administrator.ToString(),
                                   intercom.Outputs?.First()?.TriggerDurationMs);
                }
                else
                {
                    throw;
                }
            }

            return intercom;
        }

        /// <summary>
        /// Метод для установки параметров конкретного контроллера.
        /// </summary>
        /// <param name="controllerSettings">Параметры контроллера.</param>
        /// <param name="token">Объект отмены операции.</param>
        public override async Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
            if (controllerSettings == null)
            {
                // A null argument is rejected before any lookup or request is made.
                throw new ArgumentNullException(nameof(controllerSettings));
            }

            // Controllers whose Type casts to 999 are written through the RS-485 CGI. All others
            // are routed by device class below.
            if ((int)controllerSettings.Type == 999)
            {
                // The stored controller at the same Index supplies the RS-485 device index, which
                // a plain IOControllerSettings does not carry. If that stored controller is not an
                // IOControllerSettingsRs485, the call is rejected with ArgumentInvalidException.
                var tmpControllerOption = await GetIOControllerAsync(controllerSettings.Index, token).ConfigureAwait(false);

                if (!(controllerSettings is IOControllerSettings && tmpControllerOption is IOControllerSettingsRs485 srcSettings))
                {
                    throw new ArgumentInvalidException(nameof(controllerSettings), controllerSettings);
                }

                // The new object combines the caller's settings with the stored device index, so
                // the write reaches the same bus device that was read.
                var newControllerOption = new IOControllerSettingsRs485(controllerSettings, srcSettings.DeviceIndex);

                // The stored object is replaced by the new one, and the list is re-sorted by Index
                // to keep the cache in ascending order.
                controllerSettingsCache.Remove(srcSettings as IOControllerSettings);
                controllerSettingsCache.Add(newControllerOption as IOControllerSettings);
                controllerSettingsCache.Sort((x, y) => x.Index.CompareTo(y.Index));

                var rs485 = new Rs485CgiRequest(camera.conString, camera.NetworkTimeouts);

                await rs485.SetIOControllerSettingsAsync(newControllerOption, token).ConfigureAwait(false);
            }
            else if (!string.IsNullOrEmpty(camera.CamModel))
            {
                // The checks run in order and the first matching class wins. ZenroRelSlim devices
                // and cameras write through the controller CGI without credentials in the request,
                // while DeviceDKS and unmatched classes use the base implementation. When CamModel
                // is null or empty, nothing is sent.
                if (camera is DeviceDKSZenroRelSlim)
                {
                    await SetControllerCgiOptionsAsync(controllerSettings, false, token).ConfigureAwait(false);
                }
                else if (camera is CameraZenroRelSlim)
                {
                    await SetControllerCgiOptionsAsync(controllerSettings, false, token).ConfigureAwait(false);
                }
                else if (camera is DeviceDKS)
                {
                    await base.SetIOControllerSettingsAsync(controllerSettings, token).ConfigureAwait(false);
                }
                else if (camera is API.CameraAPI)
                {
                    // Only CameraAPI devices send credentials inside the controller CGI request.
                    await SetControllerCgiOptionsAsync(controllerSettings, true, token).ConfigureAwait(false);
                }
                else
                {
                    await base.SetIOControllerSettingsAsync(controllerSettings, token).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Метод изменения состояния выхода контроллера.
        /// </summary>
        /// <param name="status">Состояние выхода (true - выход включен).</param>
        /// <param name="outputIndex">Индекс выхода, состояние которого необходимо установить.</param>
        /// <param name="controllerIndex">Индекс контроллера.</param>
        /// <param name="token">Объект отмены операции.</param>
        protected override async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            // Delegates with a request timeout of -1, the same default the longer overload
            // declares.
            await ChangeTriggerStateAsync(status, outputIndex, controllerIndex, -1, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Метод изменения состояния выхода контроллера.
        /// </summary>
        /// <param name="status">Состояние выхода (true - выход включен).</param>
        /// <param name="outputIndex">Индекс выхода, состояние которого необходимо установить.</param>
        /// <param name="controllerIndex">Индекс контроллера.</param>
        /// <param name="requestTimeout">Таймаут с которым будет отправлен запрос.</param>
        /// <param name="token">Объект отмены операции.</param>
        protected override async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, int requestTimeout = -1, CancellationToken token = default)
        {
            // Negative indexes are rejected before any lookup or network call.
            if (outputIndex < 0)
            {
                throw new ArgumentInvalidException(nameof(outputIndex));
            }

            if (controllerIndex < 0)
            {
                throw new ArgumentInvalidException(nameof(controllerIndex));
            }

            var settings = await GetIOControllerAsync(controllerIndex, token).ConfigureAwait(false);

            if (settings == null || settings == null)
            {
                // A missing controller raises NotFoundControllerException, which includes the
                // connection string and the MAC address formatted with dashes.
                throw new NotFoundControllerException(controllerIndex, camera.conString, MACAddress.MacAddressToString(camera.MacAddress, "-"));
            }

            // RS-485 outputs can only be pulsed. A request to turn an output off returns without
            // contacting the device.
            if ((int)settings.Type == 999)
            {
                if (!status)
                {
                    return;
                }

                // A Type of 999 on an object that is not IOControllerSettingsRs485 has no device
                // index to address, so it is reported as an unsupported Type value.
                var controllerRs485Settings = settings as IOControllerSettingsRs485;

                if (controllerRs485Settings is not null)
                {
                    var rs485 = new Rs485CgiRequest(camera.conString, camera.NetworkTimeouts);
                    // The output index and the bus device index together select the RS-485 output
                    // to pulse.
                    await rs485.TriggerOutputAsync(outputIndex, controllerRs485Settings.DeviceIndex, token).ConfigureAwait(false);
                }
                else
                {
                    throw new DontSupportParamValueException(nameof(settings.Type), settings.Type.ToString());
                }
            }
            else if (BCamModels.IsDKSSeries(camera.CamModel))
            {
                // DKS-series intercoms also only activate outputs, so a status of false is
                // ignored.
                if (!status)
                {
                    return;
                }

                var intercomCgi = new IntercomCgiRequest(camera.conString, camera.NetworkTimeouts);
                await intercomCgi.ActivateOutputAsync(outputIndex, token).ConfigureAwait(false);
            }
            else
            {
                // Other devices set the pin to the requested state, on or off. The request is
                // built from the device's intercom flag, ZenroRel flag and firmware version.
                var alarmout = new AlarmoutCgiRequest(camera.IsIntercom, camera.IsZenrorelEnabled, camera.FirmwareVersion, camera.conString, camera.NetworkTimeouts);

                // A requestTimeout of -1 comes from the shorter overload.
                await alarmout.SetOutputPinStateAsync(outputIndex, status, requestTimeout, token).ConfigureAwait(false);
            }
        }

        #endregion Methods that work acync

        #region Methods that work sync

        /// <summary>
        /// Метод для получения параметров всех контроллеров устройства (входа, выхода и т.д.).
        /// </summary>
        /// <param name="token">Объект отмены операции.</param>
        /// <returns>Возвращает коллекцию параметров контроллеров.</returns>
        public override IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default)
        {
            // Blocking form of GetIOControllerSettingsAsync. It reads the same sources in the same
            // order, so both forms assign the same Index values.
            var controllerSettings = new List<IOControllerSettings>(0);

            IOControllerSettings embeddedCtrOpt = null;

            if (!string.IsNullOrEmpty(camera.CamModel))
            {
                if (BCamModels.IsDKSSeries(camera.CamModel))
                {
                    if (camera is API.DeviceDKS)
                    {
                        // Embedded controller for DeviceDKS, including the per-output keep-open
                        // flags.
                        embeddedCtrOpt = GetEmbeddedControllerSettingsDKS();
                    }
                    else if (camera is ZenroRel.DeviceDKSZenroRelSlim)
                    {
                        embeddedCtrOpt = GetEmbeddedControllerSettingsDKSZenroRelSlim();
                    }

                    if (embeddedCtrOpt != null)
                    {
                        controllerSettings.Add(embeddedCtrOpt);
                    }
                }
            }


            if (bSeriesBaseCamera.CamSupportFunctions.OutputSensorSettingsProtocol == OutputSensorSettingsProtocol.ControllerCGI)
            {
                var ctrCgi = new ControllerCgiRequest(camera.conString, camera.NetworkTimeouts);

                // As in the async form, only CameraAPI devices pass true for authentication.
                var controllerAPIOption = ctrCgi.GetControllerSettings(camera is API.CameraAPI, token);

                if (controllerAPIOption != null)
                {
                    controllerSettings.Add(controllerAPIOption);
                }
            }

            if (embeddedCtrOpt != null)
            {
                // Null here means the device has no RS-485 controller support.
                var controller485 = GetControllerRs485Settings(embeddedCtrOpt, token);

                if (controller485 != null && controller485.Any())
                {
                    controllerSettings.AddRange(controller485);
                }
            }

            if (!controllerSettings.Any())
            {
                // Fallback used only when no other source produced a controller.
                var cgiSettings = base.GetIOControllerSettings(token);

                controllerSettings.AddRange(cgiSettings);
            }

            for (int i = 0; i < controllerSettings.Count; i++)
            {
                // Renumbers by list position. Example: if only the base fallback returned two
                // controllers, they become 0 and 1.
                controllerSettings[i].Index = i;
            }

            lock (controllerSettingsCache)
            {
                // Replaces the whole cache under its lock, exactly as the async form does.
                controllerSettingsCache.Clear();
                controllerSettingsCache.AddRange(controllerSettings);
            }

            return controllerSettings;
        }

        /// <summary>
        /// Blocking form of GetControllerRs485SettingsAsync. It returns null when RS-485 is
        /// unsupported and copies the embedded controller's first-output duration in the same way.
        /// </summary>
        private IEnumerable<IOControllerSettings> GetControllerRs485Settings(IOControllerSettings embeddedCtrOpt, CancellationToken token)
        {
            if (bSeriesBaseCamera.CamSupportFunctions.RS485ControllerSupported)
            {
                var rs485Controller = new Rs485CgiRequest(camera.conString, camera.NetworkTimeouts);

                var controller485 = rs485Controller.GetIOControllerSettings(token);

                // Аппаратная привязка rs-485 управляется через встроенный контроллер
                // Согласно прошивки DKS v.4.5.5.2 (В указанной прошивке проверенной на тестовой модели) реализовано следующее поведение:
                // У устройств управляемых по rs-485 ProperyName (Длительность EAS -> Длительность Сработки) устанавливается таким же
                // как и у встроенного контроллера.
                if (embeddedCtrOpt != null && embeddedCtrOpt.Outputs.Any())
                {
                    foreach (var contr in controller485)
                    {
                        foreach (var output in contr.Outputs)
                        {
                            // Example: an embedded first-output duration of 0 (keep-open mode)
                            // also sets every RS-485 output to 0.
                            output.TriggerDurationMs = embeddedCtrOpt.Outputs.First().TriggerDurationMs;
                        }
                    }
                }

                return controller485;
            }

            return null;
        }


        /// <summary>
        /// Метод для установки параметров конкретного контроллера.
        /// </summary>
        /// <param name="controllerSettings">Параметры контроллера.</param>
        /// <param name="token">Объект отмены операции.</param>
        public override void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
            if (controllerSettings == null)
            {
                throw new ArgumentNullException(nameof(controllerSettings));
            }

            // The RS-485 branch checks, rebuilds and caches the controller the same way as
            // SetIOControllerSettingsAsync.
            if ((int)controllerSettings.Type == 999)
            {
                var tmpControllerOption = GetIOController(controllerSettings.Index, token);

                // Fails unless the controller stored at this Index is an RS-485 controller that
                // can supply a device index.
                if (!(controllerSettings is IOControllerSettings && tmpControllerOption is IOControllerSettingsRs485 srcSettings))
                {
                    throw new ArgumentInvalidException(nameof(controllerSettings), controllerSettings);
                }

                var newControllerOption = new IOControllerSettingsRs485(controllerSettings, srcSettings.DeviceIndex);

                controllerSettingsCache.Remove(srcSettings as IOControllerSettings);
                controllerSettingsCache.Add(newControllerOption as IOControllerSettings);
                // Re-sorting keeps the cache in ascending Index order after the replacement.
                controllerSettingsCache.Sort((x, y) => x.Index.CompareTo(y.Index));

                var rs485 = new Rs485CgiRequest(camera.conString, camera.NetworkTimeouts);
                
                // Blocks on the async RS-485 write. GetResult rethrows the request's exception
                // directly rather than wrapped in an AggregateException.
                rs485.SetIOControllerSettingsAsync(newControllerOption, token).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            else if (!string.IsNullOrEmpty(camera.CamModel))
            {
                // Same ordered class dispatch as the async form; with an empty CamModel and a Type
                // other than 999, nothing is sent.
                if (camera is DeviceDKSZenroRelSlim)
                {
                    SetControllerCgiOptions(controllerSettings, false, token);
                }
                else if (camera is CameraZenroRelSlim)
                {
                    SetControllerCgiOptions(controllerSettings, false, token);
                }
                else if (camera is DeviceDKS)
                {
                    base.SetIOControllerSettings(controllerSettings, token);
                }
                else if (camera is API.CameraAPI)
                {
                    SetControllerCgiOptions(controllerSettings, true, token);
                }
                else
                {
                    base.SetIOControllerSettings(controllerSettings, token);
                }
            }
        }

        /// <summary>
        /// Метод изменения состояния выхода контроллера.
        /// </summary>
        /// <param name="status">Состояние выхода (true - выход включен).</param>
        /// <param name="outputIndex">Индекс выхода, состояние которого необходимо установить.</param>
        /// <param name="controllerIndex">Индекс контроллера.</param>
        /// <param name="token">Объект отмены операции.</param>
        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            // Delegates with a request timeout of -1.
            ChangeTriggerState(status, outputIndex, controllerIndex, -1, token);
        }

        /// <summary>
        /// Метод изменения состояния выхода контроллера.
        /// </summary>
        /// <param name="status">Состояние выхода (true - выход включен).</param>
        /// <param name="outputIndex">Индекс выхода, состояние которого необходимо установить.</param>
        /// <param name="controllerIndex">Индекс контроллера.</param>
        /// <param name="requestTimeout">Таймаут с которым будет отправлен запрос.</param>
        /// <param name="token">Объект отмены операции.</param>
        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, int requestTimeout = -1, CancellationToken token = default)
        {
            if (outputIndex < 0)
            {
                throw new ArgumentInvalidException(nameof(outputIndex));
            }

            if (controllerIndex < 0)
            {
                throw new ArgumentInvalidException(nameof(controllerIndex));
            }

            // The controller is looked up by Index before any output request is built.
            var settings = GetIOController(controllerIndex, token);

            if (settings == null || settings == null)
            {
                throw new NotFoundControllerException(controllerIndex, camera.conString, MACAddress.MacAddressToString(camera.MacAddress, "-"));
            }

            // RS-485 outputs only accept activation; a status of false returns without a request.
            if ((int)settings.Type == 999)
            {
                if (!status)
                {
                    return;
                }

                var controllerRs485Settings = settings as IOControllerSettingsRs485;

                if (controllerRs485Settings is not null)
                {
                    var rs485 = new Rs485CgiRequest(camera.conString, camera.NetworkTimeouts);
                    // Pulses the output on the bus device identified by the stored device index.
                    rs485.TriggerOutput(outputIndex, controllerRs485Settings.DeviceIndex, token);
                }
                else
                {
                    throw new DontSupportParamValueException(nameof(settings.Type), settings.Type.ToString());
                }
            }
            else if (BCamModels.IsDKSSeries(camera.CamModel))
            {
                // DKS-series intercoms only activate outputs, so a status of false is ignored.
                if (!status)
                {
                    return;
                }

                var intercomCgi = new IntercomCgiRequest(camera.conString, camera.NetworkTimeouts);
                // Activates the output with the requestTimeout passed by the caller.
                intercomCgi.ActivateOutput(outputIndex, requestTimeout, token);
            }
            else
            {
                var alarmout = new AlarmoutCgiRequest(camera.IsIntercom, camera.IsZenrorelEnabled, camera.FirmwareVersion, camera.conString, camera.NetworkTimeouts);

                // Sets the pin to status, on or off, using the given timeout.
                alarmout.SetOutputPinState(outputIndex, status, requestTimeout);
            }
        }

        #endregion Methods that work sync

        /// <summary>
        /// Creates a new controller CGI request on each call from the camera's connection string
        /// and timeouts, and passes authInRequest through unchanged.
        /// </summary>
        private async Task SetControllerCgiOptionsAsync(IOControllerSettings controller, bool authInRequest, CancellationToken token)
        {
            var ctrCgi = new ControllerCgiRequest(camera.conString, camera.NetworkTimeouts);

            await ctrCgi.SetControllerSettingsAsync(controller, authInRequest, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking form of SetControllerCgiOptionsAsync, with the same per-call request object.
        /// </summary>
        private void SetControllerCgiOptions(IOControllerSettings controller, bool authInRequest, CancellationToken token)
        {
            var ctrCgi = new ControllerCgiRequest(camera.conString, camera.NetworkTimeouts);

            ctrCgi.SetControllerSettings(controller, authInRequest, token);
        }
    }
}
