using System;
using System.Collections.Generic;
using System.Linq;
using VideoSource;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using log4net;
using Peldatro.AudioVideoFormats;
using DirectShowLib;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using System.Reflection;
using PixelFormat2 = Peldatro.FFmpegWrapper.FFmpeg52.PixelFormat;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Frame read from a recording: stream and format details copied from a FrameStream, plus data
    /// held either in the managed content array or in unmanaged memory at contentPtr.
    /// isByteArrValid tells which of the two holds the current data.
    /// </summary>
    public class RawFrame : BaseFrame
    {
        /// <summary>
        /// A boxed bool used as the lock object. Dispose replaces it with a new boxed true, so a
        /// thread already waiting on the old box does not exclude one locking the new box.
        /// </summary>
        protected object isDisposed = false;
        protected string fileFullName = "";                            //полное имя файла, из которого прочитан кадр
        protected VideoResolution resolution;                           //битрейт, кадровая частота и разрешение видеопотока
        protected StreamFormat audioFormat;                             //формат аудиопотока (G711U, G711A, ADPCM, PCM, NONE)
        protected WaveFormatEx waveFormat = null;                       //информация о формате аудиопотока (битрейт, количество каналов и пр.), если NONE, то WAVEFORMATEX == null
        protected int frame_length_max;
        protected int videoEncodeType;                                  //тип кодирования записи видео
        protected int audioEncodeType;                                  //тип кодирования записи аудио
        protected string ip = "";                                       //IP-камера или видеосервер, к которому подключен канал
        public bool isExtraordinary = false;
        protected int channel = 0;
        protected string deviceName = "";
        protected PixelFormat netPixelFormat;                           //.NET формат цветовой схемы видеокадра
        protected PixelFormat2 ffmpegPixelFormat = PixelFormat2.PIX_FMT_NONE;   //FFmpeg формат цветовой схемы видеокадра

        /// <summary>
        /// SPS, PPS, SEI
        /// </summary>
        protected byte[] videoCodecExtraData;

        /// <summary>
        /// Настроечные байты аудиопотока
        /// </summary>
        protected byte[] audioCodecExtraData;

        /// <summary>
        /// Битрейт аудиопотока
        /// </summary>
        protected uint audioBitrate;

        protected object[] titleData;

        public string FileFullName
        {
            get { return fileFullName; }
            set { fileFullName = value; }
        }
        public short StreamId { get; set; }
        public override bool IsVideo
        {
            get { return Type == FrameType.VideoHead || Type == FrameType.VideoI || Type == FrameType.VideoP || Type == FrameType.VideoB; }
        }
        public override bool IsAudio
        {
            get { return Type == FrameType.Audio || Type == FrameType.PCM; }
        }
        public virtual VideoResolution Resolution
        {
            get { return resolution; }
        }
        public virtual WaveFormatEx WaveFormat
        {
            get { return waveFormat; }
            set { waveFormat = value; }
        }
        public virtual IntPtr Frame_Ptr
        {
            get
            {
                // After disposal this returns IntPtr.Zero, never the old pointer.
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return IntPtr.Zero;
                    return contentPtr;
                }
            }
        }
        public virtual int Frame_Length
        {
            get
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return 0;
                    return length;
                }
            }
        }
        public StreamFormat AudioFormat
        {
            get { return audioFormat; }
            set { audioFormat = value; }
        }
        public int VideoEncodeType
        {
            get { return videoEncodeType; }
        }
        public int AudioEncodeType
        {
            get { return audioEncodeType; }
        }
        public long StreamPosition { get; protected set; }
        public virtual string IP { get { return ip; } }
        public int Channel
        {
            get { return channel; }
        }
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }
        public FFmpeg52.PixelFormat FFmpegPixelFormat
        {
            get
            {
                // An explicitly set FFmpeg format wins. Otherwise it is mapped from the .NET
                // format: the three 32-bit layouts map to RGB32, 24-bit maps to RGB24, and
                // anything else maps to NONE.
                if (ffmpegPixelFormat != PixelFormat2.PIX_FMT_NONE)
                    return ffmpegPixelFormat;
                else
                    switch (netPixelFormat)
                    {
                        case PixelFormat.Format32bppRgb:
                        case PixelFormat.Format32bppPArgb:
                        case PixelFormat.Format32bppArgb:
                            return PixelFormat2.PIX_FMT_RGB32;
                        case PixelFormat.Format24bppRgb:
                            return PixelFormat2.PIX_FMT_RGB24;
                        default:
                            return PixelFormat2.PIX_FMT_NONE;
                    }
            }
        }
        public byte[] VideoCodecExtraData
        {
            get { return videoCodecExtraData; }
            set { videoCodecExtraData = value; }
        }
        public byte[] AudioCodecExtraData
        {
            get { return audioCodecExtraData; }
            set { audioCodecExtraData = value; }
        }
        public uint AudioBitrate
        {
            get { return audioBitrate; }
            set { audioBitrate = value; }
        }
        public object[] TitleData
        {
            get { return titleData; }
            set { titleData = value; }
        }

        public virtual void Fill(byte[] content, FrameStream frameStream, long streamPosition, FrameType frameType, DateTime frameTime, int contentLength = -1, int contentOffset = 0)
        {
            // A contentLength of -1 means the rest of the array from contentOffset. Type and time are
            // set after the base call because that call does not touch them.
            Fill(content, contentLength == -1 ? content.Length - contentOffset : contentLength, frameStream, streamPosition, false, contentOffset);
            this.type = frameType;
            this.frameTime = frameTime;
        }
        /// <summary>
        /// Заполнить кадр данными
        /// </summary>
        /// <param name="content">Данные кадра</param>
        public virtual void Fill(byte[] content, FrameStream frameStream, long streamPosition)
        {
            Fill(content, content.Length, frameStream, streamPosition, false, 0);
        }
        /// <summary>
        /// Заполнить кадр данными
        /// </summary>
        /// <param name="buffer">Буфер с данными кадра</param>
        /// <param name="contentLength">Полная длина контента</param>
        /// <param name="toPtr">Если true, то данные из buffer будут скопированы в память, выделенную через Marshal.AllocHGlobal.
        /// При переборе кадров в Content буфере будут устаревшие данные</param>
        public virtual void Fill(byte[] buffer, int contentLength, FrameStream frameStream, long streamPosition, bool toPtr = false, int contentOffset = 0)
        {
            // Does nothing on a disposed frame, unlike the pointer overload, which throws.
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;

                FillFrameStreamParams(frameStream);

                StreamPosition = streamPosition;
                length = contentLength;

                if (toPtr)
                {
                    //требуется ли увеличение размера буфера кадров contentPtr
                    if (frame_length_max < length)
                    {
                        frame_length_max = length;
                        //освобождение старой памяти
                        if (contentPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(contentPtr);
                            contentPtr = IntPtr.Zero;
                            contentPtrLength = 0;
                        }
                    }
                    if (contentPtr == IntPtr.Zero)
                    {
                        //выделение новой памяти
                        contentPtr = Marshal.AllocHGlobal(frame_length_max);
                        contentPtrLength = frame_length_max;
                    }
                    // Throws if buffer is shorter than contentOffset + length. The managed content
                    // array keeps whatever it held before, so isByteArrValid is cleared.
                    Marshal.Copy(buffer, contentOffset, contentPtr, length);
                    //устаревшие данные в буфере (при переборе кадров в буфере их не будет)
                    isByteArrValid = false;
                }
                else
                {
                    // The array is reused when it is large enough. content.Length may then exceed
                    // length, so length, not the array size, marks the end of the data.
                    if (content == null || content.Length < length)
                        content = new Byte[length];
                    Buffer.BlockCopy(buffer, contentOffset, content, 0, length);
                    isByteArrValid = true;
                }
            }
        }

        /// <summary>
        /// Заполнить видеокадр данными из неуправляемой памяти
        /// </summary>
        public virtual void Fill(IntPtr content_ptr, int content_length, FrameType type, DateTime time, FrameStream frameStream, int full_length = 0)
        {
            // The unlocked check fails fast. The check inside the lock repeats it because Dispose
            // may run between the two.
            if ((bool)isDisposed)
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

                this.Type = type;
                this.frameTime = time;
                // The buffer is sized for full_length when that is larger, so the H.264 filler
                // written after the copied data still fits.
                this.length = Math.Max(content_length, full_length);
                FillFrameStreamParams(frameStream);

                //Требуется ли увеличение размера буфера кадров contentPtr
                if (frame_length_max < length)
                {
                    frame_length_max = length;
                    //Освобождение старой памяти
                    if (contentPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(contentPtr);
                        contentPtr = IntPtr.Zero;
                        contentPtrLength = 0;
                    }
                }
                if (contentPtr == IntPtr.Zero)
                {
                    //Выделение новой памяти
                    contentPtr = Marshal.AllocHGlobal(frame_length_max);
                    contentPtrLength = frame_length_max;
                }

                ToolsClass.memcpy(contentPtr, content_ptr, content_length);
                isByteArrValid = false;

                if (full_length > content_length)
                {
                    switch (VideoFormat)
                    {
                        case StreamFormat.H264:
                            byte[] buffer = new byte[full_length - content_length];
                            //Вернет длину H.264 управляющей информации для соблюдения полной длины кадра без ошибок декодирования
                            int h264FillterLen = Video.FillEmptyFrame(VideoFormat, buffer, buffer.Length) + 1;
                            if (h264FillterLen > 0)
                                Marshal.Copy(buffer, 0, new IntPtr(contentPtr.ToInt64() + content_length), h264FillterLen);

                            break;
                    }
                }

                //Во многих случаях у видеопотоков FFmpeg нет корректных настроечных байтов в AVCodecContext для декодирования, но они находятся в первом нормальном видеокадре H.264-потока
                if (frameStream != null)
                {
                    videoCodecExtraData = frameStream.VideoCodecExtraData;
                    audioCodecExtraData = frameStream.AudioCodecExtraData;
                }
            }
        }

        /// <summary>
        /// Конвертация H.264 Annexb-потока из буфера buffer (начинается с NAL длины I-кадра) в AVC-поток.
        /// Если кадр буфера полный, то функция вернет его длину в атрибуте length.
        /// Если кадр полным не является, то функция докомпануем кадр нулями и вернет его длину в атрибуте length.
        /// </summary>
        /// <param name="full_length">Полная длина кадра, требуется для коррекции ошибки сборки стандарта кодирования H.264 :(</param>
        /// <returns>Длина кадра с учетом его корректировки</returns>
        protected int ConvertToAVCStream(byte[] buffer, int bufferLength, int nalSizeFieldLength, int contentOffset, int full_length)
        {
            // content is written from contentOffset, and the returned value is the end index, not
            // a count. The search still starts at buffer index 0.
            int index = contentOffset;
            int new_start_index, start_index;
            if (bufferLength > 0)
            {
                new_start_index = CollectionExtensions.Find(buffer, h264NextNalStartCode, 0, bufferLength);
                int len = 0;
                while (new_start_index != -1)
                {
                    start_index = new_start_index + h264NextNalStartCode.Length;
                    new_start_index = CollectionExtensions.Find(buffer, h264NextNalStartCode, start_index, bufferLength - start_index);
                    // A NAL ends at the next start code, or at bufferLength for the last one. For
                    // example, start codes at 0 and 20 with a 4-byte code give a first NAL of 20 -
                    // 4 = 16 bytes.
                    len = (new_start_index > -1 ? new_start_index : bufferLength) - start_index;

                    if (len > 0)
                    {
                        // Drops one trailing zero before the next start code. That zero can belong
                        // to a four-byte code whose shorter form is the one being searched for.
                        if (buffer[start_index + len - 1] == 0)
                            len--;

                        if (content == null)
                            content = new byte[index + len + nalSizeFieldLength];
                        else
                            if (index + len + nalSizeFieldLength > content.Length)
                                Array.Resize(ref content, index + len + nalSizeFieldLength);

                        //Запись VCL NAL
                        ByteController.WriteBytes(len, content, ref index, nalSizeFieldLength);
                        Buffer.BlockCopy(buffer, start_index, content, index, len);
                        index += len;
                    }
                }
            }

            //Заполняем пустые VCL NAL, синхронизируем декодер - так как вставляемые данные имеют нулевые индексы в байте type, то однозначно вставляется не SPS и не PPS, а VCL
            int fillLen = full_length - index - nalSizeFieldLength;
            if (fillLen > 0)
            {
                if (content == null)
                    content = new byte[full_length];
                else
                    if (index + 1 + nalSizeFieldLength > content.Length)
                        Array.Resize(ref content, index + 1 + nalSizeFieldLength);

                ByteController.WriteBytes(fillLen, content, ref index, nalSizeFieldLength);
                start_index = index;
                index += fillLen;

                // The resize above reserves only one byte past the prefix. This second resize
                // makes room for the whole zero run.
                if (index > content.Length)
                    Array.Resize(ref content, index);

                for (int i = start_index; i < index; i++)
                    content[i] = 0;
            }

            return index;
        }
        /// <summary>
        /// Конвертация H.264 AVC в Annexb-поток из буфера buffer.
        /// </summary>
        /// <param name="nalSizeFieldLength">Длина в НАЛ-заголовке, определяющая длину VCL-управляющей информации</param>
        /// <param name="sps_pps">Блок заголовков</param>
        protected void ConvertToAnnexB(byte[] buffer, int bufferOffset, int nalSizeFieldLength, byte[] sps_pps)
        {
            // sps_pps must not be null. Its length is read before any check.
            int ebsp_len = sps_pps.Length;
            int buflen = buffer.Length - bufferOffset;
            bool isFirstFrame = true;
            this.length = 0;

            if (nalSizeFieldLength > 0)
            {
                // The first estimate is input size plus one header block. Extra start codes can
                // outgrow it, which the per-NAL resize covers.
                if (frame_length_max < (buflen + ebsp_len))
                {
                    frame_length_max = (buflen + ebsp_len);
                    content = null;
                }
                if (content == null)
                    content = new byte[frame_length_max];

                bool isSPSPPSFrame = true;
                int nal_len;
                int index = bufferOffset;

                // buflen is measured from bufferOffset and index starts at bufferOffset, so the
                // scan runs to the end of the buffer.
                while (index < bufferOffset + buflen)
                {
                    nal_len = (int)ByteController.ReadBytes(buffer, ref index, nalSizeFieldLength);

                    //nal_len <= 0 - конец полезных данных
                    if (nal_len <= 0)
                        break;

                    //защита от отсутствующих данных, которые читаются по кускам из разных буферов
                    if (index + nal_len > buffer.Length)
                        return;

                    // The low 5 bits of the NAL header byte give the NAL type.
                    int nal_type = buffer[index] & 0x1f;
                    //если есть еще запись IDR-кадра, то SPS && PPS тоже записываем в content
                    if (isSPSPPSFrame == true && nal_type == 5 /*IDR_SL*/)
                    {
                        if (ebsp_len > 0)
                        {
                            if (content.Length < (this.length + ebsp_len))
                                Array.Resize(ref content, this.length + ebsp_len);
                            Buffer.BlockCopy(sps_pps, 0, content, this.length, ebsp_len);
                            this.length += sps_pps.Length;

                        }
                        isSPSPPSFrame = false;
                    }
                    else if (!isSPSPPSFrame && nal_type == 1 /*NONIDR_SL*/)
                        isSPSPPSFrame = true;

                    //СТАРТОВЫЙ КОД В НАЧАЛЕ КАЖДОГО NAL
                    if (nal_type > 0 && nal_type < 24)
                    {
                        if (content.Length < (this.length + 4))
                            Array.Resize(ref content, this.length + 4);
                        if (isFirstFrame)
                        {
                            //{0,0,0,1} - заголовок первого NAL MPEG4-AVC
                            content[this.length++] = 0;
                            content[this.length++] = 0;
                            content[this.length++] = 0;
                            content[this.length++] = 0x01;
                            isFirstFrame = false;   //наличие заголовка первого кадра
                        }
                        else
                        {
                            //{0,0,1} - прочие NAL
                            content[this.length++] = 0;
                            content[this.length++] = 0;
                            content[this.length++] = 0x01;
                        }

                        //перевыделяем память, если недостаточно для записи содержимого NAL
                        if (content.Length < (this.length + nal_len))
                            Array.Resize(ref content, this.length + nal_len);

                        Buffer.BlockCopy(buffer, index, content, this.length, nal_len);
                        this.length += nal_len;
                    }

                    index += nal_len;
                }
            }
        }
        /// <summary>
        /// A null stream leaves every stream field unchanged.
        /// </summary>
        protected virtual void FillFrameStreamParams(FrameStream frameStream)
        {
            if (frameStream != null)
            {
                fileFullName = frameStream.FileFullName;
                resolution = frameStream.Resolution;
                videoFormat = frameStream.VideoFormat;
                videoEncodeType = frameStream.VideoEncodeType;

                audioFormat = frameStream.AudioFormat;
                audioEncodeType = frameStream.AudioEncodeType;
                waveFormat = frameStream.WaveFormat;

                ip = frameStream.IP;
                channel = frameStream.Channel;
                deviceName = frameStream.DeviceName;

                StreamPosition = frameStream.StreamPosition;
            }
        }
        /// <summary>
        /// resolution is cloned, while waveFormat and titleData are shared by reference. The data
        /// always lands in destFrame's unmanaged buffer, whichever store this frame used.
        /// </summary>
        public virtual void CopyTo(RawFrame destFrame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;

                destFrame.fileFullName = fileFullName;

                if (resolution != null)
                    destFrame.resolution = (VideoResolution)resolution.Clone();

                destFrame.videoFormat = videoFormat;
                destFrame.audioFormat = audioFormat;
                destFrame.waveFormat = waveFormat;
                destFrame.StreamPosition = StreamPosition;

                destFrame.ip = ip;
                destFrame.Type = Type;
                destFrame.frameTime = FrameTime;
                destFrame.channel = channel;
                destFrame.deviceName = deviceName;
                destFrame.videoEncodeType = VideoEncodeType;
                destFrame.audioEncodeType = AudioEncodeType;
                destFrame.titleData = titleData;
                destFrame.netPixelFormat = netPixelFormat;
                destFrame.ffmpegPixelFormat = ffmpegPixelFormat;

                // On an empty source frame, destFrame keeps its old length and data.
                if (length > 0)
                {
                    destFrame.length = length;

                    //Требуется ли увеличение размера буфера кадров contentPtr
                    if (destFrame.frame_length_max < destFrame.length)
                    {
                        //Освобождение старой памяти
                        if (destFrame.contentPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(destFrame.contentPtr);
                            destFrame.contentPtr = IntPtr.Zero;
                            destFrame.contentPtrLength = 0;
                        }

                        destFrame.frame_length_max = destFrame.length;

                        //Выделение новой памяти
                        destFrame.contentPtr = Marshal.AllocHGlobal(destFrame.frame_length_max);
                        destFrame.contentPtrLength = destFrame.frame_length_max;
                    }
                    if (destFrame.contentPtr == IntPtr.Zero)
                    {
                        destFrame.contentPtr = Marshal.AllocHGlobal(destFrame.frame_length_max);
                        destFrame.contentPtrLength = destFrame.frame_length_max;
                    }
                    // Unmanaged data is used when contentPtr is set and the managed array does
                    // not hold the current data. When neither is set, nothing is copied.
                    if (contentPtr != IntPtr.Zero && !isByteArrValid)
                        ToolsClass.memcpy(destFrame.contentPtr, contentPtr, length);
                    else if (content != null)
                        Marshal.Copy(content, 0, destFrame.contentPtr, length);
                    destFrame.isByteArrValid = false;
                }
            }
        }

        public override object Clone()
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return null;

                RawFrame destFrame = new RawFrame();
                this.CopyTo(destFrame);
                return destFrame;
            }
        }

        protected override void Dispose(bool disposing)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
                // The flag is set under the lock, and base disposal runs outside it, exactly once.
                isDisposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
