/*
 * Plays one audio file through a DirectSound output, using the preferred render device when its ID
 * parses as a GUID and the device reports ready, and the system default otherwise. The constructor
 * builds the file reader through the overridable CreateSampleProvider and hands it to the
 * renderer. Play and Stop change a three-value state under the dispose lock, and the renderer's
 * stopped callback sets it to Stopped, rewinds the reader and raises PlaybackStopped. Disposing
 * while the renderer runs waits for its stop notification before releasing the renderer and
 * reader.
 */
using System;
using System.IO;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using NAudio.Wave;
using Peldatro.Player;
using log4net;
using Peldatro.WaveWrapper;

namespace Peldatro.Player
{
    public class AudioFilePlayer : CheckDisposable
    {
        #region Fields

        protected static readonly ILog log = LogManager.GetLogger(typeof(AudioFilePlayer));

        private AudioFileReader _reader;
        /// <summary>
        /// State moves Stopped to Playing in Play, Playing to Stopping in Stop, and Stopping or
        /// Playing to Stopped only in the renderer callback; a new instance starts at Stopped, the
        /// zero value.
        /// </summary>
        private enum PlaybackState
        {
            Stopped,
            Stopping,
            Playing,
        }
        private PlaybackState _state { get; set; }

        private DirectSoundOut _renderer;

        public event EventHandler<PlaybackStoppedEventArgs> PlaybackStopped;

        #endregion

        #region Properties

        public string FileName { get; private set; }

        #region Playback settings

        public TimeSpan FileDuration { get { return _reader.TotalTime; } }

        public TimeSpan CurrentPosition { get { return _reader.CurrentTime; } set { _reader.CurrentTime = value; } }

        #endregion

        #region Audio render settings

        public AudioDeviceInfo RenderDevice { get; private set; }

        #endregion

        #endregion

        public AudioFilePlayer(string fileName, AudioDeviceInfo preferredDeviceInfo = null)
        {
            try
            {
                FileName = fileName;

                // Guid.Empty means no usable preferred device; it stays empty when no info is
                // given or the ID is malformed.
                var preferredDeviceGuid = Guid.Empty;
                var enumerator = AudioDeviceEnumerator.Create();
                if (preferredDeviceInfo != null)
                {
                    try
                    {
                        // Parsing comes first, so an ID such as "abc" throws FormatException
                        // before any lookup and only logs a warning, leaving the default renderer
                        // to be used.
                        preferredDeviceGuid = new Guid(preferredDeviceInfo.ID);
                        // The looked-up info replaces the caller's, so IsReady below reflects the
                        // device as the enumerator reports it.
                        preferredDeviceInfo = enumerator.GetRenderDeviceInfo(preferredDeviceInfo.ID);
                    }
                    catch (FormatException exception)
                    {
                        log.Warn(string.Format(Messages.Log_InvalidGuidFallbackToDefaultRenderer, preferredDeviceInfo.ID), exception);
                    }
                }
                try
                {
                    if (preferredDeviceGuid != Guid.Empty && preferredDeviceInfo.IsReady)
                    {
                        _renderer = new DirectSoundOut(preferredDeviceGuid);
                        RenderDevice = preferredDeviceInfo;
                    }
                    else
                    {
                        _renderer = new DirectSoundOut();
                        RenderDevice = enumerator.GetDefaultRenderDeviceInfo();
                    }
                }
                catch
                {
                    // Without a preferred GUID the failure is rethrown; with one, a single retry
                    // on the default output is made.
                    if (preferredDeviceGuid != Guid.Empty)
                    {
                        log.WarnFormat(Messages.Log_InvalidDeviceFallbackToDefaultRenderer, preferredDeviceInfo.FriendlyName, preferredDeviceInfo.ID);
                        _renderer = new DirectSoundOut();
                        RenderDevice = enumerator.GetDefaultRenderDeviceInfo();
                    }
                    else
                    {
                        throw;
                    }
                }
                _renderer.PlaybackStopped += Renderer_PlaybackStopped;

                // Init calls the virtual CreateSampleProvider, so a subclass override runs during
                // base construction, before the subclass constructor body.
                _renderer.Init(CreateSampleProvider(fileName));
            }
            catch (Exception exception)
            {
                // Releases whatever renderer or reader was already created; state is still Stopped
                // here, so the release happens at once.
                Dispose();
                throw exception;
            }
        }

