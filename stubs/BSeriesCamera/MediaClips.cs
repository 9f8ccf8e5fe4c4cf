// Stands in for the encoders of a B series device: an H.264 clip (ffmpeg's test picture, encoded once with
// libx264 through the ffmpeg command line and looped) split into access units, a G.711 tone for the audio
// track, and JPEG snapshots of a test frame drawn with System.Drawing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BSeriesCamera
{
    public class H264Clip
    {
        public int Width, Height, FrameRate;
        public byte[] Sps, Pps;
        /// <summary>Access units, each a list of NAL units without start codes (no access unit delimiters).</summary>
        public List<List<byte[]>> AccessUnits = new List<List<byte[]>>();

        /// <summary>profile-level-id for the SDP: the three bytes after the SPS header.</summary>
        public string ProfileLevelId => string.Format("{0:X2}{1:X2}{2:X2}", Sps[1], Sps[2], Sps[3]);

        public string SpropParameterSets => Convert.ToBase64String(Sps) + "," + Convert.ToBase64String(Pps);

        public static H264Clip FromAnnexB(byte[] data, int width, int height, int frameRate)
        {
            var clip = new H264Clip { Width = width, Height = height, FrameRate = frameRate };
            List<byte[]> unit = null;
            foreach (byte[] nal in SplitNals(data))
            {
                int type = nal[0] & 0x1F;
                if (type == 9 || unit == null)
                {
                    if (unit != null && unit.Count > 0)
                        clip.AccessUnits.Add(unit);
                    unit = new List<byte[]>();
                    if (type == 9)
                        continue;
                }
                if (type == 7 && clip.Sps == null)
                    clip.Sps = nal;
                if (type == 8 && clip.Pps == null)
                    clip.Pps = nal;
                unit.Add(nal);
            }
            if (unit != null && unit.Count > 0)
                clip.AccessUnits.Add(unit);
            if (clip.Sps == null || clip.Pps == null)
                throw new InvalidDataException("The clip has no SPS/PPS");
            // every key frame carries SPS and PPS in front, so that a client may start at any of them
            foreach (var au in clip.AccessUnits)
                if (au.Any(n => (n[0] & 0x1F) == 5) && !au.Any(n => (n[0] & 0x1F) == 7))
                {
                    au.Insert(0, clip.Pps);
                    au.Insert(0, clip.Sps);
                }
            return clip;
        }

        public static IEnumerable<byte[]> SplitNals(byte[] data)
        {
            int start = -1;
            int i = 0;
            while (i + 2 < data.Length)
            {
                if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1)
                {
                    if (start >= 0)
                    {
                        int end = i;
                        while (end > start && data[end - 1] == 0)
                            end--;
                        if (end > start)
                            yield return Sub(data, start, end);
                    }
                    i += 3;
                    start = i;
                }
                else
                    i++;
            }
            if (start >= 0 && start < data.Length)
                yield return Sub(data, start, data.Length);
        }

        private static byte[] Sub(byte[] data, int start, int end)
        {
            var result = new byte[end - start];
            Buffer.BlockCopy(data, start, result, 0, result.Length);
            return result;
        }
    }

    public class MediaClips
    {
        private readonly string folder;
        private readonly int seconds;
        private readonly Dictionary<string, H264Clip> videoClips = new Dictionary<string, H264Clip>();
        private readonly Dictionary<string, byte[]> audioClips = new Dictionary<string, byte[]>();

        public MediaClips(string folder, int seconds)
        {
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "BSeriesCamera");
            Directory.CreateDirectory(folder);
            this.folder = folder;
            this.seconds = Math.Max(1, seconds);
        }

        /// <summary>The H.264 clip for these encoder settings, made with ffmpeg the first time it is asked for.</summary>
        public H264Clip GetVideo(int width, int height, int frameRate, int keyInterval, int bitrateKbps)
        {
            string name = string.Format(CultureInfo.InvariantCulture, "testsrc_{0}x{1}_{2}fps_g{3}_{4}k_{5}s.h264",
                width, height, frameRate, keyInterval, bitrateKbps, seconds);
            lock (videoClips)
            {
                if (videoClips.TryGetValue(name, out H264Clip clip))
                    return clip;
                string file = Path.Combine(folder, name);
                if (!File.Exists(file) || new FileInfo(file).Length == 0)
                    RunFfmpeg(string.Format(CultureInfo.InvariantCulture,
                        "-f lavfi -i testsrc=size={0}x{1}:rate={2} -t {3} -c:v libx264 -preset ultrafast -tune zerolatency " +
                        "-profile:v baseline -pix_fmt yuv420p -g {4} -keyint_min {4} -sc_threshold 0 -bf 0 -b:v {5}k " +
                        "-x264-params aud=1 -f h264", width, height, frameRate, seconds, keyInterval, bitrateKbps), file);
                clip = H264Clip.FromAnnexB(File.ReadAllBytes(file), width, height, frameRate);
                videoClips[name] = clip;
                return clip;
            }
        }

        /// <summary>A 440 Hz tone, 8 kHz mono, G.711 A-law ("alaw") or mu-law ("mulaw").</summary>
        public byte[] GetAudio(string format)
        {
            lock (audioClips)
            {
                if (audioClips.TryGetValue(format, out byte[] clip))
                    return clip;
                string file = Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "tone_{0}s.{1}", seconds, format));
                if (!File.Exists(file) || new FileInfo(file).Length == 0)
                    RunFfmpeg(string.Format(CultureInfo.InvariantCulture,
                        "-f lavfi -i sine=frequency=440:sample_rate=8000 -t {0} -ac 1 -ar 8000 -f {1}", seconds, format), file);
                clip = File.ReadAllBytes(file);
                audioClips[format] = clip;
                return clip;
            }
        }

        private static void RunFfmpeg(string arguments, string output)
        {
            string temp = output + ".part";
            var info = new ProcessStartInfo("ffmpeg", "-y -nostdin -loglevel error " + arguments + " \"" + temp + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true,
            };
            using (var process = Process.Start(info))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("ffmpeg " + arguments + " failed: " + errors);
            }
            if (File.Exists(output))
                File.Delete(output);
            File.Move(temp, output);
        }

        /// <summary>A JPEG of the test frame: colour bars, the device's name and the current time.</summary>
        public static byte[] Snapshot(int width, int height, string title, int quality)
        {
            width = Math.Max(16, Math.Min(width, 4096));
            height = Math.Max(16, Math.Min(height, 4096));
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    Color[] bars = { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue, Color.Black };
                    for (int i = 0; i < bars.Length; i++)
                        using (var brush = new SolidBrush(bars[i]))
                            g.FillRectangle(brush, i * width / bars.Length, 0, width / bars.Length + 1, height);
                    try
                    {
                        using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, height / 14), FontStyle.Bold, GraphicsUnit.Pixel))
                        using (var back = new SolidBrush(Color.FromArgb(160, 0, 0, 0)))
                        {
                            string text = title + "\n" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            var size = g.MeasureString(text, font);
                            g.FillRectangle(back, 0, height - size.Height - 4, size.Width + 8, size.Height + 4);
                            g.DrawString(text, font, Brushes.White, 4, height - size.Height - 2);
                        }
                    }
                    catch (Exception)
                    {
                        // no font on this machine: the bars alone
                    }
                }
                var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                using (var parameters = new EncoderParameters(1))
                using (var output = new MemoryStream())
                {
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(5, Math.Min(quality, 100)));
                    bitmap.Save(output, codec, parameters);
                    return output.ToArray();
                }
            }
        }
    }
}
