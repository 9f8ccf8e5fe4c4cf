/*
 * Plays one audio file at a time through DirectX AudioVideoPlayback, cuts it off or loops it with
 * a one-shot timer, and raises AudioFilePlayingFinished with the track owner and a reason when
 * playback ends. StartPlaying, TryInterrupt and AudioOnEnding post their work to the
 * SynchronizationContext passed to the constructor. FadeOut runs on a thread-pool thread and the
 * timer callback runs on a timer thread. The shared _audio instance is replaced, faded, stopped
 * and disposed under _audioLock. _audioChanged is set before each replacement, timeout and
 * disposal, so a fade loop that holds the lock can see it and leave.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.DirectX.AudioVideoPlayback;
using System.IO;
using System.Threading;
using System.Timers;

namespace Peldatro.Intercom
{
    public class FileAudioPlayer : IDisposable
    {
        /// <summary>
        /// Held for the whole of a fade and while _audio is swapped, stopped by the timer or
        /// disposed. TryInterrupt and AudioOnEnding use _audio without it, from the posted context.
        /// </summary>
        private readonly object _audioLock = new object();
        /// <summary>
        /// Passed to finished-event handlers. TryInterrupt and FadeOut compare it with their
        /// trackOwner argument when ignoreOwner is false. It is empty until StartPlaying sets it.
        /// </summary>
        private string _trackOwner = "";


        public event AudioFilePlayingFinishedHandler AudioFilePlayingFinished;
        /// <summary>
        /// Exceptions thrown by subscribers are published, not rethrown, because this method is
        /// called from finally blocks.
        /// </summary>
        private void OnAudioFilePlayingFinished(PlayingFinishedReason reason)
        {
            try
            {
                if (AudioFilePlayingFinished != null)
                    AudioFilePlayingFinished(_trackOwner, reason);
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(new Exception("FileAudioPlayer.OnAudioFilePlayingFinished: ", exception));
            }
        }

        /// <summary>
        /// AutoReset is false, so each Start gives one Elapsed. Elapsed runs on a thread-pool
        /// thread, not on the sync context.
        /// </summary>
        private System.Timers.Timer _timer;
        private Audio _audio;
        /// <summary>
        /// StartPlaying, TimerOnElapsed and Dispose set this to true. FadeOut sets it to false when
        /// its fade begins and checks it before every volume step.
        /// </summary>
        private bool _audioChanged;
        private SynchronizationContext _syncContext;

        /// <summary>
        /// ctx must be usable, because every playback action posts to it. A failure here is
        /// published, not thrown, so the object can exist without a timer.
        /// </summary>
        public FileAudioPlayer(SynchronizationContext ctx)
        {
            try
            {
                _syncContext = ctx;
                _timer = new System.Timers.Timer();
                _timer.AutoReset = false;
                _timer.Elapsed += TimerOnElapsed;
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(
                    new FileAudioPlayerCreateException("FileAudioPlayer.FileAudioPlayer", e));
            }
        }

        /// <summary>
        /// Returns false only when the file is missing. True means the work was queued. Failures
        /// inside the posted delegate are published and shown in a message box, and the caller does
        /// not see them.
        /// </summary>
        public bool StartPlaying(string fileName, int duration, string trackOwner = "")
        {
            if (!File.Exists(fileName))
                return false;

            _syncContext.Post(obj =>
            {
                try
                {
                    // Set before the lock is taken so that a running fade, which holds the lock
                    // for its whole loop, breaks early and releases it instead of making this wait
                    // for the full fade.
                    _audioChanged = true;
                    lock (_audioLock)
                    {
                        _trackOwner = trackOwner;

                        // The old instance is stopped and disposed before the new one takes its
                        // place, so only one Audio plays at a time.
                        if (_audio != null && !_audio.Disposed)
                        {
                            _audio.Stop();
                            _audio.Dispose();
                            _audio = null;
                        }

                        _audio = new Audio(fileName);
                    }

                    // Audio.Duration is in seconds and duration is in ms. Example with a 10 s file
                    // (10000 ms): duration 5000 gives 5000 > 100, the timer is set to 5000 and the
                    // file is cut short. Duration 15000 gives 15000 - 10000 >= 100, the timer is
                    // set to 15000 and the file loops. A duration of 0, or one within 100 ms of
                    // the length, uses the file length.
                    if (duration > 0 && (_audio.Duration*1000 - duration) > 100)
                    {
                        _timer.Interval = duration;
                    }
                    else if ((duration - _audio.Duration*1000) >= 100)
                    {
                        _timer.Interval = duration;
                        // Ending is attached only in the looping case. AudioOnEnding then restarts
                        // the file until the timer fires.
                        _audio.Ending += AudioOnEnding;
                    }
                    else
                    {
                        _timer.Interval = (_audio.Duration*1000);
                    }

                    _audio.Play();
                    // When the timer elapses, TimerOnElapsed stops playback and reports Timeout.
                    _timer.Start();
                }
                catch (Microsoft.DirectX.DirectXException e)
                {
                    ExceptionManager.Publish(
                        new FileAudioPlayerStartPlayingException("FileAudioPlayer.StartPlaying", fileName,
                            e.ErrorString, e));
                    // The message box is shown from the posted delegate, with the main settings
                    // form's owner as its parent.
                    Peldatro.Intercom.Forms.MsgBoxWithLink.Show(Forms.MainSettingsForm.Instance.Owner,
                        ErrorMessages.AudioPlaybackFailure, OEMResources.Items.SupportMail, Messages.Message, null,
                        System.Windows.Forms.MessageBoxButtons.OK);
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(
                        new FileAudioPlayerStartPlayingException("FileAudioPlayer.StartPlaying", fileName, e));
                    Peldatro.Intercom.Forms.MsgBoxWithLink.Show(Forms.MainSettingsForm.Instance.Owner,
                        ErrorMessages.AudioPlaybackFailure, OEMResources.Items.SupportMail, Messages.Message, null,
                        System.Windows.Forms.MessageBoxButtons.OK);
                }
            }, null);
            return true;
        }

        /// <summary>
        /// With the default ignoreOwner true, any track is stopped. With false, only a track whose
        /// owner matches is stopped. Interrupt is reported from the finally, even if stopping
        /// throws, but only when a live Audio exists when the post runs.
        /// </summary>
        public void TryInterrupt(string trackOwner = "", bool ignoreOwner = true)
        {
            if (_audio == null)
                return;

            if (ignoreOwner || _trackOwner == trackOwner)
            {
                _syncContext.Post(obj =>
                {
                    if (_audio != null && !_audio.Disposed)
                    {
                        try
                        {
                            _audio.Stop();
                            _timer.Stop();
                        }
                        catch (Microsoft.DirectX.DirectXException e)
                        {
                            ExceptionManager.Publish(
                                new FileAudioPlayerTryInterruptException("FileAudioPlayer.TryInterrupt",
                                    e.ErrorString, e));
                        }
                        catch (Exception e)
                        {
                            ExceptionManager.Publish(
                                new FileAudioPlayerTryInterruptException("FileAudioPlayer.TryInterrupt", e));
                        }
                        finally
                        {
                            OnAudioFilePlayingFinished(PlayingFinishedReason.Interrupt);
                        }
                    }
                }, null);
            }
        }

        /// <summary>
        /// Captures the current instance, so that a fade that was queued before a new StartPlaying
        /// does nothing to the new track.
        /// </summary>
        public void FadeOut(int fadeTime, string trackOwner = "", bool ignoreOwner = true)
        {
            if (_audio == null)
                return;

            if (ignoreOwner || _trackOwner == trackOwner)
            {
                var fadeAudio = _audio;
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    // Thread-pool threads do not carry the application culture, so it is set here
                    // for anything this work item formats.
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture =
                        Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                    if (_audio != null && !_audio.Disposed)
                    {
                        // Taken with Monitor.Enter so that the finally can release it before the
                        // finished event is raised.
                        Monitor.Enter(_audioLock);
                        try
                        {
                            // Even this early return goes through the finally, so FadeOut is still
                            // reported when the track has been replaced.
                            if (_audio != fadeAudio || _audio.Disposed)
                                return;
                            _audioChanged = false;
                            int volumeLevel = _audio.Volume;
                            // DirectX volume runs from 0 down to -10000 (silence). The distance to
                            // silence is split into fadeTime steps, about 1 ms each. Example:
                            // volume 0 with fadeTime 500 gives steps of 20. The step is at least 1,
                            // and a fadeTime below 1 counts as 1.
                            int volumeStep = Math.Max(1, (volumeLevel + 10000) / Math.Max(1, fadeTime)); //from volume to -inf
                            // Each step lowers the volume by volumeStep and sleeps at least 1 ms,
                            // so a fade takes at least about fadeTime ms. The loop leaves early
                            // once _audioChanged is set by StartPlaying, the timer or Dispose.
                            for (int i = volumeLevel; i > -10000; i -= volumeStep)
                            {
                                if (_audioChanged) break;

                                // The last step is clamped to -10000 rather than going past
                                // silence.
                                if ((_audio.Volume - volumeStep) >= -10000)
                                {
                                    _audio.Volume -= volumeStep;
                                    Thread.Sleep(1);
                                }
                                else
                                {
                                    _audio.Volume = -10000;
                                    break;
                                }
                            }
                            // Playback is stopped only if no other action took over _audio during
                            // the fade. Otherwise that action already stopped it.
                            if (!_audioChanged)
                            {
                                _audio.Stop();
                                _timer.Stop();
                            }
                        }
                        catch (Microsoft.DirectX.DirectXException e)
                        {
                            ExceptionManager.Publish(
                                new FileAudioPlayerFadeOutException("FileAudioPlayer.StartPlaying", e.ErrorString, e));
                        }
                        catch (Exception e)
                        {
                            ExceptionManager.Publish(new FileAudioPlayerFadeOutException("FileAudioPlayer.FadeOut", e));
                        }
                        finally
                        {
                            Monitor.Exit(_audioLock);
                            OnAudioFilePlayingFinished(PlayingFinishedReason.FadeOut);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Runs on the timer thread. The flag is set first so a fade in progress breaks out and
        /// frees the lock. Timeout is reported from the finally even when no live Audio remains.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                _audioChanged = true;
                lock (_audioLock)
                {
                    if (_audio != null && !_audio.Disposed)
                    {
                        _audio.Stop();
                    }
                }
            }
            catch (Microsoft.DirectX.DirectXException e)
            {
                ExceptionManager.Publish(new FileAudioPlayerTimerElapsedException("FileAudioPlayer.StartPlaying",
                    e.ErrorString, e));
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(
                    new FileAudioPlayerTimerElapsedException("FileAudioPlayer.TimerOnElapsed", e));
            }
            finally
            {
                OnAudioFilePlayingFinished(PlayingFinishedReason.Timeout);
            }
        }

        /// <summary>
        /// DirectX raises Ending when the file reaches its end. Stopping and playing again on the
        /// sync context makes the file repeat until the timer stops it.
        /// </summary>
        private void AudioOnEnding(object sender, EventArgs eventArgs)
        {
            _syncContext.Post(obj =>
            {
                try
                {
                    if (_audio != null && !_audio.Disposed)
                    {
                        _audio.Stop();
                        _audio.Play();
                    }
                }
                catch (Microsoft.DirectX.DirectXException e)
                {
                    ExceptionManager.Publish(
                        new FileAudioPlayerAudioEndingException("FileAudioPlayer.StartPlaying", e.ErrorString, e));
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(
                        new FileAudioPlayerAudioEndingException("FileAudioPlayer.AudioOnEnding", e));
                }
            }, null);
        }


        /// <summary>
        /// Static helper that returns the length in seconds, or 0.0 for a missing file. Unlike the
        /// instance methods, it throws its errors wrapped instead of publishing them.
        /// </summary>
        public static double GetFileDuration(string audioFile)
        {
            double duration = 0.0;
            try
            {
                if (!File.Exists(audioFile))
                    return 0.0;

                var audio = new Audio(audioFile);
                duration = audio.Duration;
                audio.Dispose();
            }
            catch (Microsoft.DirectX.DirectXException e)
            {
                throw new FileAudioPlayerGetFileDurationException("FileAudioPlayer.StartPlaying", audioFile,
                    e.ErrorString, e);
            }
            catch (Exception e)
            {
                throw new FileAudioPlayerGetFileDurationException(e, audioFile);
            }
            return duration;
        }

        /// <summary>
        /// The flag and then the lock make a running fade end before the audio is disposed. No
        /// finished event is raised here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _audioChanged = true;
                lock (_audioLock)
                {
                    if (_audio != null && !_audio.Disposed)
                    {
                        _audio.Stop();
                        _audio.Dispose();
                    }
                }
                _timer.Stop();
                _timer.Dispose();
            }
            catch (Microsoft.DirectX.DirectXException e)
            {
                ExceptionManager.Publish(
                    new FileAudioPlayerDisposeException("FileAudioPlayer.StartPlaying", e.ErrorString, e));
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(
                    new FileAudioPlayerDisposeException("FileAudioPlayer.Dispose", e));
            }
        }
    }
}
