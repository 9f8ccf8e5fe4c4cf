/*
 * Base for controlling a device's output contacts. Subclasses supply the settings calls and the
 * device-level contact switch. This class switches a contact, raises OutputContactStateChanged
 * after each switch and, when a duration is given, waits and then switches the contact back. The
 * async and blocking versions follow the same order of steps.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Camera.Components
{
    /// <summary>
    /// Базовый компонент работы с контроллерами выходных контактов устройства
    /// </summary>
    public abstract class IOControllerManagerBase : BaseSettingsManager, IIOControllerManager
    {
        protected IOControllerManagerBase(IAMCamera camera) : base(camera)
        {
        }

        /// <summary>
        /// False unless a subclass overrides it.
        /// </summary>
        public virtual bool IsOutputAlarmListenerNeeded => false;

        public event EventHandler<OutputContactStateChangedEventArgs> OutputContactStateChanged;

        /// <summary>
        /// Raises the event synchronously on the calling thread; with no subscribers nothing
        /// happens.
        /// </summary>
        protected void OnOutputContactStateChanged(OutputContactStateChangedEventArgs args)
        {
            OutputContactStateChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Raises the state-change event without any call to the device.
        /// </summary>
        public void EmulateOutputContactStateChanged(OutputContactStateChangedEventArgs args)
        {
            OnOutputContactStateChanged(args);
        }

        public abstract Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default);
        public abstract void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default);
        public abstract Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default);
        public abstract IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default);

        /// <summary>
        /// Изменение состояния выходного контакта на устройстве
        /// </summary>
        protected abstract Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default);
        protected abstract void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default);

        /// <summary>
        /// Номер выходного контакта, который замыкается, когда номер не указан (-1)
        /// </summary>
        protected virtual int GetDefaultOutputContactNumber(ControllerType type)
        {
            // Returns contact 0 for every controller type unless overridden.
            return 0;
        }

        /// <summary>
        /// Замыкает (размыкает) контакт; при заданной длительности по её истечении возвращает его в прежнее состояние
        /// </summary>
        public virtual async Task TriggerOutputAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0,
            int triggeredDurationMs = -1, CancellationToken token = default)
        {
            // The event follows only a completed device call, so if ChangeTriggerStateAsync
            // throws, no event is raised; the event carries outputIndex but not controllerIndex.
            await ChangeTriggerStateAsync(status, outputIndex, controllerIndex, token).ConfigureAwait(false);
            OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, status));
            // A duration of zero or less, including the default -1, leaves the contact in its new
            // state. Example: status true with 500 ms closes the contact, reports true, waits 500
            // ms, opens it and reports false.
            if (triggeredDurationMs <= 0)
                return;

            // Cancellation during the delay throws TaskCanceledException, so the contact is not
            // switched back.
            await Task.Delay(triggeredDurationMs, token).ConfigureAwait(false);
            await ChangeTriggerStateAsync(!status, outputIndex, controllerIndex, token).ConfigureAwait(false);
            OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, !status));
        }

        public virtual void TriggerOutput(bool status = true, int outputIndex = 0, int controllerIndex = 0,
            int triggeredDurationMs = -1, CancellationToken token = default)
        {
            ChangeTriggerState(status, outputIndex, controllerIndex, token);
            OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, status));
            if (triggeredDurationMs <= 0)
                return;

            // Waits on the token's handle, which returns early on cancellation; the check that
            // follows then throws OperationCanceledException and the revert is skipped.
            token.WaitHandle.WaitOne(triggeredDurationMs);
            token.ThrowIfCancellationRequested();
            ChangeTriggerState(!status, outputIndex, controllerIndex, token);
            OnOutputContactStateChanged(new OutputContactStateChangedEventArgs(camera, outputIndex, !status));
        }
    }
}
