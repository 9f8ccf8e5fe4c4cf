using Peldatro.Camera;

namespace EventManager
{
    /// <summary>
    /// Всплывающее окно с видео камеры (AlarmFormController)
    /// </summary>
    public class PopupWindowAction : BaseEventAction
    {
        public PopupWindowAction(ICamEvent parent) : base(SignalActionType.PopupWindow, parent, new PopupWindowSettings())
        {
        }

        /// <summary>
        /// Камера может передавать звук: окно включает его, если так настроено
        /// </summary>
        public bool IsAudioSupported { get; set; }

        public override void Run(AlarmStatusChangedArgs args)
        {
            if (!args.IsAlarmOn)
            {
                return;
            }
            var settings = (PopupWindowSettings)Settings;
            AlarmFormController.ShowForm(Camera, settings.ShowTime, IsAudioSupported && settings.AudioOn);
        }

        public override void Stop()
        {
            AlarmFormController.CloseForm(Camera);
        }
    }
}
