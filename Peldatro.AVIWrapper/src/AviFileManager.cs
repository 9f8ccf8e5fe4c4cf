using System;
using System.Drawing;
using System.Drawing.Imaging;
using SharpAvi;
using SharpAvi.Output;

namespace Peldatro.AVIWrapper
{
    /// <summary>
    /// Writes an AVI file whose frames are stored as they are given (no compression here).
    /// </summary>
    public class AviFileManager
    {
        private readonly AviWriter writer;

        /// <param name="fileName">Full path of the file.</param>
        /// <param name="open">True opens an existing file to add to it, false creates the file.</param>
        public AviFileManager(string fileName, bool open)
        {
            // Adding to an existing file is not done: every caller creates its file.
            if (open) throw new NotSupportedException();
            writer = new AviWriter(fileName) { EmitIndex1 = true };
        }

        /// <summary>
        /// Adds the video stream; all streams are added before the first frame.
        /// </summary>
        /// <param name="isCompressed">True would compress the frames with a codec; frames are stored as given.</param>
        /// <param name="frameSize">Size of one uncompressed frame; the file's buffer size comes from the frames written.</param>
        /// <param name="fourCC">Codec of the frames.</param>
        /// <param name="quality">Codec quality, -1 the default; unused as nothing is compressed.</param>
        public VideoStream AddVideoStream(bool isCompressed, int frameRate, int frameSize, int width, int height, PixelFormat pixelFormat, int fourCC, int quality)
        {
            if (isCompressed) throw new NotSupportedException();
            writer.FramesPerSecond = frameRate;
            IAviVideoStream stream = writer.AddVideoStream(width, height, (BitsPerPixel)Image.GetPixelFormatSize(pixelFormat));
            stream.Codec = new FourCC((uint)fourCC);
            return new VideoStream(stream);
        }

        /// <summary>
        /// Adds a mono audio stream.
        /// </summary>
        /// <param name="formatTag">WAVEFORMATEX format tag, 1 for PCM.</param>
        /// <param name="start">First sample of the stream; every stream here starts at 0.</param>
        public AudioStream AddAudioStream(int samplesPerSec, int bitsPerSample, short formatTag, int start)
        {
            IAviAudioStream stream = writer.AddAudioStream(1, samplesPerSec, bitsPerSample);
            stream.Format = formatTag;
            return new AudioStream(stream);
        }

        /// <summary>
        /// Writes the headers and the index and closes the file.
        /// </summary>
        public void Close()
        {
            writer.Close();
        }
    }
}
