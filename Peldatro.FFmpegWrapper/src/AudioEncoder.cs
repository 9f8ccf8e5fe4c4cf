/*
 * Encodes PCM audio into compressed frames through an FFmpeg codec context, and separately
 * resamples PCM between channel counts, sample rates and sample formats. AudioEncoder either
 * allocates its own native AVCodecContext or adopts one given by the caller. It edits a managed
 * copy of that context, fills zero fields through CoInitCodecContext, writes the copy back to
 * native memory, and then opens the codec under the process-wide FFmpeg52.CodecLock. Each encode
 * copies input into an unmanaged buffer, calls avcodec_encode_audio and hands back the result from
 * a second unmanaged buffer. The managed copy and the native struct must be synchronised with
 * PtrToStructure/StructureToPtr around every change. AudioResampler reuses one fixed native output
 * buffer for every call, so a returned pointer is only valid until the next call or Dispose.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using log4net;
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;
using static Peldatro.FFmpegWrapper.FFmpeg52;

namespace Peldatro.FFmpegWrapper
{
  public class AudioEncoder : IDisposable
  {
    public static long createdAudioEncoderCounter           = 0;
    public static long disposedAudioEncoderCounter          = 0;

    /// <summary>
    /// Reports StreamFormat.NONE while no native context exists, so it can be read during or after
    /// a failed construction or after Dispose.
    /// </summary>
    public virtual StreamFormat DstFormat  
    {
      get
      {
        if (codecContextPtr == IntPtr.Zero) return StreamFormat.NONE;
        return codecContext.codec_id.ToStreamFormat();
      }
    }

    /// <summary>
    /// This and the following getters read the managed snapshot in codecContext, not native memory,
    /// so they show the values copied at the last PtrToStructure, which after construction is the
    /// state right after avcodec_open.
    /// </summary>
    public CodecID CodecID
    {
      get { return codecContext.codec_id; }
    }

    public int FrameSize
    {
      get { return codecContext.frame_size; }
    }

    public int Channels
    {
      get { return codecContext.channels; }
    }

    public int SampleRate
    {
      get { return codecContext.sample_rate; }
    }

    public AVSampleFormat SampleFormat
    {
      get { return codecContext.sample_fmt; }
    }

    /// <summary>
    /// The setter re-reads the native struct first, so fields FFmpeg changed since the last
    /// snapshot are not overwritten when the whole struct is written back. The delegate is pinned
    /// with a normal GCHandle so it stays reachable while native code holds only its function
    /// pointer. Setting null leaves any earlier handle allocated until Dispose frees it.
    /// </summary>
    public RtpCallback RtpCallback
    {
      get { return codecContext.rtp_callback; /* не атомарно */}
      set
      {
        lock (isDisposed)
        {
          if ((bool)isDisposed) return;
          codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));
          codecContext.rtp_callback = value;
          /* Нужно зафиксировать делегат, чтобы сборщик мусора не уничтожил его вместе с недоступными из управляемого кода указателями на функции. */
          if (value != null)
          {
            if (gchRtpCallback.IsAllocated) gchRtpCallback.Free();
            gchRtpCallback = GCHandle.Alloc(codecContext.rtp_callback, GCHandleType.Normal);
          }
          Marshal.StructureToPtr(codecContext, codecContextPtr, false);
        }
      }
    }

    /// <summary>
    /// The getter copies extradata_size bytes out of the pointer in the managed snapshot and
    /// returns null when there is no data. The setter first frees any block it allocated earlier,
    /// then allocates a new unmanaged block only for a non-empty value. Unlike the RtpCallback
    /// setter, it writes the current snapshot back without re-reading native memory first.
    /// </summary>
    public byte[] CodecExtraData
    {
      get
      {
        if (codecContext.extradata_size > 0 && codecContext.extradata != IntPtr.Zero)
        {
          var data = new byte[codecContext.extradata_size];
          Marshal.Copy(codecContext.extradata, data, 0, codecContext.extradata_size);
          return data;
        }
        return null;
      }
      set
      {
        if (extradataPtr != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(extradataPtr);
          extradataPtr = IntPtr.Zero;
          codecContext.extradata_size = 0;
          if (extradataGch.IsAllocated) extradataGch.Free();
        }
        if (value != null && value.Length > 0)
        {
          codecContext.extradata_size = value.Length;
          /* На этом выделенном участке памяти будет сохранятся указатель, который используется FFmpeg кодеком.
           * Происходящее при его освобождении выделение memset = 0 полностью очищает значение указателя.
           * Что приводит к сбою при обращении через этот указатель.
           * Это происходит в случае использования cmalloc и calloc компилятора для этого участка памяти из FFmpeg.
           * Если использовать память, выделенную управлющим кодом, проблема исчезает.
           */
          extradataPtr = Marshal.AllocHGlobal(codecContext.extradata_size);
          extradataGch = GCHandle.Alloc(extradataPtr);
          Marshal.Copy(value, 0, extradataPtr, codecContext.extradata_size);
          codecContext.extradata = extradataPtr;
        }
        // When value is null or empty, extradataPtr is Zero here, so the context's extradata
        // pointer is cleared together with extradata_size. Dispose relies on this before it frees
        // the context.
        codecContext.extradata = extradataPtr;
        Marshal.StructureToPtr(codecContext, codecContextPtr, true);
      }
    }

    public AVRational CodecTimeBase
    {
      get { return codecContext.time_base; }
    }


    /// <summary>
    /// Current capacity in bytes of samplesPtr. EncodeFrame grows it to the largest input seen, and
    /// it never shrinks.
    /// </summary>
    protected int sampleSize = 1000;

    /// <summary>
    /// Set for a caller-owned context. With this flag set, Dispose neither flushes, closes nor
    /// frees the context.
    /// </summary>
    protected bool isCodecContextExternal = false;
    /// <summary>
    /// Becomes true only after avcodec_open succeeds. It decides whether Dispose calls
    /// avcodec_close.
    /// </summary>
    protected bool isCodecOpen = false;

    protected IntPtr codecContextPtr = IntPtr.Zero;
    protected IntPtr samplesPtr     = IntPtr.Zero;
    protected IntPtr outBufferPtr   = IntPtr.Zero;

    /// <summary>
    /// Fixed size of the native buffer handed to avcodec_encode_audio for the encoded output. The
    /// buffer is never grown.
    /// </summary>
    protected int outBufferLength   = 192000;

    /// <summary>
    /// Managed copy of the native struct at codecContextPtr. Edits take effect for FFmpeg only
    /// after StructureToPtr.
    /// </summary>
    protected AVCodecContext codecContext;

    protected GCHandle gchRtpCallback;

    protected Exception lastException = null;
    protected DateTime lastExceptionTime = DateTime.MinValue;
    protected IntPtr extradataPtr = IntPtr.Zero;
    protected GCHandle extradataGch;

    /// <summary>
    /// A boxed bool that serves both as the disposed flag and as the lock object for RtpCallback,
    /// Reset, EncodeFrame and Dispose.
    /// </summary>
    protected object isDisposed = false;
    
    public AudioEncoder()
    { }

    /// <summary>
    /// sample_fmt is not set here, so it keeps whatever the defaults call left. CoInitCodecContext
    /// replaces it with S16 only for MULAW, ALAW and G726, and only when it is NONE. On any
    /// failure, Dispose releases whatever was already allocated before the exception is wrapped.
    /// </summary>
    public AudioEncoder(CodecID codecId, int bitRate, int sampleRate, int channels)
      : this()
    {
      try
      {
        Init();

        /* Сoздается контекст кодека для последующего открытия. */
        codecContextPtr = avcodec_alloc_context();
        avcodec_get_context_defaults(codecContextPtr);
        codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));

        codecContext.codec_id           = codecId;
        codecContext.codec_type         = AVMediaType.AVMEDIA_TYPE_AUDIO;
        codecContext.sample_rate        = sampleRate;
        codecContext.bit_rate           = bitRate;
        codecContext.channels           = channels;

        CoInitCodecContext(ref codecContext);
      
        Marshal.StructureToPtr(codecContext, codecContextPtr, false);

        OpenCodec(codecId);
      }
      catch (Exception ex)
      {
        Dispose();
        throw new AudioEncoderCreationException(ex);
      }
    }

    /// <summary>
    /// When bitRate is 0, the bit rate is derived from the wave format. For example, 8000 Hz × 16
    /// bits × 1 channel gives 128000. Codec tag, block align and bits per sample are also copied
    /// from the wave format before the codec defaults are filled in.
    /// </summary>
    public AudioEncoder(CodecID codecId, WaveFormatEx waveFormat, int bitRate = 0): this()
    {
      try
      {
        Init();
        codecContextPtr = avcodec_alloc_context();   
        avcodec_get_context_defaults(codecContextPtr);
        codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));

        codecContext.codec_type         = AVMediaType.AVMEDIA_TYPE_AUDIO;
        codecContext.codec_id           = codecId;

        codecContext.codec_tag          = (uint)waveFormat.wFormatTag;
        codecContext.sample_rate        = waveFormat.nSamplesPerSec;
        codecContext.bit_rate           = bitRate > 0 ? bitRate : (codecContext.sample_rate * waveFormat.wBitsPerSample * waveFormat.nChannels);
        codecContext.channels           = waveFormat.nChannels;
        codecContext.block_align        = waveFormat.nBlockAlign; 
        codecContext.bits_per_coded_sample = waveFormat.wBitsPerSample;

        /* Формат сэмпла AV_SAMPLE_FMT_S16 - знаковые 16 бит целые. */
        /* Сэмпл типа AV_SAMPLE_FMT_NONE вызывает деление на 0 при компоновке кадра и аварийное завершение процесса */
        codecContext.sample_fmt         = AVSampleFormat.AV_SAMPLE_FMT_S16;

        CoInitCodecContext(ref codecContext);
        
        Marshal.StructureToPtr(codecContext, codecContextPtr, false);

        OpenCodec(codecId);
      }
      catch (Exception ex)
      {
        Dispose();
        throw new AudioEncoderCreationException(ex);
      }
    }

    /// <summary>
    /// codecContextPtr is still Zero here, so OpenCodec allocates and sets up a default S16 context
    /// itself.
    /// </summary>
    public AudioEncoder(CodecID codecId):this()
    {
      try
      {
        Init();
        OpenCodec(codecId);
      }        
      catch (Exception ex)
      {
        Dispose();
        throw new AudioEncoderCreationException(ex);
      }
    }

    public AudioEncoder(IntPtr codecContextPtr): this()
    {
      /* Будет использоваться внешний контекст. По этой ссылке нельзя сбросить буферы и нельзя освободить память при завершении работы. */
      this.codecContextPtr = codecContextPtr;
      // Set before the try so that the Dispose in the catch block already knows it must not flush
      // or free the caller's context.
      isCodecContextExternal = true;

      try
      {
        Init();
        codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));
        OpenCodec(codecContext.codec_id);
      }        
      catch (Exception ex)
      {
        Dispose();
        throw new AudioEncoderCreationException(ex);
      }
    }

    /// <summary>
    /// Called first by every constructor, so both unmanaged buffers exist before any native call
    /// and Dispose can free them on failure.
    /// </summary>
    private void Init()
    {
      FFmpeg52.Init();

      /* Этот участок памяти используется при копировании из управляемой памяти. sampleSize будет изменяться динамически. */
      samplesPtr = Marshal.AllocHGlobal(sampleSize);
      /* Выходной буфер кодека на 192000 байт, передается в avcodec_encode_audio. */
      outBufferPtr = Marshal.AllocHGlobal(outBufferLength);
    }

    protected void OpenCodec(CodecID codecId)
    {
      // Runs outside the try, so an exception from GetEncoder reaches the constructor without
      // being wrapped in CodecOpeningException.
      IntPtr codecPtr = GetEncoder(codecId);
      try
      {
        if (codecContextPtr == IntPtr.Zero)
        {
          /* При вызове этого метода из другого конструктора это условие не выполняется, т.к. контекст уже создан. */
          codecContextPtr = avcodec_alloc_context();
          avcodec_get_context_defaults(codecContextPtr);
          codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));

          /* Формат сэмпла AV_SAMPLE_FMT_S16 - знаковые 16 бит целые. */
          /* Сэмпл типа AV_SAMPLE_FMT_NONE вызывает деление на 0 при компоновке кадра и аварийное завершение процесса */
          codecContext.codec_type   = AVMediaType.AVMEDIA_TYPE_AUDIO;
          codecContext.codec_id     = codecId;
          codecContext.sample_fmt   = AVSampleFormat.AV_SAMPLE_FMT_S16;

          CoInitCodecContext(ref codecContext);
        
          Marshal.StructureToPtr(codecContext, codecContextPtr, false);
        }      
      
        /* Открытие кодека экслюзивно - возможен только одни раз. Остальные попытки будут ожидать. */
        if (FFmpeg52.CodecLock.WaitOne(FFmpeg52.CodecLockTimeout))
        {
          int res;
          try
          {
            res = avcodec_open(codecContextPtr, codecPtr);
            if (res < 0) throw new CodecOpeningException(codecId.ToString(), res);
            isCodecOpen = true;
            // Re-read after opening so the snapshot carries the values the codec fills in, such as
            // frame_size for FrameSize.
            codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));
          }
          finally
          {
            FFmpeg52.CodecLock.Set();
          }
        }
        else
        {
          // On timeout the context is released here unless it is external, and the pointer is
          // cleared before throwing, so Dispose will not flush or free it again.
          if (!isCodecContextExternal) av_free(codecContextPtr);
          codecContextPtr = IntPtr.Zero;
          throw new OpenCodecTimeoutException(codecId.ToString());
        }
      }
      catch (CodecOpeningException)
      {
        // Rethrown as is, so a failed open keeps its FFmpeg result code and is not wrapped twice.
        throw;
      }
      catch (Exception ex)
      {
        // Every other failure, including OpenCodecTimeoutException, is wrapped with result code 0.
        throw new CodecOpeningException(codecId.ToString(), 0, ex);
      }
    }

    /// <summary>
    /// Инициализация контекста кодека. 
    /// </summary>
    public static void CoInitCodecContext(ref AVCodecContext codecContext)
    {
      /* Для RTP потоков это 90кГц. Для MPEG4-TS (UMP) компрессированных аудиопакета - 90кГц. */
      codecContext.time_base.den= 90000;
      // Every context gets a 1/90000 time base, whatever the codec.
      codecContext.time_base.num = 1;

      CodecID codecID = codecContext.codec_id;
      switch (codecContext.codec_id)
      {
        case CodecID.CODEC_ID_PCM_MULAW:
        case CodecID.CODEC_ID_PCM_ALAW:
        case CodecID.CODEC_ID_ADPCM_G726:
          // avcodec_encode_audio очень прихотлив в отношении контекста. Что не так - молча завершает процесс по access violation. exception не выдает и стека нет.
          // sample rate 8000Hz mono for PCM_MULAW and PCM_ALAW
          codecContext.sample_rate      = codecContext.sample_rate == 0 ? 8000 : codecContext.sample_rate;
          codecContext.channels         = codecContext.channels == 0 ? 1 : codecContext.channels;
          if (codecContext.bits_per_coded_sample == 0)
          {
            // Integer division after sample_rate and channels have been made nonzero above. For
            // example, G726 at 32000 bit/s, 8000 Hz and mono gives 4 bits. With bit_rate 0 it
            // gives 2 bits, and the following step then sets bit_rate to 8000 × 2 × 1 = 16000.
            int g726BitsPerSample = codecContext.bit_rate == 0 ? 2 : (int)(codecContext.bit_rate / codecContext.sample_rate / codecContext.channels);
            // MULAW and ALAW always get 8 bits, so with no bit rate given they end up at 8000 × 8
            // × 1 = 64000.
            codecContext.bits_per_coded_sample = codecContext.codec_id == CodecID.CODEC_ID_ADPCM_G726 ? g726BitsPerSample : 8;
          }
          if (codecContext.bit_rate == 0)
            codecContext.bit_rate       = codecContext.sample_rate * codecContext.bits_per_coded_sample * codecContext.channels;
          /* If not set, it is necessary to set 0x45 for ADPCM_G726 and 6,7 for G711 PCM_ALAW, PCM_MULAW */
          if (codecContext.codec_tag == 0)
          {
            // codecID is the same value as codecContext.codec_id, read before the switch.
            if (codecID == CodecID.CODEC_ID_PCM_ALAW) codecContext.codec_tag = 0x06;
            else if (codecID == CodecID.CODEC_ID_PCM_MULAW) codecContext.codec_tag = 0x07;
            else codecContext.codec_tag = 0x45;
          }
          codecContext.block_align      = codecContext.block_align == 0 ? 1 : codecContext.block_align;
          codecContext.sample_fmt       = codecContext.sample_fmt == AVSampleFormat.AV_SAMPLE_FMT_NONE ? AVSampleFormat.AV_SAMPLE_FMT_S16 : codecContext.sample_fmt;    
          break;
        case CodecID.CODEC_ID_MP2:
        case CodecID.CODEC_ID_MP3:
        case CodecID.CODEC_ID_AAC:
              // Rates below 22050 are raised to 22050 and forced to mono. The default bit rate is
              // 64000 per channel, capped at 128000. For example, stereo with no bit rate gives
              // 128000, and three channels would give 192000, which is then cut to 128000.
              if (codecContext.sample_rate < 22050)
              {
                  codecContext.channels = 1;
                  codecContext.sample_rate = 22050;
              }
              codecContext.bit_rate = codecContext.bit_rate == 0 ? 64000 * codecContext.channels : codecContext.bit_rate;
              if (codecContext.bit_rate > 128000) codecContext.bit_rate = 128000;
              break;
      }     
    }

    /// <summary>
    /// Flushes whenever a context pointer exists, including an external one, and does nothing after
    /// Dispose.
    /// </summary>
    public virtual void Reset()
    {
      lock (isDisposed)
      {
        if ((bool)isDisposed) return;
        if (codecContextPtr != IntPtr.Zero) avcodec_flush_buffers(codecContextPtr);
      }
    }

    public int EncodeFrame(byte[] inBuffer, ref byte[] outBuffer)
    {
      return EncodeFrame(inBuffer, inBuffer.Length, ref outBuffer);
    }

    [HandleProcessCorruptedStateExceptions]
    public virtual int EncodeFrame(byte[] inBuffer, int inBufferLength, ref byte[] outBuffer)
    {
      int encodedFrameLength = 0;            
      lock (isDisposed)
      {
        if ((bool)isDisposed) return 0;

        // Input is copied into samplesPtr, which is reallocated when the input is larger than the
        // current capacity.
        if (inBufferLength > sampleSize)
        {
          if (samplesPtr != IntPtr.Zero)
          {
            Marshal.FreeHGlobal(samplesPtr);
            samplesPtr = IntPtr.Zero;
          }

          sampleSize = inBufferLength;
          samplesPtr = Marshal.AllocHGlobal(sampleSize);
        }

        Marshal.Copy(inBuffer, 0, samplesPtr, inBufferLength);
      
        try
        {
          /* Для всех кодеков, кроме PCM S16, передается половина длины входного буфера в байтах. */
          int samples =   (codecContext.codec_id== CodecID.CODEC_ID_PCM_S16LE ||
                           codecContext.codec_id== CodecID.CODEC_ID_PCM_S16BE) ? inBufferLength : (inBufferLength / 2);

          encodedFrameLength = avcodec_encode_audio(codecContextPtr, outBufferPtr, samples, samplesPtr);
          if (encodedFrameLength > 0)
          {
            if (outBuffer.Length < encodedFrameLength) outBuffer = new byte[encodedFrameLength];
            Marshal.Copy(outBufferPtr, outBuffer, 0, encodedFrameLength);
          }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
          var outEx = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;

          // An error is thrown only if it differs in type from the last reported one or more than
          // a minute has passed since then. Otherwise it is swallowed and the method returns 0.
          // lastExceptionTime changes only when an error is thrown, so a steady stream of the same
          // error surfaces about once a minute.
          if (lastException == null || lastException.GetType() != outEx.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
          {
            lastExceptionTime = DateTime.Now;
            lastException = outEx;
            throw new AudioEncodingException(lastException);
          }        
        }
      }

      return encodedFrameLength;
    }

    [HandleProcessCorruptedStateExceptions]
    public virtual IntPtr EncodeFrame(IntPtr inBufferPtr, int inBufferLength, out int encodedFrameLength)
    {
      encodedFrameLength = 0;
      lock (isDisposed)
      {
        if ((bool)isDisposed) return IntPtr.Zero;

        try
        {
          // As in the byte-array overload, PCM_S16LE and PCM_S16BE are passed the byte count;
          // other codecs get half.
          int samples = (codecContext.codec_id == CodecID.CODEC_ID_PCM_S16LE ||
                         codecContext.codec_id == CodecID.CODEC_ID_PCM_S16BE) ? inBufferLength : (inBufferLength / 2);

          encodedFrameLength = avcodec_encode_audio(codecContextPtr, outBufferPtr, samples, inBufferPtr);
          if (encodedFrameLength > 0) return outBufferPtr;
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
          var outEx = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;

          if (lastException == null || lastException.GetType() != outEx.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
          {
            lastExceptionTime = DateTime.Now;
            lastException = outEx;
            throw new AudioEncodingException(lastException);
          }
        }
      }

      return IntPtr.Zero;
    }

    /// <summary>
    /// Generates an audio frames with silence.
    /// </summary>
    /// <param name="buffer">Buffer to store the frame.</param>
    /// <param name="length">Length of the buffer.</param>
    /// <param name="offset">Offset in the buffer from where to add frame. Default is -1, which means that the frame should be added to the end of the current buffer content.</param>
    /// <returns>Returns index in the buffer from where the remaining data should be provided.</returns>
    public int FillEmptyFrame(byte[] buffer, int length, int offset = -1)
    {
      // The silence format follows the codec id of the current snapshot.
      return Audio.FillEmptyFrame(CodecID.ToStreamFormat(), buffer, length, offset);
    }

    /// <summary>
    /// Высовбождает неуправляемые ресурсы.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    public virtual void Dispose()
    {
      // Checked outside the lock so repeated calls return at once; the flag is set again inside
      // the lock before any resource is released.
      if ((bool)isDisposed) return;

      lock (isDisposed)
      {
        isDisposed = true;

        // Freed for external contexts too, even though such a context may still hold the callback
        // pointer.
        if (gchRtpCallback.IsAllocated) gchRtpCallback.Free();

        if (codecContextPtr != IntPtr.Zero && !isCodecContextExternal)
        {
          try
          {
            /* Освобождение памяти для контекста кодека, выделенной внешним методом требует сброса указателя extradata. */
            CodecExtraData = null;
            // Без этого при удалении кодека по dispose будет AccessViolationException
            avcodec_flush_buffers(codecContextPtr);
            // Re-read after the flush so coded_frame reflects the native state before it is freed.
            codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));
            if (codecContext.coded_frame != IntPtr.Zero) av_freep(codecContext.coded_frame);
            if (isCodecOpen)
            {
              int res = 0;
              // If the lock times out, avcodec_close is skipped but av_free below still runs. A
              // nonzero close result is published, not thrown.
              if (FFmpeg52.CodecLock.WaitOne(FFmpeg52.CodecLockTimeout))
              {
                try
                {
                  res = avcodec_close(codecContextPtr);
                }
                finally
                {
                  FFmpeg52.CodecLock.Set();
                  if (res != 0) ExceptionManager.Publish(new AudioEncoderDisposeException("codecContextPtr", new CloseCodecException(codecContext.codec_id.ToStreamFormat(), res)));
                }
              }
            }
            /* Память контекста выделена в FFmpeg и освобождается через av_free. */
            av_free(codecContextPtr);
          }
          catch (ThreadAbortException)
          {
          }
          catch (Exception ex)
          {
            Exception outEx = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
            // Dispose never throws for native failures. They are published through
            // ExceptionManager, and the pointer is cleared in the finally block anyway.
            ExceptionManager.Publish(new AudioEncoderDisposeException("codecContextPtr", outEx));
          }
          finally
          {
            codecContextPtr = IntPtr.Zero;
          }
        }

        // The two unmanaged buffers are freed even for an external context, because the encoder
        // always allocates them itself in Init.
        if (samplesPtr != IntPtr.Zero)
        {
          try
          {
            Marshal.FreeHGlobal(samplesPtr);
          }
          catch (ThreadAbortException)
          {
          }
          catch (Exception ex)
          {
            ExceptionManager.Publish(new AudioEncoderDisposeException("samplesPtr", ex));
          }
          finally
          {
            samplesPtr = IntPtr.Zero;
          }
        }

        if (outBufferPtr != IntPtr.Zero)
        {
          try
          {
            Marshal.FreeHGlobal(outBufferPtr);
          }
          catch (ThreadAbortException)
          {
          }
          catch (Exception ex)
          {
            ExceptionManager.Publish(new AudioEncoderDisposeException("outBufferPtr", ex));
          }
          finally
          {
            outBufferPtr = IntPtr.Zero;
          }
        }
      }
    }     
  }

  /// <summary>
  /// Converts interleaved PCM through FFmpeg's av_audio_resample API. Each call writes into one
  /// owned 384000-byte native buffer.
  /// </summary>
  public class AudioResampler: IAudioResampler, ICheckDisposable, IDisposable
  {
    public static long createdAudioResamplerCounter = 0;
    public static long disposedAudioResamplerCounter = 0;

    /// <summary>
    /// Becomes true at the start of Dispose, before native resources are released.
    /// </summary>
    public bool IsDisposed { get { return isDisposed; } }
    
    /* Конструкторы ffmpeg AudioResampler заточены на 16 битный звук. */
    public AudioResampler(WaveFormatEx inWaveFormat, WaveFormatEx outWaveFormat): 
      this(inWaveFormat.nChannels, outWaveFormat.nChannels, inWaveFormat.nSamplesPerSec, outWaveFormat.nSamplesPerSec, AVSampleFormat.AV_SAMPLE_FMT_S16, AVSampleFormat.AV_SAMPLE_FMT_S16) { }

    public AudioResampler(int inChannels, int outChannels, int inSamplesPerSec, int outSamplesPerSec) :
      this(inChannels, outChannels, inSamplesPerSec, outSamplesPerSec, AVSampleFormat.AV_SAMPLE_FMT_S16, AVSampleFormat.AV_SAMPLE_FMT_S16) { }

    /// <summary>
    /// av_audio_resample_init takes the output parameters before the input ones. Bits per sample
    /// are stored so ResampleFrame can convert byte lengths to sample counts and back.
    /// </summary>
    public AudioResampler(int inChannels, int outChannels, int inSamplesPerSec, int outSamplesPerSec, AVSampleFormat inSampleFormat, AVSampleFormat outSampleFormat)
    {
      this.inChannels = inChannels;
      this.outChannels = outChannels;
      this.inSamplesPerSec = inSamplesPerSec;
      this.outSamplesPerSec = outSamplesPerSec;
      this.inSampleFormat = inSampleFormat;
      this.outSampleFormat = outSampleFormat;

      // 16 - kHigh in the FIR
      // 10 - log2 of the output polyphase count
      audioResampleContext = av_audio_resample_init(outChannels, inChannels, outSamplesPerSec, inSamplesPerSec, outSampleFormat, inSampleFormat, 16, 10, 0, 0.8);
      inBitsPerSample = av_get_bits_per_sample_format(inSampleFormat);
      outBitsPerSample = av_get_bits_per_sample_format(outSampleFormat);

      bufferPtr = Marshal.AllocHGlobal(384000);
    }

    [HandleProcessCorruptedStateExceptions]
    public IntPtr ResampleFrame(IntPtr inFramePtr, int inFrameLength, out int outFrameLength)
    {
      IntPtr outFramePtr = IntPtr.Zero;
      outFrameLength = 0;

      lock (DisposeLockObject) // потому что бывает AccessViolationException которые трудно обработать другим образом
      {
        if (!isDisposed)
        {
          try
          {
            // Converts the byte length to samples per channel. For example, 640 bytes of S16
            // stereo is 640 × 8 / 16 / 2 = 160.
            var sampleCount = audio_resample(audioResampleContext, bufferPtr, inFramePtr, inFrameLength * 8 / inBitsPerSample / inChannels);
            if (sampleCount > 0)
            {
              /* результат буферизован в объекте класса */
              outFramePtr = bufferPtr;
              // Converts back to bytes. For example, 320 output samples of S16 mono is 320 × 1 ×
              // 16 / 8 = 640 bytes. The returned pointer is bufferPtr, which the next call
              // overwrites.
              outFrameLength = sampleCount * outChannels * outBitsPerSample / 8;
            }
          }
          catch (ThreadAbortException ex)
          {
            throw ex;
          }
          catch (Exception ex)
          {
            // Errors other than thread abort are published and the method returns IntPtr.Zero with
            // length 0.
            ExceptionManager.Publish(new AudioResamplingException((ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex));
          }
        }
      }

      return outFramePtr;
    }

    [HandleProcessCorruptedStateExceptions]
    public void Dispose()
    {
      if (isDisposed) return;

      lock (DisposeLockObject) // потому что бывает AccessViolationException которые трудно обработать другим образом
      {
        isDisposed = true;
      }

      if (audioResampleContext != IntPtr.Zero)
      {
        try
        {
          audio_resample_close(audioResampleContext);
        }
        catch (Exception ex)
        {
          ExceptionManager.Publish(new AudioResamplerDisposeException((ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex));       
        }
        finally
        {
          audioResampleContext = IntPtr.Zero;
        }
      }

      if (bufferPtr != IntPtr.Zero)
      {
        try
        {
          Marshal.FreeHGlobal(bufferPtr);
        }
        catch (Exception ex)
        {
          ExceptionManager.Publish(new AudioResamplerDisposeException(ex));
        }
        finally
        {
          bufferPtr = IntPtr.Zero;
        }
      }
    }

    private int inChannels;
    private int outChannels;
    private int inSamplesPerSec;
    private int outSamplesPerSec;
    private int inBitsPerSample;
    private int outBitsPerSample;
    private AVSampleFormat inSampleFormat;
    private AVSampleFormat outSampleFormat;

    public int SrcChannels => inChannels;
    public int DstChannels => outChannels;
    public int SrcSampleRate => inSamplesPerSec;
    public int DstSampleRate => outSamplesPerSec;
    // FFmpeg52 and FFmpeg57 both carry the sample format values of the loaded FFmpeg.
    public CommonSampleFormat SrcSampleFormat => ((FFmpeg57.AVSampleFormat)inSampleFormat).ToCommonSampleFormat();
    public CommonSampleFormat DstSampleFormat => ((FFmpeg57.AVSampleFormat)outSampleFormat).ToCommonSampleFormat();

    protected bool isDisposed;

    /// <summary>
    /// Public, so outside code can take the same lock that ResampleFrame and Dispose use.
    /// </summary>
    public object DisposeLockObject { get; } = new object();

    private IntPtr audioResampleContext = IntPtr.Zero;
    private IntPtr bufferPtr = IntPtr.Zero;
  }
}
