/*
 * Turns on the camera's audio when an alarm starts on a connected camera, and turns it off
 * Duration seconds after the latest alarm. audioStarted records that this action, not the user,
 * turned the audio on, and only then does Stop turn it off. audioLock orders Run, Stop and the
 * timer's Elapsed callback, which calls Stop.
 */
using Peldatro.Camera;
using VideoSource;

namespace EventManager
{
    /// <summary>
    /// Включение звука камеры на Duration секунд с начала тревоги (прослушивание того, что услышал
    /// детектор); снимается раньше через StopActionForCamera, когда пользователь включает разговор.
    /// </summary>
    public class OutAudioDetectionAction : BaseEventAction
    {
        private readonly object audioLock = new object();
        private System.Timers.Timer stopTimer;
        private bool audioStarted;

        public OutAudioDetectionAction(ICamEvent parent) : base(SignalActionType.OutAudioDetection, parent, new OutAudioDetectionSettings())
        {
        }

        public override void Run(AlarmStatusChangedArgs args)
        {
            IAMCamera camera = Camera;
            int duration = ((OutAudioDetectionSettings)Settings).Duration;
            if (!args.IsAlarmOn || duration <= 0 || camera.status != ConStatus.Connected)
            {
                return;
            }
            lock (audioLock)
            {
                if (!audioStarted)
                {
                    // Звук, включённый пользователем, действие не трогает
                    if (camera.IsAudioOn || camera.IsTalkOn)
                    {
                        return;
                    }
                    camera.StartAudio();
                    camera.IsAudioOn = true;
                    audioStarted = true;
                    stopTimer = new System.Timers.Timer { AutoReset = false };
                    stopTimer.Elapsed += (sender, e) => Stop();
                }
                // Each alarm sets the interval anew and restarts it; for example, Duration 15
                // gives 15000 ms counted from this alarm.
                stopTimer.Stop();
                stopTimer.Interval = duration * 1000.0;
                stopTimer.Start();
            }
        }

        public override void Stop()
        {
            lock (audioLock)
            {
                stopTimer?.Dispose();
                stopTimer = null;
                // The timer is disposed even when nothing was started, so a second Stop finds
                // nothing to do.
                if (!audioStarted)
                {
                    return;
                }
                audioStarted = false;
                IAMCamera camera = Camera;
                camera.IsAudioOn = false;
                // IsAudioOn is cleared in every case, but StopAudio is sent only to a connected
                // camera.
                if (camera.status == ConStatus.Connected)
                {
                    camera.StopAudio();
                }
            }
        }
    }
}
