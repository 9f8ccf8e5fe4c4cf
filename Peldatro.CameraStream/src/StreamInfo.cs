using System;
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Параметры потока устройства, параметры подключения к нему и статистика приёма.
    /// </summary>
    [Serializable]
    public class StreamInfo : ICloneable
    {
        /// <summary>
        /// Окно, по которому считается <see cref="RealVideoFps10"/>.
        /// </summary>
        private static readonly TimeSpan fpsWindow = TimeSpan.FromSeconds(10);

        private int videoFrameCount;
        private DateTime countsStart = DateTime.Now;
        private Queue<DateTime> videoFrameTimes = new Queue<DateTime>();

        public VideoResolution Resolution { get; set; } = new VideoResolution();
        public StreamFormat VideoFormat { get; set; }
        public float Fps { get; set; }
        public uint VideoBitrate { get; set; }
        public byte[] VideoCodecExtraData { get; set; }
        public int EncodeType { get; set; }

        public StreamFormat AudioFormat { get; set; }
        public int AudioSamplesPerSec { get; set; }
        /// <summary>
        /// Каналов звука; поток, описанный без их числа, моно.
        /// </summary>
        public int AudioChannels { get; set; } = 1;
        public int AudioBitsPerSample { get; set; }
        public int AudioFrameLength { get; set; }
        public uint AudioBitrate { get; set; }
        public byte[] AudioCodecExtraData { get; set; }

        public ConString ConString { get; set; }
        public int Port { get; set; }
        public int RtspPort { get; set; }
        public bool RtspAuthorization { get; set; }
        public NET_PROTOCOL_TYPE TransportProtocolType { get; set; }

        /// <summary>
        /// Принято байт с момента <see cref="InitCounts"/>.
        /// </summary>
        public long ByteCount { get; set; }
        public int AudioFrameCount { get; set; }
        public int IncompleteFrameCount { get; set; }

        /// <summary>
        /// Принято видеокадров с момента <see cref="InitCounts"/>; увеличение отмечает время кадра для <see cref="RealVideoFps10"/>.
        /// </summary>
        public int VideoFrameCount
        {
            get { return videoFrameCount; }
            set
            {
                if (value > videoFrameCount)
                    lock (videoFrameTimes)
                    {
                        videoFrameTimes.Enqueue(DateTime.Now);
                        DropOldFrameTimes();
                    }
                videoFrameCount = value;
            }
        }

        /// <summary>
        /// Кадров в секунду с момента <see cref="InitCounts"/>.
        /// </summary>
        public double RealVideoFps { get { return videoFrameCount / CountsSeconds; } }

        /// <summary>
        /// Бит в секунду с момента <see cref="InitCounts"/>.
        /// </summary>
        public double RealVideoBps { get { return ByteCount * 8 / CountsSeconds; } }

        /// <summary>
        /// Кадров в секунду за последние 10 секунд (или с момента <see cref="InitCounts"/>, если прошло меньше).
        /// </summary>
        public double RealVideoFps10
        {
            get
            {
                lock (videoFrameTimes)
                {
                    DropOldFrameTimes();
                    return videoFrameTimes.Count / Math.Min(fpsWindow.TotalSeconds, CountsSeconds);
                }
            }
        }

        private double CountsSeconds { get { return Math.Max((DateTime.Now - countsStart).TotalSeconds, 0.001); } }

        public StreamInfo() { }

        public StreamInfo(VideoResolution resolution)
        {
            Resolution = resolution;
        }

        /// <summary>
        /// Обнуляет статистику приёма и начинает её отсчёт заново.
        /// </summary>
        public void InitCounts()
        {
            lock (videoFrameTimes)
            {
                videoFrameTimes.Clear();
                videoFrameCount = AudioFrameCount = IncompleteFrameCount = 0;
                ByteCount = 0;
                countsStart = DateTime.Now;
            }
        }

        private void DropOldFrameTimes()
        {
            var since = DateTime.Now - fpsWindow;
            while (videoFrameTimes.Count > 0 && videoFrameTimes.Peek() < since) videoFrameTimes.Dequeue();
        }

        public AudioVideoStreamParameters GetStreamParameters()
        {
            return new AudioVideoStreamParameters
            {
                videoFormat = VideoFormat,
                videoCompression = VideoFormat.ToFOURCC(),
                videoWidth = Resolution?.Width ?? 0,
                videoHeight = Resolution?.Height ?? 0,
                videoFrameRate = (int)Fps,
                audioFormat = AudioFormat,
                audioFormatTag = AudioFormat.ToAudioFormatTag(),
                audioChannels = AudioChannels,
                audioSamplesPerSec = AudioSamplesPerSec,
                audioBitsPerSample = AudioBitsPerSample,
                audioBitrate = (int)AudioBitrate,
                audioCodecExtraData = AudioCodecExtraData,
            };
        }

        public WaveFormatEx GetWaveFormat()
        {
            return GetStreamParameters().WaveFormat;
        }

        /// <summary>
        /// Формат потока по его имени (без учёта регистра, с префиксом "RAW_" или без него); неизвестное имя даёт NONE.
        /// </summary>
        public static StreamFormat GetFormatByName(string name)
        {
            const string rawPrefix = "RAW_";
            StreamFormat format;
            name = (name ?? "").Trim();
            if (name.StartsWith(rawPrefix, StringComparison.OrdinalIgnoreCase)) name = name.Substring(rawPrefix.Length);
            return Enum.TryParse(name, true, out format) && Enum.IsDefined(typeof(StreamFormat), format) ? format : StreamFormat.NONE;
        }

        public object Clone()
        {
            var result = (StreamInfo)MemberwiseClone();
            result.Resolution = (VideoResolution)Resolution?.Clone();
            result.ConString = (ConString)ConString?.Clone();
            result.VideoCodecExtraData = (byte[])VideoCodecExtraData?.Clone();
            result.AudioCodecExtraData = (byte[])AudioCodecExtraData?.Clone();
            lock (videoFrameTimes) result.videoFrameTimes = new Queue<DateTime>(videoFrameTimes);
            return result;
        }
    }
}
