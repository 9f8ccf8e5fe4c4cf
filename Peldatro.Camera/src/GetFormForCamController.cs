/*
 * Shows a modal wait window while a background task keeps asking the camera for a settings form of
 * the given category. The window closes when a form is obtained, when the request fails, when the
 * window button is pressed or when the token is cancelled. Polling runs off the calling thread,
 * but each form request is sent synchronously through the stored SynchronizationContext. An
 * exception raised by the request is carried back and rethrown to the caller of ShowLoadingForm
 * once the window has closed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using VisualComponents.WPF;
using VisualComponents.WPF.Properties;
using Messages = Peldatro.WpfApplication.Properties.Messages;

namespace Peldatro.Camera
{
    public class GetFormForCamController
    {
        // dependency
        private IAMCamera camera = default;
        private SettingsCategory category = default;
        private SynchronizationContext context = default;
        WaitWindow window = default;

        private ISettingsChangedNotifier settingsForm = default;

        /// <summary>
        /// Only Cancel clears this flag, and nothing sets it back, so after a cancel any later
        /// ShowLoadingForm call on the same instance ends its loop at once.
        /// </summary>
        private bool settingsRequired = true;

        public GetFormForCamController() { }

        public GetFormForCamController(IAMCamera cam, SettingsCategory category, SynchronizationContext context) : this()
        {
            camera = cam;
            this.category = category;
            this.context = context;
        }


        /// <summary>
        /// Filled through the out argument of TryGetForm in TryGetDeviceSettingsForm, and null
        /// until the first request.
        /// </summary>
        public ISettingsChangedNotifier SettingsForm
        {
            get => settingsForm;
        }

        public void ShowLoadingForm(Form owner, CancellationToken token = default)
        {
            // The message depends on the status when the window opens: Disconnected shows the
            // saving text, and any other status shows the connecting text.
            window = new WaitWindow(
                camera.status == VideoSource.ConStatus.Disconnected
                    ? Peldatro.PresentationExtensions.Properties.Messages.DeviceSavingSettings
                    : Peldatro.PresentationExtensions.Properties.Messages.DeviceIsConnecting,
                null,
                true);
            window.ButtonPressed += Cancel;

            window.SetWindowOwner(owner);

            Exception exception = null;

            Task.Run(async () =>
            {
                try
                {
                    while (settingsRequired)
                    {
                        token.ThrowIfCancellationRequested();

                        // A request runs only when this check against Disconnected and
                        // ConnectionError passes. Otherwise the loop waits one second, then checks
                        // the flag, the token and the status again.
                        if (camera.status.In(VideoSource.ConStatus.Disconnected, VideoSource.ConStatus.ConnectionError))
                        {
                            if (TryGetDeviceSettingsForm(out exception))
                            {
                                break;
                            }
                            else if (exception != null)
                            {
                                break;
                            }

                            // A false result with no exception retries at once, with no delay
                            // before the next pass.
                            continue;
                        }

                        await Task.Delay(1000, token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException) { }

                // Reached after a break, a cleared flag or a cancellation, so ShowDialog can
                // return in each of these cases.
                window.Dispatcher.Invoke(() => window.Close());
            });

            // The task is started before this call so that it can close the window. The exception
            // variable is read only after the dialog returns.
            window.ShowDialog();

            if (null != exception)
            {
                throw exception;
            }
        }

        private bool TryGetDeviceSettingsForm(out System.Exception exception)
        {
            bool result = false;
            System.Exception tryGetFormException = default;
            // Send runs the delegate on the stored context and waits for it, so result and
            // tryGetFormException are set before they are read below.
            context.Send((x) =>
            {
                try
                {
                    result = camera.TryGetForm(category, out settingsForm);
                }
                catch (System.Exception ex)
                {
                    tryGetFormException = ex;
                }
            }, default);

            exception = tryGetFormException;
            return result;
        }


        /// <summary>
        /// The loop sees the cleared flag on its next pass, so the window closes within about one
        /// second.
        /// </summary>
        private void Cancel(MessageBoxResult res)
        {
            settingsRequired = false;
        }
    }

}
