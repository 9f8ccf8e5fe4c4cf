/*
 * Overrides output triggering for the DK103M device to handle multi-user mode. When that mode is
 * on, the trigger counts as a fake one. If talk is not already enabled, silent outgoing audio is
 * started before the base trigger. Afterwards the audio is stopped and multi-user mode is switched
 * off. The sync and async methods follow the same steps, and a public flag is true while such a
 * sequence runs.
 */
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.API;

namespace Peldatro.BSeries
{
    internal class IOControllerManagerDK103M : IOControllerManagerCgi
    {
        private readonly DeviceDK103M deviceDK103M;

        private bool isClosingMultidoorOutputContact;
        /// <summary>
        /// Флаг, показывающий, идет ли серия нажатий на домофоне для закрытия Multidoor выхода (обрыв дверного контакта)
        /// </summary>
        public bool IsClosingMultidoorOutputContact => isClosingMultidoorOutputContact;
        public IOControllerManagerDK103M(DeviceDK103M device) : base(device)
        {
            deviceDK103M = device;
        }

        public override async Task TriggerOutputAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1, CancellationToken token = default(CancellationToken))
        {
            // Both the flag and the local copy take the multi-user mode at entry, so the cleanup
            // in the finally block depends on the mode as it was when the call began.
            var isItFakeTrigger = isClosingMultidoorOutputContact = deviceDK103M.IsMultiUserMode;
            try
            {
                if (isItFakeTrigger && !deviceDK103M.IsTalkEnabled)
                {
                    deviceDK103M.StartOutAudioSilent();

                    // If the token is cancelled during this wait, the delay throws, and the
                    // finally block still stops the audio and clears multi-user mode.
                    await Task.Delay(1000, token).ConfigureAwait(false); //подождать, пока отправится тишина, чтобы потом сразу же сбросить ее
                }
                await base.TriggerOutputAsync(status, outputIndex, controllerIndex, triggeredDurationMs, token).ConfigureAwait(false);
            
                isClosingMultidoorOutputContact = false;
            }
            finally
            {
                isClosingMultidoorOutputContact = false;

                // Runs whether the base trigger succeeded or threw.
                if (isItFakeTrigger)
                {
                    deviceDK103M.StopOutAudio();
                    deviceDK103M.IsMultiUserMode = false;
                }
            }
        }

        public override void TriggerOutput(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1, CancellationToken token = default(CancellationToken))
        {
            var isItFakeTrigger = isClosingMultidoorOutputContact = deviceDK103M.IsMultiUserMode;
            try
            {
                if (isItFakeTrigger && !deviceDK103M.IsTalkEnabled)
                {
                    deviceDK103M.StartOutAudioSilent();

                    // Unlike the async path, WaitOne returns early on cancellation without
                    // throwing, so the base trigger is still called with the cancelled token.
                    token.WaitHandle.WaitOne(1000); //подождать, пока отправится тишина, чтобы потом сразу же сбросить ее
                }

                base.TriggerOutput(status, outputIndex, controllerIndex, triggeredDurationMs, token);

                isClosingMultidoorOutputContact = false;
            }
            finally
            {
                isClosingMultidoorOutputContact = false;

                if (isItFakeTrigger)
                {
                    deviceDK103M.StopOutAudio();
                    deviceDK103M.IsMultiUserMode = false;
                }
            }
        }
    }
}
