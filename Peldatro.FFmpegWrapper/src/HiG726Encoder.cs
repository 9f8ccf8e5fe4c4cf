using System;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Энкодер HiSilicon для G.726.
    /// </summary>
    public class HiG726Encoder : BaseAudioEncoder
    {
        private HiAudioCodecWrapper.G726State state = new HiAudioCodecWrapper.G726State();
        private byte[] tmpBuffer = new byte[304];
        private GCHandle tmpBufferHandle;

        /// <summary>
        /// Выходной формат.
        /// </summary>
        public override StreamFormat DstFormat { get; }

        /// <summary>
        /// Размер фрейма (не фиксирован).
        /// </summary>
        public override int FrameSize => 0;

        /// <summary>
        /// Число аудиоканалов.
        /// </summary>
        public override int Channels => 1;

        /// <summary>
        /// Sample-rate.
        /// </summary>
        public override int SampleRate => 8000;

        /// <summary>
        /// Число бит на сэмпл.
        /// </summary>
        public override int BitsPerSample => this.Bitrate / this.SampleRate;

        /// <summary>
        /// Битрейт.
        /// </summary>
        public override int Bitrate { get; }

        /// <summary>
        /// Битность сэмпла входного контента.
        /// </summary>
        public override CommonSampleFormat SrcSampleFormat => CommonSampleFormat.AV_SAMPLE_FMT_S16;

        /// <summary>
        /// Необходимо ли сохранять служебные байты (вроде заголовков) после энкодинга.
        /// </summary>
        public bool KeepHiSiliconHeaders { get; }

        /// <summary>
        /// Кодирует фрейм.
        /// Выходной буфер создаётся, если не задан, и расширяется, если его размера не хватает для результата.
        /// </summary>
        /// <param name="inBuffer">Буфер входных данных.</param>
        /// <param name="inBufferLength">Длинна входных данных в буфере.</param>
        /// <param name="outBuffer">Буфер выходных данных.</param>
        /// <returns>Длинна выходных данных в буфере.</returns>
        public override int EncodeFrame(byte[] inBuffer, int inBufferLength, ref byte[] outBuffer)
        {
            if (inBuffer == null)
                throw new ArgumentNullException(nameof(inBuffer));

            if (!inBufferLength.In(160, 320, 480, 640, 800, 960))
                throw new ArgumentInvalidException(nameof(inBufferLength));

            if (inBuffer.Length < inBufferLength)
                throw new NotEnoughBufferDataException(inBuffer.Length, inBufferLength);

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                GCHandle inBufferHandle = GCHandle.Alloc(inBuffer, GCHandleType.Pinned);
                try
                {
                    if (HiAudioCodecWrapper.EncodeFrame(this.state, inBufferHandle.AddrOfPinnedObject(), this.tmpBufferHandle.AddrOfPinnedObject(), (short)(inBufferLength >> 1)) != 0)
                        throw new AudioEncodingException();
                }
                finally
                {
                    inBufferHandle.Free();
                }

                //в возвращаемых данных первые 4 байта - служебный заголовок HiSilicon, по умолчанию отдаём только закодированные данные
                int returningBufferLength = this.tmpBuffer[2] << 1; //эквивалентно умножению на два
                int headerOffset = 4;

                //если необходимо сохранить заголовок:
                if (this.KeepHiSiliconHeaders)
                {
                    returningBufferLength += 4;
                    headerOffset = 0;
                }

                //а теперь, если необходимо, переинициализируем выходной буфер и копируем туда результат
                if (outBuffer == null)
                    outBuffer = new byte[returningBufferLength];
                else if (outBuffer.Length < returningBufferLength)
                    Array.Resize(ref outBuffer, returningBufferLength);

                Buffer.BlockCopy(this.tmpBuffer, headerOffset, outBuffer, 0, returningBufferLength);

                return returningBufferLength;
            }
        }

        /// <summary>
        /// Кодирует фрейм.
        /// Возвращает указатель на результат во внутреннем буфере энкодера; данные действительны до следующего вызова.
        /// </summary>
        /// <param name="inBufferPtr">Входной буфер.</param>
        /// <param name="inBufferLength">Длинна входных данных.</param>
        /// <param name="encodedFrameLength">Длинна закодированных данных.</param>
        /// <returns>Указатель на результат кодирования фрейма.</returns>
        public override IntPtr EncodeFrame(IntPtr inBufferPtr, int inBufferLength, out int encodedFrameLength)
        {
            if (inBufferPtr == IntPtr.Zero)
                throw new ArgumentNullException("inBufferPtr");

            if (!inBufferLength.In(160, 320, 480, 640, 800, 960))
                throw new ArgumentInvalidException(nameof(inBufferLength));

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                encodedFrameLength = 0;
                
                IntPtr outBufferPtr = this.tmpBufferHandle.AddrOfPinnedObject();
                if (HiAudioCodecWrapper.EncodeFrame(this.state, inBufferPtr, outBufferPtr, (short)(inBufferLength >> 1)) != 0)
                    throw new AudioEncodingException();

                /*Описанные ниже строки аналогичны варианту с использованием выходного буфера, поэтому комментарии см. только в нём*/
                int returningBufferLength = this.tmpBuffer[2] << 1;
                int headerOffset = 4;

                if (this.KeepHiSiliconHeaders)
                {
                    returningBufferLength += 4;
                    headerOffset = 0;
                }

                encodedFrameLength = returningBufferLength;

                //указатель смещается относительно начала выходного буфера так, чтобы указывать на начало возвращаемых данных
                return outBufferPtr + headerOffset;
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.tmpBufferHandle.Free();

            if (disposing)
            {
                this.tmpBuffer = null;
                this.state = null;
            }

            base.Dispose(disposing);
        }

        #region Constructors
        // ---------------------------------------------------------------
        public HiG726Encoder(StreamFormat dstFormat, int bitrate, bool keepHiSiliconHeaders = false)
        {
            HiAudioCodecWrapper.CodecType codecType = dstFormat switch
                {
                    StreamFormat.HiSiliconG726 => bitrate switch 
                        {
                            16000 => HiAudioCodecWrapper.CodecType.MEDIA_G726_16KBPS,
                            24000 => HiAudioCodecWrapper.CodecType.MEDIA_G726_24KBPS,
                            32000 => HiAudioCodecWrapper.CodecType.MEDIA_G726_32KBPS,
                            40000 => HiAudioCodecWrapper.CodecType.MEDIA_G726_40KBPS,
                            _ => throw new ArgumentInvalidException("bitrate")
                        },

                    StreamFormat.G726 => bitrate switch 
                        {
                            16000 => HiAudioCodecWrapper.CodecType.G726_16KBPS,
                            24000 => HiAudioCodecWrapper.CodecType.G726_24KBPS,
                            32000 => HiAudioCodecWrapper.CodecType.G726_32KBPS,
                            40000 => HiAudioCodecWrapper.CodecType.G726_40KBPS,
                            _ => throw new ArgumentInvalidException("bitrate")
                        },

                    _ => throw new ArgumentInvalidException("dstFormat"),
                };

            this.DstFormat = dstFormat;
            this.Bitrate = bitrate;
            this.KeepHiSiliconHeaders = keepHiSiliconHeaders;

            if (HiAudioCodecWrapper.EncReset(this.state, codecType) != 0)
                throw new AudioEncoderCreationException();

            this.tmpBufferHandle = GCHandle.Alloc(this.tmpBuffer, GCHandleType.Pinned);
        }

        // ---------------------------------------------------------------
        #endregion Constructors
    }
}
