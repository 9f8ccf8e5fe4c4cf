/*
 * Holds the fixed video capabilities and factory defaults for three stream profiles. Each
 * per-profile array is indexed 0 to 2, matching ProfilesCount. Distribute ignores its arguments
 * and returns a new instance on every call, so callers never share the same lists.
 */
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Видео возможности и заводские настройки профилей (0 - основной, 1 - второй, 2 - третий поток).
    /// Разрешения устройство сообщает само (media_resolution_*_supported_*), поэтому AvailableResolutions не задан.
    /// </summary>
    public class VideoConfigStandard
    {
        public int ProfilesCount { get; private set; } = 3;
        public List<VideoResolution>[] AvailableResolutions { get; private set; }
        public List<StreamFormat> AvailableCodecs { get; private set; } = new List<StreamFormat> { StreamFormat.MPEG4, StreamFormat.H264, StreamFormat.MJPEG };
        /// <summary>
        /// Range(1, 100) yields the quality values 1 through 100 inclusive.
        /// </summary>
        public List<byte> AvailableQFactorValues { get; private set; } = Enumerable.Range(1, 100).Select(i => (byte)i).ToList();
        public int[] GopMax { get; private set; } = { 150, 150, 150 };
        public StreamFormat CodecDefault { get; private set; } = StreamFormat.H264;
        public RateControl RateControlDefault { get; private set; } = RateControl.VBR;
        public int[] BitrateDefault { get; private set; } = { 4096, 1024, 512 };
        /// <summary>
        /// At the default 25 frames per second, a GOP of 50 puts a keyframe every 2 seconds, within
        /// the 150-frame maximum.
        /// </summary>
        public int[] GopDefault { get; private set; } = { 50, 50, 50 };
        /// <summary>
        /// Both defaults are 16:9: the main stream at 1920x1080 and the other two at 640x360.
        /// </summary>
        public VideoResolution[] ResolutionDefault { get; private set; } = { new VideoResolution(1920, 1080), new VideoResolution(640, 360), new VideoResolution(640, 360) };
        public float[] FrameRateDefault { get; private set; } = { 25, 25, 25 };

        public static VideoConfigStandard Distribute(string model, SVFirmwareVersion firmware)
        {
            return new VideoConfigStandard();
        }
    }
}
