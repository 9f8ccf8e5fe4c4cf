/*
 * Estimates how many decoded audio frames a stream of encoded samples will produce, without
 * decoding anything. SimulateResample turns a sample count into a byte count. PCM and G722 use 2
 * bytes per sample, and every other input format gives 0. When the channel count or sample rate
 * changes, it passes a zero-filled buffer of that size through a real resampler to learn the
 * output size. SimulateConvert adds that output to ResampledBufferSize and counts the whole frames
 * of decodedFrameSize it holds. Bytes left over carry into the next call. The zero buffers are
 * cached by size and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
    public class AudioConverterEmulator : CheckDisposable
    {
        public int ResampledBufferSize { get; private set; }

        private readonly StreamFormat inAudioFormat;

        private IAudioResampler resampler = null;
        private Dictionary<int, IntPtr> silenceBuffers = new Dictionary<int, IntPtr>();
        private readonly int decodedFrameSize;
        private bool firstСodingPhenomenonApplied = false;


        public AudioConverterEmulator(PrepareAudioPipe pipe)
        {
            this.ResampledBufferSize = 0;
            this.inAudioFormat = pipe.PipeParameters.inStreamFormat;

            // A resampler is built only when the channel count or the rate differs. Otherwise
            // SimulateResample passes the byte count through unchanged.
            if (pipe.PipeParameters.inChannels != pipe.PipeParameters.outChannels || pipe.PipeParameters.inSamplesPerSec != pipe.PipeParameters.outSamplesPerSec)
            {
                this.resampler = CodecFactory.CreateAudioResampler(new AudioResamplerParams(pipe.PipeParameters, CommonSampleFormat.S16P, CommonSampleFormat.S16P));
            }

            // G726 uses a fixed 2048 bytes per frame. Other formats compute samples × bytes per
            // sample × channels; for example, 1024 samples × 16 / 8 × 2 channels gives 4096 bytes.
            this.decodedFrameSize = pipe.PipeParameters.outStreamFormat == StreamFormat.G726 ?
                2048 :
                pipe.EncoderSamplesPerFrame * pipe.EncoderBitsPerSample / 8 * pipe.PipeParameters.outChannels;
        }


        public int SimulateConvert(int encodedSamplesCount)
        {
            this.ResampledBufferSize += this.SimulateResample(encodedSamplesCount);

            // This runs at most once per instance, and only after the buffer holds strictly more
            // than one frame. Example: with a 4096-byte frame and 5000 bytes buffered, 904 bytes
            // remain, the flag is set, and the loop below counts 0 frames.
            if (this.decodedFrameSize < this.ResampledBufferSize && !this.firstСodingPhenomenonApplied)
            {
                this.ResampledBufferSize -= this.decodedFrameSize; // Первый же полученный после подключения фрейм почему-то всегда игнорируется декодером при вызове avcodec_decode_audio4
                this.firstСodingPhenomenonApplied = true;
            }

            int result = 0;
            // Example: with 9000 bytes buffered and a 4096-byte frame, the result is 2 and 808
            // bytes carry over to the next call.
            while (this.ResampledBufferSize >= this.decodedFrameSize)
            {
                this.ResampledBufferSize -= this.decodedFrameSize;
                result++;
            }

            return result;
        }

        public int SimulateResample(int encodedSamplesCount)
        {
            int inDataSize = 0;
            int outDataSize = 0;

            switch (this.inAudioFormat)
            {
                case StreamFormat.PCM:
                case StreamFormat.G722:
                    // Shifting left by one doubles the count, so each sample is taken as 2 bytes.
                    // Formats not listed keep inDataSize at 0, and the method returns 0.
                    inDataSize = encodedSamplesCount << 1;
                    break;
            }

            if (inDataSize > 0)
            {

                try
                {
                    if (this.resampler != null)
                    {
                        // One zeroed buffer is kept for each distinct byte size. Its content is
                        // only silence, so it is reused as it is on later calls.
                        if (!this.silenceBuffers.ContainsKey(inDataSize))
                        {
                            this.silenceBuffers[inDataSize] = Marshal.AllocHGlobal(inDataSize);
                            ToolsClass.memset(this.silenceBuffers[inDataSize], 0, inDataSize);
                        }
                        this.resampler.ResampleFrame(this.silenceBuffers[inDataSize], inDataSize, out outDataSize);
                    }
                    else
                    {
                        outDataSize = inDataSize;
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    //nothing
                }
                catch (Exception e)
                {
                    // Any other failure is wrapped. A ThreadAbortException is swallowed above, so
                    // outDataSize is returned as it stood.
                    throw new SimulateAudioResamplingException(e);
                }
            }

            return outDataSize;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (this.resampler != null)
                {
                    try
                    {
                        this.resampler?.Dispose();
                    }
                    catch
                    {
                    }
                }
                // Each cached buffer is freed in its own try block, so one failure does not stop
                // the others. This happens only when disposing is true.
                foreach (int size in this.silenceBuffers.Keys)
                {
                    try
                    {
                        Marshal.FreeHGlobal(this.silenceBuffers[size]);
                    }
                    catch
                    {
                    }
                }
            }

            this.resampler = null;
        }
    }

}
