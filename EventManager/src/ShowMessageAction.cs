/*
 * Shows an alarm message window when an alarm comes on, opened on the UI thread. The window is
 * built from the camera title, the current time, the event name and the configured text.
 */
using System;
using Peldatro.Camera;

namespace EventManager
{
    /// <summary>
    /// Окно с сообщением о тревоге: время, камера и текст из настроек
    /// </summary>
    public class ShowMessageAction : BaseEventAction
    {
        public ShowMessageAction(ICamEvent parent) : base(SignalActionType.ShowMessage, parent, new ShowMessageSettings())
        {
        }

        public override void Run(AlarmStatusChangedArgs args)
        {
            if (!args.IsAlarmOn)
            {
                return;
            }
            IAMCamera camera = Camera;
            string title = string.Format(Messages.AlarmTitleFormat, GetCameraTitle(camera));
            string text = string.Format(Messages.AlarmMessageFormat, DateTime.Now, Parent.Name, ((ShowMessageSettings)Settings).Text);
            EventManager.Instance.InvokeOnUI(() => new AlarmMessageForm(title, text).Show());
        }

        internal static string GetCameraTitle(IAMCamera camera)
        {
            // ChannelName is used unless it is null or empty; a null conString leaves the
            // parentheses empty, as in "Cam1 ()".
            string name = string.IsNullOrEmpty(camera.ChannelName) ? camera.DeviceName : camera.ChannelName;
            return string.Format("{0} ({1})", name, camera.conString?.ip);
        }
    }
}
