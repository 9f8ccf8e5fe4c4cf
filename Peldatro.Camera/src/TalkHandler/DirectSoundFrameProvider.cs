/*
 * Turns audio from a DirectSoundCapturer into FrameProvided events, one per captured buffer,
 * described as 16-bit PCM with the constructor's channel count and sample rate. The capturer is
 * built with the buffer size, notify positions and optional preferred device, and Dispose detaches
 * and releases it.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.WaveWrapper;
using System;

namespace Peldatro.Camera.TalkHandler
{
    public class DirectSoundFrameProvider : IFrameProvider
    {
        /// <summary>
        /// Filled once in the constructor; every event carries this same value.
        /// </summary>
        private AudioVideoStreamParameters parameters;

        public event EventHandler<FrameProvidedArgs> FrameProvided;

        protected void OnFrameReady(byte[] frameBuffer)
        {
            // Each event covers the whole captured buffer, from offset zero to its full length.
            FrameProvided?.Invoke(this, new FrameProvidedArgs(frameBuffer, parameters));
        }

        public DirectSoundFrameProvider(short audioChannels, int samplesPerSec,
            int bufferSize, int bufferNotifyPositions, AudioDeviceInfo preferredDeviceInfo = null)
        {
            _capturer = new DirectSoundCapturer(audioChannels,
                samplesPerSec, bufferSize, bufferNotifyPositions, preferredDeviceInfo);
            _capturer.ProcessCapturedBuffer += capturer_ProcessCapturedBuffer;

            parameters.audioFormat = StreamFormat.PCM;
            parameters.audioChannels = audioChannels;
            parameters.audioSamplesPerSec = samplesPerSec;
            parameters.audioBitsPerSample = 16;
        }

        private void capturer_ProcessCapturedBuffer(object sender, byte[] buffer)
        {
            OnFrameReady(buffer);
        }

        private DirectSoundCapturer _capturer;

        /// <summary>
        /// After the first call the capturer is null, so a later call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_capturer != null)
            {
                _capturer.ProcessCapturedBuffer -= capturer_ProcessCapturedBuffer;
                _capturer.Dispose();
                _capturer = null;
            }
        }
    }
}
