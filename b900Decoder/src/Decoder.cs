/*
 * Wraps a native video and audio decoder library through P/Invoke and holds the native decoder
 * handles and one unmanaged output buffer for the life of an instance. One constructor creates an
 * audio decoder and a buffer of a requested size. The other creates a video decoder, sets its
 * output stride and format from the width and format code, and sizes the buffer from width, height
 * and format. DecodeOneVideoFrame and DecodeOneAudioFrame both decode into that same buffer and
 * return its address, so each result is only valid until the next decode or Dispose. Dispose frees
 * the buffer and releases whichever native decoders exist.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using VideoSource;

namespace b900Decoder
{
    public class Decoder : IDisposable
    {
        /// <summary>
        /// Native handles returned by the init calls. Zero means the handle was never created or
        /// has been released, and the instance methods check for zero before using a handle.
        /// </summary>
        private IntPtr ptrVideoDecoder = IntPtr.Zero;
        private IntPtr ptrAudioDecoder = IntPtr.Zero;
        /// <summary>
        /// Unmanaged buffer from Marshal.AllocHGlobal that receives decoded output. Video and audio
        /// decoding share it, and only Dispose frees it.
        /// </summary>
        private IntPtr ptrOutBuffer = IntPtr.Zero;

        private int videoWidth;
        private int outFormat;

        /// <summary>
        /// Incremented before every native video or audio decode call, whether or not the call
        /// succeeds.
        /// </summary>
        private uint decodedFramesCount;

        /// <summary>
        /// The last exception thrown out of DecodeOneVideoFrame and the time it was thrown.
        /// Together they limit repeats of the same exception type to one per minute.
        /// </summary>
        private Exception lastException;
        DateTime lastExceptionTime = DateTime.MinValue;

        #region DLL functions

        /// <summary>
        /// Entry points of the native decoder library. The IntPtr arguments are raw pointers to
        /// encoded input and decoded output memory, which must stay allocated for the whole call.
        /// </summary>
        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr HHVideo_InitDecoder();

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern Int32 HHVideo_ReleaseDecoder([In] IntPtr pDecoder);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern Int32 HHVideo_SelectNewH264([In] IntPtr pDecoder, [In] bool bNewH264);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HHVideo_GetVideoInfo([In] IntPtr pDecoder, [In] IntPtr pEncFrame, [In] Int32 lEncFrameSize,
                                                                        ref HHAV_INFO pAVInfo, ref Peldatro.BSeries.CamSettings.EXT_FRAME_VIDEO pFrameInfo);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HHVideo_SetDecoderMode([In] IntPtr pDecoder, [In] Int32 Out_Stride, [In] Int32 Out_Format);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HHVideo_SetDecoderParam([In] IntPtr pDecoder, [In] bool bQulity, 
                                                               [In] bool bDoDeInterlace, [In] bool bTwoField);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HHVideo_DecodeOneFrame([In] IntPtr pDecoder, [In] IntPtr pEncFrame, [In] Int32 lEncFrameSize,
                                                                 [In] IntPtr pDecBuffer, out Int32 lDecBufSize, [In] IntPtr pAVInfo);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr HHAudio_InitDecoder();

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HHAudio_ReleaseDecoder([In]IntPtr pDecoder);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HHAudio_GetAudioInfo([In] IntPtr pDecoder, [In] IntPtr pEncBuf, [In] int lEncSize,
                                                                  ref HHAV_INFO pAVInfo, ref Peldatro.BSeries.CamSettings.EXT_FRAME_AUDIO pFrameInfo);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HHAudio_DecodeData([In] IntPtr pDecoder, [In] IntPtr pEncBuf, [In] int lEncSize,
                                                                  [Out] IntPtr pDecBuf, out Int32 lDecSize, [In] IntPtr pAVInfo);

        /// <summary>
        /// The next four entry points come from a separate native audio library. Its G.726 decode
        /// and encode calls take no decoder handle.
        /// </summary>
        [DllImport("HHMagicAudioDecoder.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr HH5KDecoder_InitDecoder();

        [DllImport("HHMagicAudioDecoder.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr HH5KDecoder_InitDecoder_G726();

        [DllImport("HHMagicAudioDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HH5KDecoder_DecodeData_G726([In] IntPtr BuffIn,[In] int InNum,[In] IntPtr BuffOut);

        [DllImport("HHMagicAudioDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HH5KDecoder_EncodeData_G726([In] IntPtr BuffIn,[In] int InNum,[In] IntPtr BuffOut);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HH5KDecoder_SetDecoderMode([In] IntPtr pDecoder, [In] int Out_Stride, [In] int Out_Format);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HH5KDecoder_SetDecoderParam([In] IntPtr pDecoder, [In] bool bQuality,
                                                               [In] bool bDoDeInterlace, [In] bool bTwoField);

        [DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
        public static extern int HH5KDecoder_DecodeOneFrame(IntPtr pDecoder, IntPtr Buf_Src, IntPtr buf_Dst, IntPtr pAVInfo);

        /// <summary>
        /// Decodes one G.726 block into a managed array. The native call writes into a fixed
        /// 3072-byte unmanaged scratch buffer, the reported number of bytes is copied out, and the
        /// finally block frees the scratch buffer even if the call throws. A zero result sets
        /// buf_rez to null, so callers must check the return value before using the array. A
        /// nonzero result gives a 3072-byte array whose bytes past decodedLength stay zero.
        /// </summary>
        public static int HH5KDecoder_DecodeData_G726(IntPtr Buf_Src, out byte[] buf_rez, int srcLength)
        {
            int decodedLength = 0;
            IntPtr myOut = IntPtr.Zero;
            try
            {
                myOut = Marshal.AllocHGlobal(3072);      // доп. буфер под рез.

                buf_rez = new byte[3072];

                decodedLength = HH5KDecoder_DecodeData_G726(Buf_Src, srcLength, myOut);
                if (decodedLength != 0)
                {
                    Marshal.Copy(myOut, buf_rez, 0, decodedLength);
                }
                else
                {
                    buf_rez = null;
                }
            }
            finally
            {
                if (myOut != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(myOut);
                }
            }

            return decodedLength;
        }


        /// <summary>
        /// Overload that always turns on the new H.264 mode by passing true. The video constructor
        /// calls the bool entry point directly with false.
        /// </summary>
        public static int HHVideo_SelectNewH264([In] IntPtr pDecoder)
        {
            return Decoder.HHVideo_SelectNewH264(pDecoder, true);
        }

        /// <summary>
        /// Convenience overload that passes IntPtr.Zero as the AV info pointer.
        /// </summary>
        public static int HHVideo_DecodeOneFrame([In] IntPtr pDecoder, [In] IntPtr pEncFrame, [In] Int32 lEncFrameSize,
                                                                [In] IntPtr pDecBuffer, out Int32 lDecBufSize)
        {
            return Decoder.HHVideo_DecodeOneFrame(pDecoder, pEncFrame, lEncFrameSize,
                                                        pDecBuffer, out lDecBufSize, IntPtr.Zero);
        }

        /// <summary>
        /// Convenience overload that passes IntPtr.Zero as the AV info pointer.
        /// </summary>
        public static int HHAudio_DecodeData([In] IntPtr pDecoder, [In] IntPtr pEncBuf, [In] int lEncSize,
                                                               [Out] IntPtr pDecBuf, out Int32 lDecSize)
        {
            return Decoder.HHAudio_DecodeData(pDecoder, pEncBuf, lEncSize, pDecBuf, out lDecSize, IntPtr.Zero);
        }

        #endregion

        /// <summary>
        /// Audio-only constructor. It creates the native audio decoder, wraps any other failure in
        /// AudioDecoderInitException, then allocates the output buffer. An outBufferLength of 0
        /// means the default of 10 * 1024 = 10240 bytes; any other value is passed to AllocHGlobal
        /// as given. No video decoder is created, so DecodeOneVideoFrame on such an instance
        /// returns IntPtr.Zero.
        /// </summary>
        public Decoder(int outBufferLength)
		{
			try
			{
				ptrAudioDecoder = HHAudio_InitDecoder();
				if (ptrAudioDecoder == IntPtr.Zero)
					throw new AudioDecoderInitException();
			
			}
			catch (AudioDecoderInitException ex)
			{throw ex;}
			catch (Exception ex)
			{throw new AudioDecoderInitException(ex);}

			if (outBufferLength == 0)
				outBufferLength = 10 * 1024;

            ptrOutBuffer = Marshal.AllocHGlobal(outBufferLength);
		}

        /// <summary>
        /// Video-only constructor. It creates the native video decoder with the new H.264 mode
        /// turned off, sets the output stride and format, and allocates an output buffer sized from
        /// the frame dimensions. If the H.264 mode call or the mode setting fails, the handle is
        /// released and zeroed before the exception is thrown.
        /// </summary>
        public Decoder(int videoWidth, int videoHeight, int outFormat)
        {
            if (ptrVideoDecoder == IntPtr.Zero)
            {
                this.videoWidth = videoWidth;
                this.outFormat = outFormat;

                try
                {
                    ptrVideoDecoder = HHVideo_InitDecoder();
                    if (ptrVideoDecoder == IntPtr.Zero)
                        throw new VideoDecoderInitException();

                    Decoder.HHVideo_SelectNewH264(ptrVideoDecoder, false);
                }
                catch (VideoDecoderInitException ex)
                { throw ex; }
                catch (Exception ex)
                {
                    if (ptrVideoDecoder != IntPtr.Zero)
                    {
                        Decoder.HHVideo_ReleaseDecoder(ptrVideoDecoder);
                        ptrVideoDecoder = IntPtr.Zero;
                    }
                    throw new VideoDecoderInitException(ex);
                }
                // конвертируем выходной формат
                int out_format = 0;
                // Maps the caller's format code to a per-pixel factor for the stride. For example,
                // width 704 with format 1 gives out_format 3, so the stride is 2112.
                switch (outFormat)
                {
                    case 3:     // yuv сепаратный
                        out_format = 3;
                        break;
                    case 2:     // yuv interleaved
                        out_format = 2;
                        break;
                    case 1:     // rgb
                        out_format = 3;
                        break;
                }

                int res = 0;
                try
                {
                    // The stride is the width times the per-pixel factor chosen above, but the
                    // caller's raw format code is passed as the output format.
                    res = HHVideo_SetDecoderMode(ptrVideoDecoder, this.videoWidth * out_format, this.outFormat);
                }
                catch (Exception ex)
                {
                    Decoder.HHVideo_ReleaseDecoder(ptrVideoDecoder);
                    ptrVideoDecoder = IntPtr.Zero;
                    throw new SetVideoDecoderModeException(ex);
                }
                // A nonzero result means the native decoder rejected the mode. The handle is
                // released so the failed constructor leaves no native decoder behind.
                if (res != 0)
                {
                    Decoder.HHVideo_ReleaseDecoder(ptrVideoDecoder);
                    ptrVideoDecoder = IntPtr.Zero;
                    throw new SetVideoDecoderModeException();
                }
            }

            // Buffer size uses 10, 2 or 3 bytes per pixel for format codes 3, 2 and 1. For
            // example, 704 x 576 with code 1 gives 704 * 576 * 3 = 1216512 bytes. Any other code
            // leaves the length at 0, and out_format above also stays 0, so the stride passed was
            // 0.
            int outBufferLength = 0;
            switch (outFormat)
            {
                case 3:
                    outBufferLength = this.videoWidth * videoHeight * 10;
                    break;
                case 2:
                    outBufferLength = this.videoWidth * videoHeight * 2;
                    break;
                case 1:
                    outBufferLength = this.videoWidth * videoHeight * 3;
                    break;
            }

            if (ptrOutBuffer == IntPtr.Zero)
                ptrOutBuffer = Marshal.AllocHGlobal(outBufferLength);
        }

        /// <summary>
        /// The HandleProcessCorruptedStateExceptions attribute lets the catch below receive access
        /// violations raised inside the native decoder. The method returns the shared buffer's
        /// address, or IntPtr.Zero when a handle or the buffer is missing, when the native call
        /// returns -1 twice, or when a repeated exception is swallowed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public IntPtr DecodeOneVideoFrame(IntPtr ptrData, int frameSize, IntPtr ptrAVInfo)
        {

            if ((ptrVideoDecoder != IntPtr.Zero) && (ptrOutBuffer != IntPtr.Zero))
            {
                #region try
                try
                {
                    Int32 decodeBufferSize = 0;
                    decodedFramesCount++;
                    int res = Decoder.HHVideo_DecodeOneFrame(ptrVideoDecoder, ptrData, frameSize,
                                                      ptrOutBuffer, out decodeBufferSize, ptrAVInfo);
                    if (res == -1)
                    {
                        // Почему-то функция не смогла определиться с lDecBufSize, как надо было.
                        // Выполним запрос повторно.
                        res = Decoder.HHVideo_DecodeOneFrame(ptrVideoDecoder, ptrData, frameSize,
                                                      ptrOutBuffer, out decodeBufferSize, ptrAVInfo);

                    }
                    // Only -1 counts as failure; any other result code returns the buffer.
                    if (res != -1)
                        return ptrOutBuffer;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // ниче не делаем
                }
                catch (Exception ex)
                {
                    // исключение при работе метода DecodeOneFrame может генерировать непосредственно декодер
                    // однако на текущий момент не удалось определить суть возникновения исключения
                    // поэтому обернул его собственным исключением
                    Exception wrapEx = (ex is AccessViolationException ?
                            new Peldatro.BSeries.CamSettings.SDKFunctionCallException("HHVideo_DecodeOneFrame()", "", ex.Message)
					:
						ex);
                
                // Access violations are first replaced by an SDK call exception, so that wrapper's
                // type is the one compared. For example, with two access violations 30 seconds
                // apart, the first is thrown and the second is swallowed. A third, 90 seconds
                // after the first, is thrown again, because a swallowed exception does not update
                // lastExceptionTime.
                if ((lastException == null || lastException.GetType() != wrapEx.GetType()
                || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
                ){
                    lastException = wrapEx;
                    lastExceptionTime = DateTime.Now;

                    // Оборачиваем исключение, повторяющиеся исключения того же типа в течение минуты проглатываются.
                    throw new VideoFrameDecodingException(frameSize, lastException);
                }
                }
                #endregion
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Decodes one audio frame into the shared buffer, and the native call sets
        /// decodeFrameSize. The buffer address is returned whenever the audio handle and the buffer
        /// both exist, whatever the native result is. On a video-only instance it returns
        /// IntPtr.Zero with size 0.
        /// </summary>
        public IntPtr DecodeOneAudioFrame(IntPtr ptrData, int frameSize, IntPtr ptrAVInfo, out int decodeFrameSize)
        {
            decodeFrameSize = 0;
            
            if ((ptrAudioDecoder != IntPtr.Zero) && (ptrOutBuffer != IntPtr.Zero))
            {      
                decodedFramesCount++;
                            Decoder.HHAudio_DecodeData(ptrAudioDecoder, ptrData, frameSize, 
                                                        ptrOutBuffer, out decodeFrameSize, ptrAVInfo);
                            return ptrOutBuffer;
            }

            return IntPtr.Zero;
        }

        #region IDisposable Members

        /// <summary>
        /// Frees the buffer and releases each native decoder that exists. Each handle is zeroed in
        /// finally even if the release throws, so a second Dispose does nothing and the decode
        /// methods return IntPtr.Zero afterwards.
        /// </summary>
        public void Dispose()
        {
            if (ptrOutBuffer != IntPtr.Zero)
            {
                try
                {
                    Marshal.FreeHGlobal(ptrOutBuffer);
                }
                finally
                {
                    ptrOutBuffer = IntPtr.Zero;
                }
            }

            if (ptrVideoDecoder != IntPtr.Zero)
            {
                try
                {
                    Decoder.HHVideo_ReleaseDecoder(ptrVideoDecoder);
                }
                finally
                {
                    ptrVideoDecoder = IntPtr.Zero;
                }
             }

            if (ptrAudioDecoder != IntPtr.Zero)
            {
                try
                {
                    Decoder.HHAudio_ReleaseDecoder(ptrAudioDecoder);
                }
                finally
                {
                    ptrAudioDecoder = IntPtr.Zero;
                }
            }

        }

        #endregion

    }

}
