using System;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using VideoSource;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Audio detector of a camera: decodes the audio frames of the stream to 16-bit PCM, passes them
    /// through an AudioGate set up from Settings, reports each packet's level and raises the alarm
    /// event whenever the gate opens or closes.
    /// </summary>
    [Serializable]
    public class AudioDetectorController
    {
        [NonSerialized]
        private AudioGate gate;

        [NonSerialized]
        private StreamInfo streamInfo;

        [NonSerialized]
        private Func<byte[], int, byte[]> decoder;

        [NonSerialized]
        private IAudioDecoder audioDecoder;

        public AudioDetectorSettings Settings { get; set; } = new AudioDetectorSettings();

        /// <summary>
        /// Stream whose audio format and sample rate the decoder and gate are built for.
        /// </summary>
        public StreamInfo StreamInfo
        {
            get { return streamInfo; }
            set { streamInfo = value; }
        }

        /// <summary>
        /// When set, the next audio frame builds a new decoder and gate for the current StreamInfo.
        /// </summary>
        public bool NeedAudioDecoder { get; set; } = true;

        /// <summary>
        /// True while the alarm is on.
        /// </summary>
        public bool IsRaised { get; private set; }

        [field: NonSerialized]
        public event EventHandler<AudioDetectionHandlerArgs> AudioDetectionAlarm;

        [field: NonSerialized]
        public event AudioDetectorSignalGetHandler AudioDetectorSignalGet;

        /// <summary>
        /// Takes one frame of the camera stream; video frames, audio in a format that no decoder
        /// takes, and frames that decode to no samples are skipped.
        /// </summary>
        public void ProcessFrame(object frameData)
        {
            BaseFrame frame = frameData as BaseFrame;
            if (frame == null || !frame.IsAudio || streamInfo == null)
            {
                return;
            }

            if (NeedAudioDecoder || gate == null)
            {
                audioDecoder?.Dispose();
                audioDecoder = null;
                decoder = GetDecoder(streamInfo.AudioFormat);
                gate = new AudioGate();
                if (streamInfo.AudioSamplesPerSec > 0)
                {
                    gate.SamplesPerSec = (uint)streamInfo.AudioSamplesPerSec;
                }
                NeedAudioDecoder = false;
            }

            if (decoder == null)
            {
                return;
            }

            gate.Attack = Settings.Attack;
            gate.Release = Settings.Release;
            gate.SetThresholdDB(Settings.ThresholdDecibels);

            byte[] pcm = decoder(frame.Content, frame.Length);
            if (pcm.Length == 0)
            {
                return;
            }
            bool isAlarmOn = gate.PutSample(pcm, pcm.Length);

            AudioDetectorSignalGet?.Invoke(this, new AudioDetectionSignalGetArgs(gate.LastFrameDecibel));

            if (isAlarmOn != IsRaised)
            {
                IsRaised = isAlarmOn;
                AudioDetectionAlarm?.Invoke(this, new AudioDetectionHandlerArgs(isAlarmOn));
            }
        }

        private Func<byte[], int, byte[]> GetDecoder(StreamFormat format)
        {
            switch (format)
            {
                case StreamFormat.PCM:
                    return (data, length) => { byte[] pcm = new byte[length]; Array.Copy(data, pcm, length); return pcm; };
                case StreamFormat.PCMA:
                    return (data, length) => DecodeG711(data, length, ALawToLinear);
                case StreamFormat.PCMU:
                    return (data, length) => DecodeG711(data, length, MuLawToLinear);
                default:
                    // G.726, AAC and the other coded formats go through Peldatro.FFmpegWrapper's decoders, as live view
                    // (Peldatro.Player GroundPlayer) decodes them; null when none takes the stream.
                    audioDecoder = AudioDecoderFactory.CreateAudioDecoder(streamInfo, streamInfo.GetStreamParameters());
                    return audioDecoder == null ? null : DecodeThroughFFmpeg;
            }
        }

        private byte[] DecodeThroughFFmpeg(byte[] data, int length)
        {
            byte[] pcm = new byte[0];
            int pcmLength = audioDecoder.DecodeFrame(data, length, ref pcm);
            Array.Resize(ref pcm, pcmLength);
            return pcm;
        }

        private static byte[] DecodeG711(byte[] data, int length, Func<int, int> expand)
        {
            byte[] pcm = new byte[length * 2];
            for (int i = 0; i < length; i++)
            {
                int sample = expand(data[i]);
                pcm[2 * i] = (byte)sample;
                pcm[2 * i + 1] = (byte)(sample >> 8);
            }
            return pcm;
        }

        // ITU-T G.711 expansion of one A-law code to a 16-bit sample.
        private static int ALawToLinear(int code)
        {
            code ^= 0x55;
            int segment = (code & 0x70) >> 4;
            int value = ((code & 0x0F) << 4) + (segment == 0 ? 8 : 0x108);
            if (segment > 1)
            {
                value <<= segment - 1;
            }
            return (code & 0x80) != 0 ? value : -value;
        }

        // ITU-T G.711 expansion of one mu-law code to a 16-bit sample.
        private static int MuLawToLinear(int code)
        {
            code = ~code;
            int value = (((code & 0x0F) << 3) + 0x84) << ((code & 0x70) >> 4);
            return (code & 0x80) != 0 ? 0x84 - value : value - 0x84;
        }
    }
}
