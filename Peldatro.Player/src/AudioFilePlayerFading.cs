/*
 * Adds fade-out to AudioFilePlayer by wrapping the base file reader in a FadeInOutSampleProvider
 * that starts audible; when the fade reports silence, the player stops itself.
 */
using Peldatro.Player;
using NAudio.Wave;
using Peldatro.WaveWrapper;

namespace Peldatro.Player
{
    public class AudioFilePlayerFading : AudioFilePlayer
    {
        #region Fields
        private FadeInOutSampleProvider _fadeOutSampleProvider;
        #endregion

        public AudioFilePlayerFading(string fileName, AudioDeviceInfo audioRenderDevice = null)
            : base(fileName, audioRenderDevice)
        {
        }

        // Methods
        protected override ISampleProvider CreateSampleProvider(string fileName)
        {
            // Runs from the base constructor, before this class's constructor body, which is why
            // the field is set here.
            _fadeOutSampleProvider = new FadeInOutSampleProvider(base.CreateSampleProvider(fileName), false);
            _fadeOutSampleProvider.FadeStateChanged += FadeOutSampleProvider_FadeStateChanged;

            return _fadeOutSampleProvider;
        }

        public void BeginFadeOut(double fadeDurationMs)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }
                // Ignored after disposal; the duration is in milliseconds.
                _fadeOutSampleProvider.BeginFadeOut(fadeDurationMs);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs even when disposing is false, unhooking the fade handler in either case.
            if (_fadeOutSampleProvider != null)
            {
                _fadeOutSampleProvider.FadeStateChanged -= FadeOutSampleProvider_FadeStateChanged;
            }
        }

        private void FadeOutSampleProvider_FadeStateChanged(object sender, FadeState e)
        {
            // Silence marks a finished fade; Stop then waits for the renderer's stop callback.
            if (e == FadeState.Silence)
            {
                Stop();
            }
        }
    }
}