        // Methods
        public static bool CanReadFile(string fileFullName, out Exception exception)
        {
            exception = null;
            try
            {
                // Opening the file is the whole check; the reader is disposed straight away and
                // any failure is returned through the out parameter.
                using (var fileReader = new AudioFileReader(fileFullName))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        protected virtual ISampleProvider CreateSampleProvider(string fileName)
        {
            // A second call replaces the reader, so the old one is released first.
            if (_reader != null)
            {
                _reader.Dispose();
            }
            return _reader = new AudioFileReader(fileName);
        }

        public void Play()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }
                // Repeated Play calls are ignored, but Play during Stopping throws because the
                // renderer has not yet confirmed the stop.
                if (_state == PlaybackState.Playing)
                {
                    return;
                }
                if (_state == PlaybackState.Stopping)
                {
                    throw new InvalidOperationException($"{nameof(_state)}={PlaybackState.Stopping}");
                }

                _state = PlaybackState.Playing;
                _renderer.Play();
            }
        }

        public void Stop()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }
                // Only a Playing player is stopped; the state stays Stopping until the renderer
                // raises PlaybackStopped.
                if (_state.In(PlaybackState.Stopping, PlaybackState.Stopped))
                {
                    return;
                }

                _state = PlaybackState.Stopping;
                _renderer.Stop();
            }
        }

        public static TimeSpan GetFileDuration(string fileName)
        {
            using (var reader = new AudioFileReader(fileName))
            {
                return reader.TotalTime;
            }
        }

        #region Dispose pattern

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (_renderer != null)
                {
                    // Unhooked first so consumers get no PlaybackStopped and the reader is not
                    // rewound during disposal.
                    _renderer.PlaybackStopped -= Renderer_PlaybackStopped;
                }

                // A running or stopping renderer is released later by SafeDispose on its stopped
                // event; Playing needs a Stop to trigger that event, while Stopping already has
                // one pending.
                if (_state.In(PlaybackState.Playing, PlaybackState.Stopping))
                {
                    if (_renderer != null)
                    {
                        _renderer.PlaybackStopped += SafeDispose;
                        if (_state == PlaybackState.Playing)
                        {
                            _renderer.Stop();
                            return;
                        }
                    }
                }
                else
                {
                    SafeDispose(this, new StoppedEventArgs());
                }
            }
        }

        /// <summary>
        /// Lets the catch see corrupted-state exceptions from releasing the native output; failures
        /// are published, not thrown, since this can run on the renderer's callback.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void SafeDispose(object sender, StoppedEventArgs e)
        {
            try
            {
                if (_renderer != null)
                {
                    // Unhooked so a later stop notification cannot release everything a second
                    // time.
                    _renderer.PlaybackStopped -= SafeDispose;
                    _renderer.Dispose();
                }
                if (_reader != null)
                {
                    _reader.Close();
                    _reader.Dispose();
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(new DisposeException(GetType().FullName, exception));
            }
        }

        #endregion

        private void Renderer_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            lock (InternalDisposeLockObject)
            {
                // Set whether the stop was requested, the file ended or the renderer failed.
                _state = PlaybackState.Stopped;
                if (!IsDisposed)
                {
                    // Rewinds so the next Play starts from the beginning; skipped after disposal,
                    // when the reader may already be released.
                    _reader.Position = 0;
                }
            }

            // Raised outside the lock; the renderer's exception is passed on and is null for a
            // normal stop.
            PlaybackStopped?.Invoke(this, new PlaybackStoppedEventArgs(e.Exception));
        }
    }

    /// <summary>
    /// Carries the renderer's error, if there was one, to PlaybackStopped subscribers.
    /// </summary>
    public class PlaybackStoppedEventArgs : EventArgs
    {
        // Properties
        public Exception Exception
        {
            get;
            private set;
        }

        public PlaybackStoppedEventArgs(Exception exception = null)
        {
            this.Exception = exception;
        }
    }
}
