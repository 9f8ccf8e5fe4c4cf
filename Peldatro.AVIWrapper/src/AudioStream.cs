using System;
using System.Runtime.InteropServices;
using SharpAvi.Output;

namespace Peldatro.AVIWrapper
{
    /// <summary>
    /// Audio stream of an <see cref="AviFileManager"/>.
    /// </summary>
    public class AudioStream
    {
        private readonly IAviAudioStream stream;
        private byte[] buffer;
        private long bytesWritten;

        internal AudioStream(IAviAudioStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Samples written so far, counted in blocks of one sample of all channels.
        /// </summary>
        public int CountSamples => (int)(bytesWritten / stream.Granularity);

        public void AddFrame(byte[] frame, int length, int startIndex = 0)
        {
            stream.WriteBlock(frame, startIndex, length);
            bytesWritten += length;
        }

        public void AddFrame(IntPtr frame, int length)
        {
            if (buffer == null || buffer.Length < length) buffer = new byte[length];
            Marshal.Copy(frame, buffer, 0, length);
            AddFrame(buffer, length);
        }
    }
}
