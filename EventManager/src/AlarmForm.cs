/*
 * A topmost alarm popup that plays one camera's live video in a video panel and closes itself
 * after the given number of seconds, or stays until closed when that number is zero or less.
 * OnLoad subscribes to the camera's frames and builds, starts and attaches a player on a worker
 * task; frames reach the player only once it is stored and playing. playerLock and the closed flag
 * settle the race between that task and closing: whichever side comes second stops and disposes
 * the player. PauseDisplay and ResumeDisplay hide and restore the window together with the player
 * and the close timer.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.Player;
using VideoSource;

namespace EventManager
{
    /// <summary>
    /// Всплывающее окно тревоги с живым видео камеры: плеер камеры рисует в VideoPanel, кадры
    /// приходят из FrameRecived, как в окнах раскладки.
    /// </summary>
    public class AlarmForm : Form
    {
        private readonly VisualComponents.VideoPanel videoPanel;
        private readonly Timer closeTimer;
        /// <summary>
        /// The audio wish passed in by the caller; it is applied to the player and decides whether
        /// the camera's audio is started.
        /// </summary>
        private readonly bool audioOn;
        /// <summary>
        /// Stored under playerLock by the load task and cleared under it on close. The frame
        /// handler and pause/resume read it without the lock, so each copies it to a local first,
        /// which keeps a concurrent clear from nulling it between the check and the call.
        /// </summary>
        private IAMPlayer player;
        /// <summary>
        /// True only when this form itself started the camera's audio, so closing never stops audio
        /// that was already on.
        /// </summary>
        private bool audioStarted;
        /// <summary>
        /// Set under playerLock when the form closes; a load task that finishes later sees it and
        /// discards its player instead of storing it.
        /// </summary>
        private bool closed;
        private readonly object playerLock = new object();
        /// <summary>
        /// Kept so ResumeDisplay knows whether the close timer has to run again.
        /// </summary>
        private int showTime;

        public AlarmForm(IAMCamera camera, int showTime, bool audioOn)
        {
            Camera = camera;
            this.audioOn = audioOn;
            videoPanel = new VisualComponents.VideoPanel { Dock = DockStyle.Fill, BackColor = Color.Black, AlarmBorderColor = Color.Red };
            Controls.Add(videoPanel);
            Text = string.Format(Messages.AlarmTitleFormat, ShowMessageAction.GetCameraTitle(camera));
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ShowInTaskbar = true;
            closeTimer = new Timer();
            // This is the Windows Forms timer, so Tick runs on the window's thread and can call
            // Close directly.
            closeTimer.Tick += (sender, e) => Close();
            Restart(showTime);
        }

        public IAMCamera Camera { get; }

        /// <summary>
        /// Новая тревога той же камеры: окно остаётся и отсчёт времени показа начинается заново
        /// </summary>
        public void Restart(int showTime)
        {
            // Stopping and then starting again restarts the countdown from the full interval, so a
            // repeated alarm extends the display. With a showTime of 0 or less, the timer stays
            // off and the window stays until it is closed.
            closeTimer.Stop();
            this.showTime = showTime;
            if (showTime > 0)
            {
                // Seconds to milliseconds; for example, 15 gives 15000.
                closeTimer.Interval = showTime * 1000;
                closeTimer.Start();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Плеер и видеопоток камеры готовятся в рабочем потоке: камера при этом обращается к
            // устройству по сети, а поток окон ждать не должен
            IntPtr handle = videoPanel.Handle;
            // The task uses only the panel handle read just above on the window thread and this
            // local camera, so it reads no control property from the worker thread.
            IAMCamera camera = Camera;
            // Subscribing before the player exists is harmless, because Camera_FrameRecived drops
            // frames while player is still null.
            Camera.FrameRecived += Camera_FrameRecived;
            Task.Run(() =>
            {
                try
                {
                    IAMPlayer newPlayer = camera.GetVideoPlayer();
                    if (newPlayer != null)
                    {
                        newPlayer.SetPlayWnd(handle);
                        newPlayer.Start();
                        newPlayer.IsAudioOn = audioOn;
                    }
                    // Pairs with the lock in OnFormClosed. Either the player is stored before
                    // closing takes it, or closed is already true and the player stays in
                    // newPlayer to be discarded below.
                    lock (playerLock)
                    {
                        if (!closed)
                        {
                            player = newPlayer;
                            // Nulling the local records that ownership of the player has passed to
                            // the field.
                            newPlayer = null;
                            // The camera's audio is started only if audio was asked for, is not
                            // already on and the camera is connected; audioStarted marks that this
                            // form owns it.
                            if (audioOn && !camera.IsAudioOn && camera.status == ConStatus.Connected)
                            {
                                camera.StartAudio();
                                audioStarted = true;
                            }
                        }
                    }
                    // Still holding the player here means closed was already set, so this task
                    // stops and disposes the player itself.
                    if (newPlayer != null)
                    {
                        // окно закрыли раньше
                        newPlayer.Stop();
                        newPlayer.Dispose();
                        return;
                    }
                    // Камера без видеопотока (не показана в раскладке) запрашивает его
                    if (camera.status == ConStatus.Connected && camera.VideoStreamState != StreamState.Started)
                    {
                        camera.GetVideoStream();
                    }
                }
                catch (Exception ex)
                {
                    // Nothing awaits this task, so a failure is published instead of being thrown.
                    ExceptionManager.Publish(new EventActionException(camera, SignalActionType.PopupWindow, ex));
                }
            });
        }

        private void Camera_FrameRecived(object sender, object frameData)
        {
            IAMPlayer current = player;
            if (current != null && current.Status == PlayerStatus.Play)
            {
                current.PlayFrame(frameData);
            }
        }

        /// <summary>
        /// Пауза (на время модальных окон главной программы): окно скрыто, видео не рисуется
        /// </summary>
        public void PauseDisplay()
        {
            // Stopping the timer keeps a hidden window from closing; ResumeDisplay starts it again
            // from the full interval.
            closeTimer.Enabled = false;
            Hide();
            IAMPlayer current = player;
            if (current != null && current.Status == PlayerStatus.Play)
            {
                current.Pause();
            }
        }

        public void ResumeDisplay()
        {
            IAMPlayer current = player;
            if (current != null && current.Status == PlayerStatus.Pause)
            {
                current.Resume();
            }
            Show();
            if (showTime > 0)
            {
                closeTimer.Start();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            closeTimer.Stop();
            // Unsubscribing first stops new frames from reaching a player that is about to be
            // released.
            Camera.FrameRecived -= Camera_FrameRecived;
            IAMPlayer stopped;
            bool stopAudio;
            // Taking the player and setting closed in one locked step means the load task can no
            // longer store a player after this point.
            lock (playerLock)
            {
                closed = true;
                stopped = player;
                player = null;
                stopAudio = audioStarted;
                audioStarted = false;
            }
            // the player leaves the window while its handle still exists
            stopped?.SetPlayWnd(IntPtr.Zero);
            IAMCamera camera = Camera;
            // Stopping the player and the audio runs on a worker task, so the window thread does
            // not wait for the device; the camera is copied to a local for it.
            Task.Run(() =>
            {
                try
                {
                    if (stopped != null)
                    {
                        stopped.Stop();
                        stopped.Dispose();
                    }
                    // Audio is stopped only if this form started it and the camera is still
                    // connected.
                    if (stopAudio && camera.status == ConStatus.Connected)
                    {
                        camera.StopAudio();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new EventActionException(camera, SignalActionType.PopupWindow, ex));
                }
            });
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is not in Controls, so it is disposed here.
                closeTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
