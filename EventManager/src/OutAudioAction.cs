/*
 * Plays a sound file in a loop on this computer when an alarm comes on, until a one-shot timer
 * ends it or Stop is called. Run creates the player and the timer under playLock, and while player
 * is set a repeat alarm only restarts the timer. PlaybackStopped rewinds and replays the current
 * player, the timer's Elapsed calls Stop, and Stop clears both fields under the lock before
 * shutting the player down.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.Player;

namespace EventManager
{
    /// <summary>
    /// Звуковой сигнал: звуковой файл проигрывается на компьютере (по кругу) PlaySoundDuration секунд
    /// с начала тревоги или до StopActionForCamera (например, при открытии двери).
    /// </summary>
    public class OutAudioAction : BaseEventAction
    {
        /// <summary>
        /// Guards player and stopTimer, which Run, the player's PlaybackStopped handler and the
        /// timer thread all touch.
        /// </summary>
        private readonly object playLock = new object();
        private AudioFilePlayer player;
        private System.Timers.Timer stopTimer;

        public OutAudioAction(ICamEvent parent) : base(SignalActionType.OutAudio, parent, new OutAudioSettings())
        {
        }

        private OutAudioSettings AudioSettings => (OutAudioSettings)Settings;

        public override void LoadSettings(DataRow row)
        {
            base.LoadSettings(row);
            // Without the column, or with DBNull in it, the duration keeps the value the settings
            // already hold.
            if (row.Table.Columns.Contains("PlaySoundDuration") && row["PlaySoundDuration"] != DBNull.Value)
            {
                AudioSettings.PlaySoundDuration = Convert.ToInt32(row["PlaySoundDuration"]);
            }
        }

        public override void SaveSettings(DataRow row)
        {
            base.SaveSettings(row);
            if (row.Table.Columns.Contains("PlaySoundDuration"))
            {
                row["PlaySoundDuration"] = AudioSettings.PlaySoundDuration;
            }
        }

        public override void Run(AlarmStatusChangedArgs args)
        {
            // An alarm-off event starts nothing and does not stop a sound already playing; that is
            // left to Stop.
            if (!args.IsAlarmOn || AudioSettings.PlaySoundDuration <= 0 || !File.Exists(AudioSettings.SoundFile))
            {
                return;
            }
            lock (playLock)
            {
                // A non-null player means a sound is active. For example, with a 30-second
                // duration a second alarm at 20 s moves the end to 50 s.
                if (player != null)
                {
                    // Уже звучит: отсчёт длительности начинается заново
                    stopTimer.Stop();
                    stopTimer.Start();
                    return;
                }
                player = new AudioFilePlayer(AudioSettings.SoundFile);
                player.PlaybackStopped += Player_PlaybackStopped;
                // Seconds become milliseconds, so 30 gives 30000.0; AutoReset false makes the
                // timer fire once.
                stopTimer = new System.Timers.Timer(AudioSettings.PlaySoundDuration * 1000.0) { AutoReset = false };
                stopTimer.Elapsed += (sender, e) => Stop();
                player.Play();
                stopTimer.Start();
            }
        }

        private void Player_PlaybackStopped(object sender, PlaybackStoppedEventArgs e)
        {
            try
            {
                lock (playLock)
                {
                    // Файл кончился раньше срока — проигрывается сначала
                    if (player == sender && e.Exception == null)
                    {
                        player.CurrentPosition = TimeSpan.Zero;
                        player.Play();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new EventActionException(Camera, Type, ex));
            }
        }

        public override void Stop()
        {
            // The player is taken out of the fields under the lock and is stopped and disposed
            // only after the lock is released, so that work never runs while playLock is held.
            AudioFilePlayer stopped;
            lock (playLock)
            {
                stopped = player;
                player = null;
                stopTimer?.Dispose();
                stopTimer = null;
            }
            if (stopped != null)
            {
                // Unsubscribing first keeps this stop from reaching the replay handler.
                stopped.PlaybackStopped -= Player_PlaybackStopped;
                stopped.Stop();
                stopped.Dispose();
            }
        }
    }
}
