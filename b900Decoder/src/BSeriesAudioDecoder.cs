/*
 * Decodes encoded audio frames into raw sample bytes by way of a native Decoder. The constructor
 * packs the encode type, bit depth, sample rate and channel count into an HHAV_INFO structure in
 * unmanaged memory, and every DecodeOneAudioFrame call is passed that pointer. The byte-array
 * overload copies its input into a reusable unmanaged buffer and forwards it to the IntPtr
 * overload, which copies the native result into the caller's array. The third overload hands back
 * the native result pointer instead. Each decode path checks IsDisposed both before and after
 * taking DisposeLockObject, so a decoder disposed during the wait is never used.
 */
using System;
using System.Text;
using Peldatro.BSeries.CamSettings;
using VideoSource;
using System.Runtime.InteropServices;
using Peldatro.FFmpegWrapper;
using log4net;
using System.Threading;
using System.Drawing.Imaging;

namespace b900Decoder
{
   public unsafe class BSeriesAudioDecoder: AudioDecoder
    {
       private Decoder nativeDecoder;
       private IntPtr avInfo_ptr = IntPtr.Zero;

       public BSeriesAudioDecoder(int encodeType, int samplesPerSec, int bitsPerSample, int channels)
           : base()
        {
            HHAV_INFO avInfo = new HHAV_INFO();
            avInfo.nAudioEncodeType = (uint)encodeType;
            avInfo.nAudioBits = (uint)bitsPerSample;
            avInfo.nAudioSamples = (uint)samplesPerSec;
            avInfo.nAudioChannels = (uint)channels;

            int avInfoSize = Marshal.SizeOf(avInfo);
            avInfo_ptr = Marshal.AllocHGlobal(avInfoSize);
            Marshal.StructureToPtr(avInfo, avInfo_ptr, true);

            nativeDecoder = new Decoder(0);
        }

       public override int DecodeFrame(byte[] encodeSamples, int encodeSamplesLength, ref byte[] buffer, int encodedDataOffset = 0)
       {
            int decodedLength = 0;

            if (!IsDisposed)
	        {
                lock (DisposeLockObject)
	            {

                    if (!IsDisposed)
                    {
                        // The unmanaged input buffer only grows. For example, after a 320-byte
                        // frame, a 512-byte frame frees it and allocates 512 bytes, and a later
                        // 320-byte frame reuses those 512 bytes.
                        if (encodeSamplesLength > inBufferMaxLength && inBufferPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(inBufferPtr);
                            inBufferPtr = IntPtr.Zero;
                        }

                        if (inBufferPtr == IntPtr.Zero)
                        {
                            inBufferPtr = Marshal.AllocHGlobal(encodeSamplesLength);
                            inBufferMaxLength = encodeSamplesLength;
                        }

                        // Copies encodeSamplesLength bytes starting at encodedDataOffset, so the
                        // array must hold at least offset plus length bytes or Marshal.Copy
                        // throws.
                        Marshal.Copy(encodeSamples, encodedDataOffset, inBufferPtr, encodeSamplesLength);
                        // The IntPtr overload takes DisposeLockObject again on the same thread;
                        // Monitor locks are re-entrant, so this does not deadlock.
                        decodedLength = this.DecodeFrame(inBufferPtr, encodeSamplesLength, ref buffer);
                    }
                }
	        }

            return decodedLength;
       }

       public override int DecodeFrame(IntPtr inBufferPtr, int encodedSamplesLength, ref byte[] buffer)
       {
            int outBufferLength = 0;

            try
            {
                Monitor.Enter(DisposeLockObject);
                if (!IsDisposed)
                {
                    try
                    {
                        IntPtr audioData = nativeDecoder.DecodeOneAudioFrame(inBufferPtr, encodedSamplesLength, avInfo_ptr, out outBufferLength);

                        if (audioData != IntPtr.Zero && outBufferLength > 0)
                        {
                            // The array is replaced only when it is too small and is otherwise
                            // reused, so the returned count, not buffer.Length, says how many
                            // bytes are valid.
                            if (outBufferLength > buffer.Length)
                            {
                                buffer = new byte[outBufferLength];
                            }

                            Marshal.Copy(audioData, buffer, 0, outBufferLength);
                        }
                    }
                    catch
                    {
                        // Any exception from the native call is swallowed, and the caller sees 0
                        // bytes, the same result as a frame that produced no audio.
                        outBufferLength = 0;
                    }
                }
            }
            finally
            {
                // The finally block releases the lock even when the disposed check or the copy
                // fails.
                Monitor.Exit(DisposeLockObject);
            }

            return outBufferLength;
        }

       /// <summary>
       /// Returns the native decoder's output pointer without copying it. A zero pointer and a zero
       /// length mean the decoder was disposed or the native call threw.
       /// </summary>
       public override IntPtr DecodeFrame(IntPtr inBufferPtr, int encodedSamplesLength, out int outBufferLength)
       {
           outBufferLength = 0;
           IntPtr decodedAudioFramePtr = IntPtr.Zero;

            if (!IsDisposed)
	        {
                lock (DisposeLockObject)
	            {

                    if (!IsDisposed)
                    {
                        try
                        {
                            decodedAudioFramePtr = nativeDecoder.DecodeOneAudioFrame(inBufferPtr, encodedSamplesLength, avInfo_ptr, out outBufferLength);
                        }
                        catch
                        {
                            outBufferLength = 0;
                        }
                    }
                }
	        }

           return decodedAudioFramePtr;
        }

       /// <summary>
       /// The decoder and the HHAV_INFO memory are released in separate guarded blocks, so a
       /// failure in the first still frees the second. Nulling both fields makes a repeated Dispose
       /// do nothing.
       /// </summary>
       protected override void Dispose(bool disposing)
       {
           base.Dispose(disposing);

           if (nativeDecoder != null)
           {
               try
               {
                   nativeDecoder.Dispose();
               }
               catch
               {
               }
               finally
               {
                   nativeDecoder = null;
               }
           }

           if (avInfo_ptr != IntPtr.Zero)
           {
               try
               {
                   Marshal.FreeHGlobal(avInfo_ptr);
               }
               catch
               {
               }
               finally
               {
                   avInfo_ptr = IntPtr.Zero;
               }
           }
        }
    }
}
