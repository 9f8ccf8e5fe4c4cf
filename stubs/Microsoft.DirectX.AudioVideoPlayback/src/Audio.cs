// Stand-in for Managed DirectX's AudioVideoPlayback.Audio and DirectXException: only the members
// Peldatro.Intercom's FileAudioPlayer calls. The file plays through Debian's ffplay (no window); on a machine
// without a sound card SDL's dummy driver takes the samples at their rate. Windows paths ("\")
// are given to ffplay with this system's separator.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Microsoft.DirectX
{
    public class DirectXException : Exception
    {
        public DirectXException(string message) : base(message)
        {
        }

        public string ErrorString => Message;
    }
}

namespace Microsoft.DirectX.AudioVideoPlayback
{
    public class Audio : IDisposable
    {
        private readonly string _fileName;
        private Process _process;

        public event EventHandler Ending;

        /// <summary>
        /// Seconds.
        /// </summary>
        public double Duration { get; }

        /// <summary>
        /// Hundredths of a decibel, -10000 (silent) to 0 (full); read when playing starts.
        /// </summary>
        public int Volume { get; set; }

        public bool Disposed { get; private set; }

        public Audio(string fileName)
        {
            _fileName = Path.DirectorySeparatorChar == '/' ? fileName.Replace('\\', '/') : fileName;
            string duration = Run("ffprobe", "-v quiet -show_entries format=duration -of csv=p=0 \"" + _fileName + "\"");
            if (!double.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                throw new DirectXException("Can't read audio file " + fileName);
            Duration = seconds;
        }

        public void Play()
        {
            Stop();
            // Volume is read only here, so a change made during playback waits for the next Play,
            // unlike DirectX, where setting Volume alters the playing sound at once.
            int percent = (int)Math.Round(100 * Math.Pow(10, Volume / 2000.0));
            var process = new Process { EnableRaisingEvents = true };
            process.StartInfo = new ProcessStartInfo("ffplay", "-nodisp -autoexit -loglevel quiet -volume " + percent + " \"" + _fileName + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            if (!Directory.Exists("/dev/snd"))
                process.StartInfo.EnvironmentVariables["SDL_AUDIODRIVER"] = "dummy";
            process.Exited += (s, e) =>
            {
                if (s == _process)
                {
                    _process = null;
                    Ending?.Invoke(this, EventArgs.Empty);
                }
            };
            _process = process;
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                _process = null;
                throw new DirectXException("Can't play " + _fileName + ": " + ex.Message);
            }
        }

        public void Stop()
        {
            Process process = _process;
            _process = null;
            if (process != null)
                try
                {
                    process.Kill();
                }
                catch (InvalidOperationException)
                {
                }
        }

        public void Dispose()
        {
            Stop();
            Disposed = true;
        }

        private static string Run(string file, string args)
        {
            try
            {
                using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true }))
                {
                    string output = p.StandardOutput.ReadToEnd().Trim();
                    p.WaitForExit();
                    return output;
                }
            }
            catch (Exception ex)
            {
                throw new DirectXException(file + ": " + ex.Message);
            }
        }
    }
}
