using Peldatro.AudioVideoFormats;
using System;
using SharpAvi;
using SharpAvi.Output;
using System.Runtime.InteropServices;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Класс аудиопотока, расширенный для доступа к некоторым параметрам.
    /// </summary>
    public class ExtAviAudioStream : IExtAviAudioStream
    {
        private IAviAudioStream audioStream;
        private WithoutTransformationAudioEncoder audioEncoder;
        private byte[] buffer;

        /// <inheritdoc cref="IAviAudioStream.BlocksWritten" />
        public int BlocksWritten => audioStream == null ? 0 : audioStream.BlocksWritten;

        /// <inheritdoc cref="IAviStream.Index" />
        public int Index => audioStream == null ? 0 : audioStream.Index;

        /// <inheritdoc cref="IAviStream.Name" />
        public string Name { get => audioStream == null ? "" : audioStream.Name; set { if (audioStream != null) audioStream.Name = value; } }
        /// <inheritdoc cref="IAviAudioStream.ChannelCount" />
        public int ChannelCount { get => audioStream == null ? 0 : audioStream.ChannelCount; set { if (audioStream != null) audioStream.ChannelCount = value; } }
        /// <inheritdoc cref="IAviAudioStream.SamplesPerSecond" />
        public int SamplesPerSecond { get => audioStream == null ? 0 : audioStream.SamplesPerSecond; set { if (audioStream != null) audioStream.SamplesPerSecond = value; } }
        /// <inheritdoc cref="IAviAudioStream.BitsPerSample" />
        public int BitsPerSample { get => audioStream == null ? 0 : audioStream.BitsPerSample; set { if (audioStream != null) audioStream.BitsPerSample = value; } }
        /// <inheritdoc cref="IAviAudioStream.Format" />
        public short Format { get => audioStream == null ? (short)0 : audioStream.Format; set { if (audioStream != null) audioStream.Format = value; } }
        /// <inheritdoc cref="IAviAudioStream.BytesPerSecond" />
        public int BytesPerSecond { get => audioStream == null ? 0 : audioStream.BytesPerSecond; set { if (audioStream != null) audioStream.BytesPerSecond = value; } }
        /// <inheritdoc cref="IAviAudioStream.Granularity" />
        public int Granularity { get => audioStream == null ? 0 : audioStream.Granularity; set { if (audioEncoder != null) audioEncoder.Granularity = value; } }
        /// <inheritdoc cref="IAviAudioStream.Scale" />
        public int Scale { get => audioStream == null ? 0 : audioStream.Scale; set { if (audioStream != null) audioStream.Scale = value; } }
        /// <inheritdoc cref="IAviAudioStream.Rate" />
        public int Rate { get => audioStream == null ? 0 : audioStream.Rate; set { if (audioStream != null) audioStream.Rate = value; } }
        /// <inheritdoc cref="IAviAudioStream.FormatSpecificData" />
        public byte[] FormatSpecificData { get => audioStream == null ? null : audioStream.FormatSpecificData; set { if (audioStream != null) audioStream.FormatSpecificData = value; } }
        /// <inheritdoc cref="WaveFormatEx" />
        public WaveFormatEx WaveFormat => audioEncoder?.WaveFormat;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="audioStream">Экземпляр класса аудиопотока.</param>
        /// <param name="audioEncoder">Аудиокодек потока.</param>
        public ExtAviAudioStream(IAviAudioStream audioStream, WithoutTransformationAudioEncoder audioEncoder)
        {
            this.audioStream = audioStream;
            this.audioEncoder = audioEncoder;
            
            // Tag 0xff is handled here as AAC. Rate and scale are derived from the sample rate,
            // and block alignment is set to the AAC packet length.
            if ((int)audioEncoder.WaveFormat.wFormatTag == 0xff)
            {
                // Sets the encoder's block alignment to the AAC samples-per-packet value.
                Granularity = Audio.UnitSamples(StreamFormat.AAC, IntPtr.Zero, 0, null);
                int rate;
                int scale;
                GetAACRateScale(audioEncoder.SamplesPerSecond, out rate, out scale);

                Scale = scale;
                Rate = rate;
            }
            else
            {
                // G.711 (A-law, µ-law) is one 8-bit sample a channel, whatever sample size the
                // stream reports.
                if (Format == (short)AudioFormatTag.WAVE_FORMAT_ALAW || Format == (short)AudioFormatTag.WAVE_FORMAT_MULAW)
                {
                    BitsPerSample = 8;
                    Granularity = ChannelCount;
                    BytesPerSecond = SamplesPerSecond * ChannelCount;
                }
                // For other formats one block is one aligned sample frame, so Rate/Scale gives
                // blocks per second.
                Scale = Granularity;
                Rate = BytesPerSecond;
            }
        }
        /// <summary>
        /// Функция рассчета параметров аудиопотока типа AAC для avi-файла.
        /// </summary>
        /// <param name="samplePerSecond">Число отсчетов в секунду.</param>
        /// <param name="rate">Поток отсчетов.</param>
        /// <param name="scale">Масштаб отсчетов.</param>
        public static void GetAACRateScale(int samplePerSecond, out int rate, out int scale)
        {
            // AAC сжимает звук в пакеты по 1024 отсчета
            double unitSample = Audio.UnitSamples(StreamFormat.AAC, IntPtr.Zero, 0, null);

            // В описании формата требуется указать количество блоков в секунду (Rate)
            // то есть количество сжатых пакетов (UnitSample) в секунду.
            // Число отсчетов (samplePerSecond) поделенное на длину одного отсчета (UnitSample)
            // дает не целочисленный результат поэтому берем дискретность равную 2^n и
            // подбираем x = 2^n, не превышающий длину пакета,
            // такое что y=2^x / packetSeconds является целым числом.

            double packetSeconds = unitSample / samplePerSecond;
            // x goes 2, 4, 8 and so on. For each value, y = x / packetSeconds = x * samplePerSecond /
            // unitSample.
            double y = 0;
            double x = 0;

            do
            {
                // For 44100 Hz with 1024-sample packets, the first whole y comes at x = 256,
                // giving rate 11025 and scale 256 (11025/256 = 44100/1024). For 48000 Hz it stops
                // at x = 8 with rate 375.
                x = (x == 0 ? 2 : x * 2);
                y = x / packetSeconds;
            }
            while (((y - Math.Truncate(y)) > 0) && (x <= unitSample));

            // If no whole y turns up before x passes unitSample, the loop stops anyway and y is
            // truncated.
            rate = (int)y;
            scale = (int)x;
        }
        /// <inheritdoc cref="IExtAviAudioStream.WriteFrame(nint, int)"/>
        public void WriteFrame(nint framePtr, int frameLength)
        {
            // The buffer only grows and is reused across calls, so at most frameLength bytes of it
            // are meaningful.
            if (buffer == null || buffer.Length < frameLength)
            {
                buffer = new byte[frameLength];
            }
            // Copies the unmanaged frame into managed memory, because the stream writes from byte
            // arrays.
            Marshal.Copy(framePtr, buffer, 0, frameLength);
            WriteBlock(buffer, 0, frameLength);
        }
        /// <inheritdoc cref="IExtAviAudioStream.WriteFrame(byte[], int, int)"/>
        public void WriteFrame(byte[] frameData, int frameLength, int startIndex = 0)
        {
            WriteBlock(frameData, startIndex, frameLength);
        }
        /// <inheritdoc cref="IAviAudioStream.WriteBlock(byte[], int, int)" />
        public void WriteBlock(byte[] data, int startIndex, int length)
        {
            if (audioStream != null)
            {
                audioStream.WriteBlock(data, startIndex, length);
            }
        }
        /// <inheritdoc cref="IAviAudioStream.BeginWriteBlock(byte[], int, int, AsyncCallback, object)" path="/*[not(self::exception)]"/>
        public IAsyncResult BeginWriteBlock(byte[] data, int startIndex, int length, AsyncCallback userCallback, object stateObject)
        {
            // Only synchronous writing is provided.
            throw new NotSupportedException();
        }
        /// <inheritdoc cref="IAviAudioStream.EndWriteBlock(IAsyncResult)"/>
        public void EndWriteBlock(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }
    }
}
