/*
 * Pass-through encoders for SharpAvi's AviWriter: audio blocks and video frames are copied byte
 * for byte and are only cut short, with a warning, when the destination space is too small. The
 * video encoder cannot tell where a frame ends on its own. Callers queue a FrameDescriptor for
 * each frame through AddFrameDescriptor, and EncodeFrame takes them oldest first to get the
 * frame's length and key flag. ExtensionMethods creates each encoder, adds a matching stream to
 * the AviWriter, and wraps the stream together with that same encoder in ExtAviVideoStream or
 * ExtAviAudioStream. Holding the same encoder lets the wrapper queue descriptors and read the wave
 * format.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using log4net;
using SharpAvi;
using System;
using System.Collections.Generic;
using System.Reflection;
using SharpAvi.Codecs;
using SharpAvi.Output;
using FourCC = SharpAvi.FourCC;
namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Кодек аудио без преобразований.
    /// </summary>
    public class WithoutTransformationAudioEncoder : IAudioEncoder
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Private copy of the caller's array, or null when none was given.
        /// </summary>
        private byte[] formatSpecificData;

        /// <inheritdoc cref="WaveFormatEx" />
        public WaveFormatEx WaveFormat { get; private set; }
        /// <inheritdoc cref="WaveFormatEx.nChannels" />
        public int ChannelCount => WaveFormat == null ? 0 : WaveFormat.nChannels;
        /// <inheritdoc cref="WaveFormatEx.nSamplesPerSec" />
        public int SamplesPerSecond => WaveFormat == null ? 0 : WaveFormat.nSamplesPerSec;
        /// <inheritdoc cref="WaveFormatEx.wBitsPerSample" />
        public int BitsPerSample => WaveFormat == null ? 0 : WaveFormat.wBitsPerSample;
        /// <inheritdoc cref="WaveFormatEx.wFormatTag" />
        public short Format => (short)(WaveFormat == null ? 0 : WaveFormat.wFormatTag);
        /// <inheritdoc cref="WaveFormatEx.nAvgBytesPerSec" />
        public int BytesPerSecond => WaveFormat == null ? 0 : WaveFormat.nAvgBytesPerSec;
        /// <inheritdoc cref="WaveFormatEx.nBlockAlign" />
        public int Granularity { get => WaveFormat == null ? 0 : WaveFormat.nBlockAlign; set { if (WaveFormat != null) WaveFormat.nBlockAlign = (short)value; } }
        /// <inheritdoc />
        public byte[] FormatSpecificData => formatSpecificData;

        /// <summary>
        /// Конструктор кодека.
        /// </summary>
        /// <param name="waveFormat">Описание аудио.</param>
        /// <param name="formatSpecificData">Описание формата.</param>
        public WithoutTransformationAudioEncoder(WaveFormatEx waveFormat, byte[] formatSpecificData = null)
        {
            // Stored by reference, so setting Granularity writes nBlockAlign into the caller's
            // WaveFormatEx object.
            WaveFormat = waveFormat;
            if (formatSpecificData != null)
            {
                // Cloned so that later changes to the caller's array do not alter the data this
                // encoder reports.
                this.formatSpecificData = (byte[])formatSpecificData.Clone();
            }
        }
        /// <inheritdoc />
        public int GetMaxEncodedLength(int sourceCount)
        {
            // Nothing is transformed, so the output is never larger than the input.
            return sourceCount;
        }
        /// <inheritdoc />
        public int EncodeBlock(byte[] source, int sourceOffset, int sourceCount, byte[] destination, int destinationOffset)
        {
            // Truncation case: a 4096-byte block written into a 10000-byte destination at offset
            // 8000 has room for only 2000 bytes, so just 2000 are copied and returned.
            if (destination.Length - destinationOffset < sourceCount)
            {
                log.WarnFormat(LogMessages.Log_InsufficientAudioBufferSize,
                    Format,
                    sourceCount,
                    destination.Length - destinationOffset);
                sourceCount = destination.Length - destinationOffset;
            }
            Buffer.BlockCopy(source, sourceOffset, destination, destinationOffset, sourceCount);
            return sourceCount;
        }
        /// <inheritdoc />
        public int Flush(byte[] destination, int destinationOffset)
        {
            // No bytes are held back between blocks, so a flush produces none.
            return 0;
        }
    }
    /// <summary>
    /// Кодек видео без преобразований.
    /// </summary>
    public class WithoutTransformationVideoEncoder : IVideoEncoder
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Length and key flag of one already-encoded frame, queued before that frame's bytes reach
        /// EncodeFrame.
        /// </summary>
        private class FrameDescriptor
        {
            public int Length { get; private set; }
            public bool IsKeyFrame { get; private set; }
            public FrameDescriptor(int length, bool isKeyFrame)
            {
                Length = length;
                IsKeyFrame = isKeyFrame;
            }
        }
        /// <summary>
        /// Shared between AddFrameDescriptor and EncodeFrame, and every access locks on the queue
        /// itself. Descriptors leave in the order they were added.
        /// </summary>
        private Queue<FrameDescriptor> frameDescriptorQueue = new Queue<FrameDescriptor>();
        /// <summary>
        /// Used only to report Codec, to size MaxEncodedSize and in warnings.
        /// </summary>
        private FourCC codec;
        private readonly int width;
        private readonly int height;

        /// <summary>
        /// Конструктор кодека.
        /// </summary>
        /// <param name="width">Ширина кадра.</param>
        /// <param name="height">Высота кадра.</param>
        /// <param name="codec">Способ кодирования.</param>
        public WithoutTransformationVideoEncoder(int width, int height, FourCC codec)
        {
            this.width = width;
            this.height = height;
            this.codec = codec;
        }
        /// <summary>
        /// Добавление описания нового закодированного кадра.
        /// </summary>
        /// <param name="length">Размер нового кадра.</param>
        /// <param name="isKeyFrame">Новый кадр является ключевым ?</param>
        public void AddFrameDescriptor(int length, bool isKeyFrame)
        {
            lock (frameDescriptorQueue)
            {
                frameDescriptorQueue.Enqueue(new FrameDescriptor(length, isKeyFrame));
            }
        }
        private FrameDescriptor DequeueFrameDescriptor()
        {
            lock (frameDescriptorQueue)
            {
                // An empty queue returns null instead of throwing, and EncodeFrame treats null as
                // a zero-length frame.
                if (frameDescriptorQueue.Count > 0)
                {
                    return frameDescriptorQueue.Dequeue();
                }
            }
            return null;
        }

        /// <inheritdoc cref="IVideoEncoder.Codec" />
        public FourCC Codec => codec;
        /// <inheritdoc cref="IVideoEncoder.BitsPerPixel"/>
        public BitsPerPixel BitsPerPixel => BitsPerPixel.Bpp32;
        /// <inheritdoc cref="IVideoEncoder.MaxEncodedSize"/>
        public int MaxEncodedSize
        {
            get
            {
                // Space reserved for one encoded frame. MJPG and JPEG get 2 bytes per pixel, so
                // 1920x1080 gives 4,147,200. Any other codec gets width*height divided by
                // 1.6180339887, so 1920x1080 gives 1,281,555 after the int cast truncates it.
                switch (Codec.ToString())
                {
                    case "MJPG":
                    case "JPEG":
                        return width * height * 2;
                    default:
                        return (int)(width * height / 1.6180339887);
                }
            }
        }
        /// <inheritdoc cref="IVideoEncoder.EncodeFrame(byte[], int, byte[], int, out bool)" path="/*[not(self::exception)]" />
        public int EncodeFrame(byte[] source, int srcOffset, byte[] destination, int destOffset, out bool isKeyFrame)
        {
            int resultSize = 0;
            isKeyFrame = false;
            // Takes the oldest queued descriptor, so the n-th descriptor governs the n-th encoded
            // frame.
            var frameDescriptor = DequeueFrameDescriptor();
            // With no descriptor, the frame is reported as a non-key frame of 0 bytes and nothing
            // is copied.
            if (frameDescriptor != null)
            {
                isKeyFrame = frameDescriptor.IsKeyFrame;
                // The length comes from the descriptor, not from the source array, so each
                // descriptor must match the bytes passed in with it.
                resultSize = frameDescriptor.Length;
                // Same truncation rule as audio. A 50000-byte frame with 30000 bytes free copies
                // and returns 30000, after logging the codec and frame size.
                if (destination.Length - destOffset < resultSize)
                {
                    log.WarnFormat(LogMessages.Log_InsufficientVideoBufferSize,
                        Codec,
                        width,
                        height,
                        resultSize,
                        destination.Length - destOffset);
                    resultSize = destination.Length - destOffset;
                }
                Buffer.BlockCopy(source, srcOffset, destination, destOffset, resultSize);
            }
            return resultSize;
        }
    }
    /// <summary>
    /// Класс расширенных методов.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Добавление видео потока в avi-файл.
        /// </summary>
        /// <param name="writer">Файл записи данных типа .avi.</param>
        /// <param name="width">Ширина кадра.</param>
        /// <param name="height">Высота кадра.</param>
        /// <param name="streamFormat">Формат видео потока.</param>
        /// <returns>Поток записи закодированных кадров.</returns>
        public static IExtAviVideoStream AddEncodedVideoStream(this AviWriter writer, int width, int height, StreamFormat streamFormat)
        {
            // Passes the code returned by ToFOURCC to the int overload.
            return AddEncodedVideoStream(writer, width, height, streamFormat.ToFOURCC());
        }
        /// <summary>
        /// Добавление видео потока в avi-файл.
        /// </summary>
        /// <param name="writer">Файл записи данных типа .avi.</param>
        /// <param name="width">Ширина кадра.</param>
        /// <param name="height">Высота кадра.</param>
        /// <param name="compression">Способ кодирования.</param>
        /// <returns>Поток записи закодированных кадров.</returns>
        public static IExtAviVideoStream AddEncodedVideoStream(this AviWriter writer, int width, int height, int compression)
        {
            // The int is read as the four-character code.
            var encoder = new WithoutTransformationVideoEncoder(width, height, new FourCC((uint)compression));
            // The same encoder goes to both the SharpAvi stream and the wrapper, which lets
            // descriptors queued by the wrapper reach EncodeFrame.
            return new ExtAviVideoStream(writer.AddEncodingVideoStream(encoder, true, width, height), encoder);
        }
        /// <summary>
        /// Добавление аудио потока в avi-файл.
        /// </summary>
        /// <param name="writer">Файл записи данных типа .avi.</param>
        /// <param name="waveFormat">Формат аудио потока.</param>
        /// <param name="formatSpecificData">Описание формата.</param>
        /// <returns>Поток записи закодированных фреймов.</returns>
        public static IExtAviAudioStream AddEncodedAudioStream(this AviWriter writer, WaveFormatEx waveFormat, byte[] formatSpecificData = null)
        {
            var encoder = new WithoutTransformationAudioEncoder(waveFormat, formatSpecificData);
            // Same sharing for audio. The ExtAviAudioStream constructor then sets Scale and Rate
            // from the encoder's wave format.
            return new ExtAviAudioStream(writer.AddEncodingAudioStream(encoder, false), encoder);
        }
    }
}
