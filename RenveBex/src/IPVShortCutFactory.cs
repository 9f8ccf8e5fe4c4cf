/*
 * Builds the keyboard shortcut commands for the main video windows. These are application-wide
 * commands for full screen, help, view layouts, PTZ camera movement and speed, and intercom
 * actions, plus per-camera commands that close output contacts. GetApplicationShortcuts walks
 * every IpvCommands value and hands it, with any matching camera-less user setting, to
 * CreateSpecificApplicationCommand, which picks a default key, an action and a predicate.
 * GetDeviceShortcuts builds contact commands per camera through CreateOutPutContactClosingCommand.
 * When such a command fires on a form, a background task first offers to switch off the
 * keep-doors-open setting on closure contacts; otherwise it triggers the output and raises an
 * audio-record event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Peldatro;
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.HotKeysManagement;
using Peldatro.CamManager;
using ControlInterface;
using EventManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using OEMResources;
using VideoSource;
using System.Threading.Tasks;
using Peldatro.BSeries;
using Peldatro.ViewManager;
using Messages = Peldatro.Camera.Messages;

namespace RenveBex
{
    /// <summary>
    /// Фабрика ярлыков для Ipv
    /// </summary>
    internal class IPVShortCutFactory : IShortcutFactoryWithDevice
    {
        #region Конструкторы

        /// <summary>
        /// Конструктор фабрики ярлыков для IPVisor
        /// </summary>
        public IPVShortCutFactory()
        {
        }

        #endregion

        #region Методы интерфейса IShortcutFactory

        /// <summary>
        /// Получить ярлыки уровня приложения
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IShortcutCommand> GetApplicationShortcuts(List<IUserShortcutSettings> userSettings)
        {
            // Built as the WinForms command type so that the out value of
            // CreateSpecificApplicationCommand can be added directly.
            var shortcuts = new List<IWinFormsShortcutCommand>();

            // Every enum value is offered, including device-contact values; those fall to the
            // default branch of CreateSpecificApplicationCommand, return false and are skipped.
            foreach (IpvCommands com in Enum.GetValues(typeof(IpvCommands)))
            {
                // Only settings without a camera id count as application-level; if several match,
                // the first one wins.
                var userSetting = userSettings?.FirstOrDefault(row => !row.CamId.HasValue && row.CommandType == (int)com);
                // With no stored setting the user key is Keys.None, so the command keeps only its
                // built-in default key.
                Keys key = (Keys)(userSetting?.VirtualKey ?? (int)Keys.None); 
                // The DbId is passed on so the created command stays tied to its stored row; it is
                // null when no setting exists.
                if (CreateSpecificApplicationCommand(com, key, userSetting != null, userSetting?.DbId, out var command))
                    shortcuts.Add(command);
            }
            // Holds one command per enum value that CreateSpecificApplicationCommand handles, in
            // enum order.
            return shortcuts;
        }

        #endregion

        #region Методы IShortcutFactoryWithDevice

        /// <summary>
        /// Получить ярлыки устройства
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IShortcutCommand> GetDeviceShortcuts(List<IUserShortcutSettings> userSettings, IEnumerable<IAMCamera> devices)
        {
            // Collects one command per output contact for B900 cameras, and at most one contact-0
            // command for each other qualifying camera.
            var result = new List<IWinFormsShortcutCommand>();

            // A null device list yields null, not an empty sequence, so callers must handle both.
            if (devices == null)     
                return null;          
            
            // Contact commands are numbered upward from this enum value, one per output contact.
            const int firstDeviceContactCommand = (int)IpvCommands.SeparateDeviceContact1;
            
            // Cameras are processed in the order given, and each one's commands are appended in
            // turn.
            foreach (var cam in devices)
            {
                // A camera with neither input-sensor nor output-sensor support gets no contact
                // command at all.
                if (!cam.IsSensorSupport && !cam.IsOutputSensorSupported) continue;

                // The property pattern is true only for a non-null, non-empty array, so a B900
                // with neither intercom nor outputs falls through to the single contact-0 command
                // below.
                if ((cam is B900Cam) && (cam.IsIntercom || cam.OutputContactProgramList is {Length: not 0}))
                {
                    // Reset for each camera, so every B900 starts again at SeparateDeviceContact1.
                    var commandType = (IpvCommands)firstDeviceContactCommand;
                    
                    // A B900 that qualifies only through IsIntercom but has a null output list
                    // adds nothing and still reaches the continue below.
                    if (cam.OutputContactProgramList != null)
                    foreach (var outputContactProgram in cam.OutputContactProgramList)
                    {
                        // Command types above SeparateDeviceContact3 get no shortcut, so contacts
                        // past that limit are skipped: only the first three contacts get commands.
                        if (commandType > IpvCommands.SeparateDeviceContact3)
                            continue;
                        
                        // The stored setting is matched by both camera id and the per-contact
                        // command type, so each contact of each camera has its own key.
                        var userSetting = userSettings?.FirstOrDefault(d => d.CamId == cam.CameraID && d.CommandType == (int)commandType);
                        
                        // The contact's own NumberContact is bound into the command, not its
                        // position in the list.
                        var outputContactCloseCommand = CreateOutPutContactClosingCommand(outputContactProgram.NumberContact, commandType, cam, userSetting);

                        result.Add(outputContactCloseCommand);

                        // Advances the type only after a command is added, e.g. contacts 1, 2 and
                        // 3 get SeparateDeviceContact1 to SeparateDeviceContact3.
                        commandType += 1;
                    }

                    // Skips the generic contact-0 command for this B900, since its contacts were
                    // handled above.
                    continue;
                }
                
                // The stored setting for the single contact-0 command is looked up by the type
                // SeparateDeviceContact1.
                var userSettingOutputContactCloseDoor = userSettings?.FirstOrDefault(d => d.CamId == cam.CameraID && d.CommandType == (int)IpvCommands.SeparateDeviceContact1);
                        
                // Non-B900 cameras, and B900s that failed the check above, get one command bound
                // to contact number 0.
                result.Add(CreateOutPutContactClosingCommand(0, IpvCommands.SeparateDeviceContact1, cam, userSettingOutputContactCloseDoor));
            }

            return result;
            
        }
        
        /// <summary>
        /// Wraps one output contact of one device into a shortcut; with no user setting, the id is
        /// null and the key is 0 (no key).
        /// </summary>
        private WinFormsDeviceShortcutCommand CreateOutPutContactClosingCommand(int contactNumber, object commandType, Peldatro.Camera.IAMCamera device, IUserShortcutSettings uSet = null)
        {
            // The predicate at the end limits the command to the two main form types, while the
            // action itself also requires a Form parameter.
            return new WinFormsDeviceShortcutCommand
            (
                uSet?.DbId,
                commandType,
                RenveBex.Resources.ShortCutsNames.ResourceManager,
                device,
                (Keys)(uSet?.VirtualKey ?? 0),
                param =>
                {
                    // Does nothing while the device is not connected or has no IO controller
                    // manager, so no dialog or audio-record event is raised then.
                    if (device.status != ConStatus.Connected || !device.Capabilities.IOControllerManagerSupported)
                        return;
                    
                    // The work runs on a thread-pool task, so the shortcut handler returns at
                    // once; dialogs further down return to the UI thread through form.Invoke.
                    if (param is Form form)
                        Task.Run(async () =>
                        {
                            // The program list is read when the key is pressed, not when the
                            // command was built, so later device changes are seen.
                            var enabledOutputs = device.OutputContactProgramList;

                            // A missing list or a contact number with no program leaves this null,
                            // which takes the plain close path.
                            var outputContactProgram = enabledOutputs?.FirstOrDefault(item => item.NumberContact == contactNumber);

                            // Only contacts whose program is a closure go through the
                            // keep-doors-open check first; any other contact is triggered
                            // directly.
                            if (outputContactProgram is {Closure: true} && 
                                (device.Capabilities.Intercom.MultiuserIntercomOptionsManagerSupported || device.Capabilities.IOControllerManagerSupported))
                            {
                                // That method decides on its own whether the contact still needs
                                // to be closed afterwards.
                                await DisableKeepDoorsOpenAsync(form, device, contactNumber, outputContactProgram).ConfigureAwait(false);
                            }
                            else
                            {
                                // Also reached when the closure path is not taken, e.g. contact 0
                                // on a camera whose list has no number-0 entry.
                                await CloseOutputContactAsync(device, contactNumber).ConfigureAwait(false);
                            }
                        });
                },
                (param) => param is MainForm || param is SecondMainForm
            );
        }
        
        /// <summary>
        /// Uses a three-state result: false means keep-open was not active so the contact is
        /// closed, true means it was switched off, null means the user declined or no path applied.
        /// </summary>
        private async Task DisableKeepDoorsOpenAsync(Form form, IAMCamera device, int numberContact, IOutputContactProgram outputContactProgram)
        {
            // Stays null if neither capability branch runs, which means the contact is not closed.
            bool? disableKeepDoorsOpenIsSuccess = null;
            // Failures while reading or writing device settings are caught here so the background
            // task does not end with an unpublished exception.
            try
            {
                // The multiuser intercom path is preferred when both capabilities are present.
                if (device.Capabilities.Intercom.MultiuserIntercomOptionsManagerSupported && outputContactProgram.Closure)
                    disableKeepDoorsOpenIsSuccess = await DisableMultiuserIntercomKeepDoorsOpenAsync(form, device, numberContact);
                
                else if (device.Capabilities.IOControllerManagerSupported && outputContactProgram.Closure)
                    disableKeepDoorsOpenIsSuccess = await DisableSingleUserIntercomKeepDoorsOpenAsync(form, device, numberContact);
            }
            catch (Exception ex)
            {
                // The device connection string and contact number go with the published error, and
                // no close is attempted after a failure.
                ExceptionManager.Publish(new DisableKeepDoorsOpenException(device.conString, numberContact, ex));
                // Returning here skips the close below, so a failed settings exchange never
                // triggers the output.
                return;
            }
            
            // Only an explicit false triggers the contact: e.g. keep-open already off gives false
            // and the door is triggered, while the user pressing No gives null and nothing
            // happens.
            if (disableKeepDoorsOpenIsSuccess.HasValue && !(bool)disableKeepDoorsOpenIsSuccess)
                await CloseOutputContactAsync(device, numberContact);
        }

        /// <summary>
        /// Reads the multiuser intercom options and, if keep-doors-open is on globally or for this
        /// door, asks the user whether to turn it off.
        /// </summary>
        private async Task<bool?> DisableMultiuserIntercomKeepDoorsOpenAsync(Form form, IAMCamera device, int doorNumber)
        {
            // The same manager instance is used for both reading and writing the options.
            var multiuserIntercomOptionsManager = device.Intercom.MultiuserIntercomOptionsManager;
            // The options object is edited in place below and then written back whole.
            var multiuserIntercomOptions = multiuserIntercomOptionsManager.GetMultiuserIntercomOptions();

            // A null flag counts as not enabled.
            var isKeepDoorsOpenEnabledTrue = multiuserIntercomOptions.IsKeepDoorsOpenEnabled != null && (bool)multiuserIntercomOptions.IsKeepDoorsOpenEnabled;
            // The door number is used directly as the index into KeepDoorsOpen, so it must lie
            // within that collection's range.
            var keepDoorsOpenByDoorNumberTrue = multiuserIntercomOptions.KeepDoorsOpen != null && multiuserIntercomOptions.KeepDoorsOpen[doorNumber];

            // When neither flag is set, the method returns false and the caller closes the
            // contact.
            if (isKeepDoorsOpenEnabledTrue || keepDoorsOpenByDoorNumberTrue)
            {
                // The settings path inserted into the question differs from the single-user
                // variant.
                var doorsSettingsPath = Messages.DoorsSettingsPathMultiuser;

                // The format string receives the settings path as its only argument.
                var messageText = string.Format(Messages.DisableKeepDoorsOpenQuestion, doorsSettingsPath);

                // The dialog is run through form.Invoke because this method runs on a background
                // task, and the form is its owner.
                var result = (DialogResult)form.Invoke(new Func<DialogResult>(() => MessageBox.Show(
                    form,
                    messageText,
                    Messages.QuestionTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question
                )));

                // Answering No returns null, which leaves both the settings and the contact
                // untouched.
                if (result == DialogResult.Yes)
                {
                    // Only one flag is cleared: the global flag takes priority, and the per-door
                    // entry is changed only when the global one was off.
                    if (isKeepDoorsOpenEnabledTrue)
                    {
                        multiuserIntercomOptions.IsKeepDoorsOpenEnabled = false;
                    }
                    else if (keepDoorsOpenByDoorNumberTrue)
                    {
                        multiuserIntercomOptions.KeepDoorsOpen[doorNumber] = false;
                    }

                    // The whole options object is written back to the device.
                    multiuserIntercomOptionsManager.SetMultiuserIntercomOptions(multiuserIntercomOptions);

                    // Settings are read back after the write so the camera's cached parameters
                    // match the device; this assumes the device is a B900Cam.
                    var ioController = await ((B900Cam)device).IOControllerManager.GetIOControllerSettingsAsync().ConfigureAwait(false);
                    
                    ((B900Cam) device)!.UpdateParams(ioController.FirstOrDefault());

                    // True tells the caller keep-open was switched off, so it does not also
                    // trigger the output.
                    return true;
                }
                // Null means the user declined.
                return null;
            }
            // False means keep-open was not active, so the caller goes on to close the contact.
            return false;
        }
        
        /// <summary>
        /// The single-user path works from the IO controller's output list instead of intercom
        /// options, and returns the same true, null or false results.
        /// </summary>
        private async Task<bool?> DisableSingleUserIntercomKeepDoorsOpenAsync(Form form, IAMCamera device, int doorNumber)
        {
            // Only the first IO controller's settings are used; an empty result gives null and
            // leads to false.
            var ioControllerSettings = (await device.IOControllerManager.GetIOControllerSettingsAsync().ConfigureAwait(false)).FirstOrDefault();

            // Outputs are matched by their Index equal to the door number, so a door with no such
            // output returns false.
            if (ioControllerSettings is not null && ioControllerSettings.Outputs.Any(oc => oc.Index == doorNumber))
            {
                // If several outputs share the index, only the first is checked.
                var keepTriggered = ioControllerSettings.Outputs.First(oc => oc.Index == doorNumber).KeepTriggered;

                // Null KeepTriggered counts as off.
                if (keepTriggered.HasValue && (bool)keepTriggered)
                {
                    // Uses the single-user settings path in the question text.
                    var doorsSettingsPath = Messages.DoorsSettingsPathSingleuser;

                    // The same question format as the multiuser path, with a different path
                    // inserted.
                    var messageText = string.Format(Messages.DisableKeepDoorsOpenQuestion, doorsSettingsPath);

                    // Marshalled to the UI thread with form.Invoke, as in the multiuser path.
                    var result = (DialogResult)form.Invoke(new Func<DialogResult>(() => MessageBox.Show(
                        form,
                        messageText,
                        Messages.QuestionTitle,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question
                    )));

                    // On No the method returns null and nothing is changed.
                    if (result == DialogResult.Yes)
                    {
                        // Clears KeepClosed on every output program of the device, not just the
                        // one for this door.
                        device.OutputContactProgramList.Where(c => c.KeepClosed.HasValue && (bool)c.KeepClosed).ForAll(c => { c.KeepClosed = false; });

                        // Likewise clears KeepTriggered on every output of the IO controller, not
                        // only the one that was checked.
                        ioControllerSettings.Outputs.Where(c => c.KeepTriggered.HasValue && (bool)c.KeepTriggered).ForAll(c => { c.KeepTriggered = false; });

                        // The edited settings object from the first read is written back as a
                        // whole.
                        await device.IOControllerManager.SetIOControllerSettingsAsync(ioControllerSettings).ConfigureAwait(false);

                        // Only B900 cameras get their cached parameters refreshed from a fresh
                        // read.
                        if (device is B900Cam b900Cam)
                        {
                            // The read happens after the write, so the cache reflects the stored
                            // values.
                            var ioController = await b900Cam.IOControllerManager.GetIOControllerSettingsAsync().ConfigureAwait(false);
                            
                            // The first controller's settings are used, matching the read at the
                            // start of the method.
                            b900Cam.UpdateParams(ioController.FirstOrDefault());
                        }

                        // Reports that keep-open was switched off, so the caller does not trigger
                        // the contact.
                        return true;
                    }
                    // Null means the user declined.
                    return null;
                }
            }
            // Reached when no settings, no matching output, or no keep-triggered flag was found.
            return false;
        }
        
        /// <summary>
        /// Triggers the output contact, then, whether the trigger worked or not, asks the record
        /// service to start an audio recording for the device.
        /// </summary>
        private async Task CloseOutputContactAsync(IAMCamera device, int numberContact)
        {
            // Without IO controller support the trigger is skipped, but the recording step below
            // still runs.
            try
            {
                // The first argument true is passed as the output state together with the contact
                // number.
                if (device.Capabilities.IOControllerManagerSupported)
                    await device.IOControllerManager.TriggerOutputAsync(true, numberContact).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex.CheckInnerException(e => e is SettingNotEnabledException))
            {
                // The filter already found a SettingNotEnabledException in the chain, so it is
                // pulled out here to read its setting name.
                var exc = ex.GetExceptionFromStack(e => e is SettingNotEnabledException) as SettingNotEnabledException;
                // The setting name is inserted into the warning so the user knows what to enable.
                var settingName = exc.SettingName;

                // The message box has no owner form and is shown from the calling background
                // thread.
                MessageBox.Show(string.Format(Messages.ToOpenDoorEnableSetting, settingName),
                    Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Any other trigger failure is only published; the recording step still follows.
                ExceptionManager.Publish(ex);
            }
            // The record service context is a process-wide singleton; when it is disabled, a
            // not-connected error is published instead.
            if (Singleton<RecordServiceContext>.Instance.IsContextEnabled)
            {
                // Failures in raising the event are kept apart from the trigger failures above.
                try
                {
                    // The MAC address is formatted with hyphen separators, and the connection
                    // string identifies the device.
                    ExternalEventArgs args = new ExternalEventArgs(MACAddress.MacAddressToString(device.MacAddress, "-"), ExternalEventType.AUDIO_RECORD, null, device.conString);

                    // The event goes to the record service's configuration handler.
                    Singleton<RecordServiceContext>.Instance.ServiceConfig.OnExternalEventRaise(args);
                }
                catch (OperationCanceledException){}
                catch (Exception ex)
                {
                    // Cancellation is ignored silently, while other errors are wrapped as
                    // audio-record start failures.
                    ExceptionManager.Publish(new StartAudioRecordException(ex));
                }
            }
            else
                ExceptionManager.Publish(new RecordServiceNotConnectException());
        }

        #endregion

        #region Служебные методы

        /// <summary>
        /// Получить ключ для PTZ команд
        /// </summary>
        /// <param name="com"></param>
        /// <returns></returns>
        private Keys GetKeyForPtzCommand(IpvCommands com)
        {
            // Starts from None, since a failed TryParse also sets the out value to its default.
            var key = Keys.None;
            // Works on the numeric value of the command, not its name.
            var i = (int)com;

            // Values below 14 map to a digit key: e.g. value 5 gives the name "D1", parsed to
            // Keys.D1; a value under 4 builds a name such as "D-1", which fails to parse and takes
            // the else branch.
            if (i < 14 &&
                Enum.TryParse($"D{i - 4}", out key))
            {
                // Digit keys get Control added, giving e.g. Ctrl+1.
                key |= Keys.Control;
            }
            else
            {
                // Values of 14 or more, or any failed parse, get this fixed combination of flags.
                key = Keys.ShiftKey | Keys.Space | Keys.Control;
            }
            // This is only the default key; the user's own key is passed separately to the
            // command.
            return key;
        }

        /// <summary>
        /// Получить ключ для команд контактов
        /// </summary>
        /// <param name="com"></param>
        /// <returns></returns>
        private Keys GetKeyForIntercomCommand(IpvCommands com)
        {
            // The three contact commands map to Ctrl+A, Ctrl+S and Ctrl+D; any other command gets
            // no default key.
            if (com == IpvCommands.TriggerIntercomContact1)
                return Keys.A | Keys.Control;
            if (com == IpvCommands.TriggerIntercomContact2)
                return Keys.S | Keys.Control;
            if (com == IpvCommands.TriggerIntercomContact3)
                return Keys.D | Keys.Control;
            return Keys.None;
        }

        /// <summary>
        /// Получить имя шаблона для команд представлений пользователя
        /// </summary>
        /// <param name="com"></param>
        /// <param name="wide"></param>
        /// <returns></returns>
        private string GetTemplateName(IpvCommands com, bool wide)
        {
            // Each view command maps to a fixed pair of layout template names, and wide picks the
            // wide-screen one.
            switch (com)
            {
                // The wide flag comes from the target monitor's resolution in the caller.
                case IpvCommands.SelectView1:
                    return wide ? "VT1x1Wide" : "VT1x1";

                case IpvCommands.SelectView2:
                    return wide ? "VT4in1_3x2Wide" : "VT2x2";

                case IpvCommands.SelectView3:
                    return wide ? "VT3x2Wide" : "VT4in1_3x3";

                case IpvCommands.SelectView4:
                    return wide ? "VT2x9in1_6x4Wide" : "VT3x3";

                case IpvCommands.SelectView5:
                    return wide ? "VT16in1_6x4Wide" : "VT4in1_4x4c";

                case IpvCommands.SelectView6:
                    return wide ? "VT4x3Wide" : "VT9in1_5x5c";

                case IpvCommands.SelectView7:
                    return wide ? "VT2c_6x4Wide" : "VT2x4in1_4x4";

                case IpvCommands.SelectView8:
                    return wide ? "VT4in1c_6x4Wide" : "VT4x4";

                case IpvCommands.SelectView9:
                    return wide ? "VT6x4Wide" : "VT5x5";

                case IpvCommands.SelectView0:
                    return wide ? "VT7x5Wide" : "VT6x6";

                // Any non-view command gives an empty name, which the SelectView action passes on
                // unchanged.
                default:
                    // The empty string is returned as is; this method does not check it.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Получить команду приложения уровня приложения
        /// </summary>
        /// <param name="commandId"></param>
        /// <returns></returns>
        private bool CreateSpecificApplicationCommand(IpvCommands commandId, Keys userKey, bool isUserSettingExist, long? dbId, out IWinFormsShortcutCommand command)
        {
            // Out value stays null whenever false is returned.
            command = null;
            // Each handled case sets its own action; Help is the only case shown that leaves the
            // predicate null.
            Action<object> action = null;
            Predicate<object> predicate = null;
            // This is the built-in default key, kept separately from the user key argument.
            var key = Keys.None;
            // Set to false only by the default branch, so unhandled commands produce no command.
            var returnValue = true;
            // Set to true only by the four PTZ direction commands.
            var isRepeat = false;

            // Each case sets the default key, a predicate on the command parameter, and the action
            // to run.
            switch (commandId)
            {
                // Switches the view to full-screen mode.
                case IpvCommands.FullScreen:
                {
                    // Default key is Alt+Enter.
                    key = Keys.Enter | Keys.Alt;
                    // Limited to the main window and the secondary main windows.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // A secondary window passes its own screen id; any other parameter, including
                    // MainForm, uses screen 0.
                    action = (param) =>
                    {
                        var form = param as SecondMainForm;

                        if (form != null)
                            ViewManager.instance.FullScreenModeSet(form.ScreenID);
                        else
                            ViewManager.instance.FullScreenModeSet(0);
                    };
                    // Leaves the full-screen case.
                    break;
                }
                // Opens the manual.
                case IpvCommands.Help:
                {
                    // Default key is F1.
                    key = Keys.F1;
                    // No predicate is set for this command.
                    action = (param) =>
                    {
                        // Opens the PDF named by Items.ManualName from the Docs folder.
                        ToolsClass.OpenPdfHelp($@"\Docs\{Items.ManualName}");
                    };
                    // Leaves the help case.
                    break;
                }
                // Restores the user's saved view layout.
                case IpvCommands.SelectUserView:
                {
                    // Default key is Ctrl plus the tilde key.
                    key = Keys.Oemtilde | Keys.Control;
                    // Same form restriction as full screen.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // Applies the user's saved template for the current group on this screen.
                    action = (param) =>
                    {
                        // Screen 0 is used unless the parameter is a secondary main window.
                        var screenIndex = (param as SecondMainForm)?.ScreenID ??
                                          0; //сработало из-за горячих кнопок
                        // The template is looked up by the current group id and the screen index.
                        var tname = ViewManager.instance.GetUserViewTemplateName(ViewManager.instance.GetCurrentGroupID(),
                            screenIndex);
                        // Nothing changes when the user has no saved template for this group and
                        // screen.
                        if (!string.IsNullOrEmpty(tname)) ViewManager.instance.ChangeViewList(screenIndex, tname);
                    };
                    // Leaves the user view case.
                    break;
                }
                // All ten view commands share one handler; the template is chosen per command at
                // run time.
                case IpvCommands.SelectView1:
                case IpvCommands.SelectView2:
                case IpvCommands.SelectView3:
                case IpvCommands.SelectView4:
                case IpvCommands.SelectView5:
                case IpvCommands.SelectView6:
                case IpvCommands.SelectView7:
                case IpvCommands.SelectView8:
                case IpvCommands.SelectView9:
                case IpvCommands.SelectView0:
                {
                    // Digit default keys come from the command's numeric value.
                    key = GetKeyForPtzCommand(commandId);
                    // Same form restriction as the other view commands.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // The target monitor's resolution decides between the wide and normal
                    // template.
                    action = (param) =>
                    {
                        // Only a secondary main window supplies its own screen.
                        var form = param as SecondMainForm;
                        // Screen 0 is used for MainForm.
                        var screenIndex = form?.ScreenID ?? 0;

                        // SingleOrDefault throws if more than one monitor has this id.
                        var monitor = ViewManager.instance.GetMonitorList.SingleOrDefault(m => m.MonitorID == screenIndex);
                        // No monitor with this id means nothing changes.
                        if (monitor == null) return;

                        // CheckOnWide on the monitor's resolution supplies the wide flag for
                        // GetTemplateName.
                        ViewManager.instance.ChangeViewList(screenIndex,
                            GetTemplateName(commandId, monitor.CheckOnWide(monitor.Resolution)));
                    };
                    // Leaves the view cases.
                    break;
                }
                // камерное управление
                case IpvCommands.PtzLeft:
                {
                    // Marked as repeating; the action expects an object array whose second item is
                    // a bool that is true on press, else movement stops.
                    isRepeat = true;
                    // Default key is Ctrl+Left.
                    key = Keys.Left | Keys.Control;
                    // Main window types only.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // Acts on the currently selected camera in the view manager.
                    action = (param) =>
                    {
                        // Read at key time, so the command follows camera selection.
                        var currentCam = ViewManager.instance.SelectedCamera;
                        // Cameras without PTZ control are ignored.
                        if (currentCam != null && currentCam.ptzCtrl != null)
                        {
                            // The cast throws if the parameter is not an object array.
                            var param1 = (object[]) param;
                            // Stamps the time of the user's last PTZ action on the camera.
                            currentCam.UserPTZLastTimeAction = DateTime.Now;
                            // A missing or false second item stops the movement, e.g. { form, true
                            // } pans at Settings.PTZSpeed and { form, false } calls StopLeft.
                            if (param1.Length >= 2 && (bool) param1[1])
                                currentCam.ptzCtrl.Left(Settings.instance.PTZSpeed);
                            else
                                currentCam.ptzCtrl.StopLeft();
                        }
                    };
                    // Leaves the left case.
                    break;
                }
                case IpvCommands.PtzRight:
                {
                    // Same press and release protocol as PtzLeft, moving right.
                    isRepeat = true;
                    // Default key is Ctrl+Right.
                    key = Keys.Right | Keys.Control;
                    // Main window types only.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // Same structure as PtzLeft.
                    action = (param) =>
                    {
                        // Read at key time.
                        var currentCam = ViewManager.instance.SelectedCamera;
                        // Cameras without PTZ control are ignored.
                        if (currentCam != null && currentCam.ptzCtrl != null)
                        {
                            // Expects the object array described for PtzLeft.
                            var param1 = (object[]) param;
                            // Stamps the last PTZ action time.
                            currentCam.UserPTZLastTimeAction = DateTime.Now;
                            // True starts moving right, otherwise StopRight.
                            if (param1.Length >= 2 && (bool) param1[1])
                                currentCam.ptzCtrl.Right(Settings.instance.PTZSpeed);
                            else
                                currentCam.ptzCtrl.StopRight();
                        }
                    };
                    // Leaves the right case.
                    break;
                }
                case IpvCommands.PtzUp:
                {
                    // Same protocol, moving up.
                    isRepeat = true;
                    // Default key is Ctrl+Up.
                    key = Keys.Up | Keys.Control;
                    // Main window types only.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // Same structure as PtzLeft.
                    action = (param) =>
                    {
                        // Read at key time.
                        var currentCam = ViewManager.instance.SelectedCamera;
                        // Cameras without PTZ control are ignored.
                        if (currentCam != null && currentCam.ptzCtrl != null)
                        {
                            // Expects the object array described for PtzLeft.
                            var param1 = (object[]) param;
                            // Stamps the last PTZ action time.
                            currentCam.UserPTZLastTimeAction = DateTime.Now;
                            // True starts moving up, otherwise StopUp.
                            if (param1.Length >= 2 && (bool) param1[1])
                                currentCam.ptzCtrl.Up(Settings.instance.PTZSpeed);
                            else
                                currentCam.ptzCtrl.StopUp();
                        }
                    };
                    // Leaves the up case.
                    break;
                }
                case IpvCommands.PtzDown:
                {
                    // Same protocol, moving down.
                    isRepeat = true;
                    // Default key is Ctrl+Down.
                    key = Keys.Down | Keys.Control;
                    // Main window types only.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // Same structure as PtzLeft.
                    action = (param) =>
                    {
                        // Read at key time.
                        var currentCam = ViewManager.instance.SelectedCamera;
                        // Cameras without PTZ control are ignored.
                        if (currentCam != null && currentCam.ptzCtrl != null)
                        {
                            // Expects the object array described for PtzLeft.
                            var param1 = (object[]) param;
                            // Stamps the last PTZ action time.
                            currentCam.UserPTZLastTimeAction = DateTime.Now;
                            // True starts moving down, otherwise StopDown.
                            if (param1.Length >= 2 && (bool) param1[1])
                                currentCam.ptzCtrl.Down(Settings.instance.PTZSpeed);
                            else
                                currentCam.ptzCtrl.StopDown(); 
                        }
                    };
                    // Leaves the down case.
                    break;
                }
                // Raises the shared PTZ speed used by all the direction commands.
                case IpvCommands.PtzIncSpeed:
                {
                    // Default key is numpad plus.
                    key = Keys.Add;
                    // Main window types only.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // Steps the speed up by 5.
                    action = (param) =>
                    {
                        // Raises by 5 only from 95 or below: 95 becomes 100, while 96 stays 96.
                        if (Settings.instance.PTZSpeed <= 95)
                        {
                            Settings.instance.PTZSpeed += 5;
                        }
                    };
                    // Leaves the speed-up case.
                    break;
                }
                // Lowers the shared PTZ speed.
                case IpvCommands.PtzDecSpeed:
                {
                    // Default key is numpad minus.
                    key = Keys.Subtract;
                    // Main window types only.
                    predicate = (param) => param is MainForm || param is SecondMainForm;
                    // Steps the speed down by 5.
                    action = (param) =>
                    {
                        // Lowers by 5 only from 5 or above: 5 becomes 0, while 4 stays 4, so the
                        // value never goes negative.
                        if (Settings.instance.PTZSpeed >= 5)
                        {
                            Settings.instance.PTZSpeed -= 5;
                        }
                    };
                    // Leaves the speed-down case.
                    break;
                }
                // Команды переключения контактов интерком станций
                case IpvCommands.TriggerIntercomContact1:
                // All three contact commands share one handler, which passes an offset to the main
                // form.
                case IpvCommands.TriggerIntercomContact2:
                // The third contact uses the same handler.
                case IpvCommands.TriggerIntercomContact3:
                {
                    // Default keys are Ctrl+A, Ctrl+S or Ctrl+D.
                    key = GetKeyForIntercomCommand(commandId);
                    // Only the primary MainForm can run intercom commands.
                    predicate = (param) => param is MainForm;
                    // Passes the command's offset to MainForm.IntercomShortcuts.
                    action = (param) =>
                    {
                        // The offset is the command's value minus TriggerIntercomContact1's, so
                        // the first contact passes 0.
                        if (param is MainForm form)
                            form.IntercomShortcuts(commandId - IpvCommands.TriggerIntercomContact1);
                    };
                    // Leaves the intercom contact cases.
                    break;
                }
                // Начать или завершить беседу с ИС
                case IpvCommands.StartStopIntercomConversation:
                {
                    // Default key is Ctrl+T.
                    key = Keys.T | Keys.Control;
                    // Primary MainForm only.
                    predicate = (param) => param is MainForm;
                    // Calls the same IntercomShortcuts method as the contact commands.
                    action = (param) =>
                    {
                        // Passes -1, an argument the contact commands never use.
                        if (param is MainForm form)
                            form.IntercomShortcuts(-1);
                    };
                    // Leaves the conversation case.
                    break;
                }
                // Device-contact and any other unhandled values end here.
                default:
                    // False tells the caller to skip this command.
                    returnValue = false;
                    // Leaves the switch.
                    break;
            }
            // Both the default key and the user key go to the command; the flag is true only when
            // a stored setting exists whose key is None.
            if (returnValue)
                command = new WinFormsShortcutCommand(dbId, commandId, RenveBex.Resources.ShortCutsNames.ResourceManager, isRepeat ,key, userKey, isUserSettingExist && userKey == Keys.None, action, predicate);
            // True means the out command is set and ready to add.
            return returnValue;
        }
        #endregion

    }
}
