/*
 * Serializable holder for one frame's raw audio bytes.
 */
using System;

namespace Peldatro.Camera
{
    [Serializable]
    public class CapturedAudioFrame
    {
        private byte[] audioData;

        public byte[] AudioData
        {
            get { return audioData; }
            set { audioData = value; }
        }
    }
}
