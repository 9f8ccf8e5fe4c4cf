/*
 * Holds one media frame, audio or video, together with the stream details it came from. The Fill
 * overloads copy the payload either into a managed array or into an unmanaged block from
 * Marshal.AllocHGlobal, and pull format, source and codec details from a FrameStream through
 * FillFrameStreamParams. The unmanaged block is reused between fills and reallocated only when a
 * longer frame arrives. CopyTo and Clone copy the details and payload into another frame's
 * unmanaged block. Dispose sets a boxed flag that the payload members read under a lock before
 * touching the buffers.
 */
using System;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.RecordFileStreamBase {
    public class RawFrame : BaseFrame {
        // признак того, что кадр экстраординарный 
        public bool isExtraordinary = false;
        /// <summary>
        /// Boxed bool that serves both as the disposed flag and as the lock object for payload
        /// access; readers cast it back to bool.
        /// </summary>
        protected object isDisposed = false;
        protected String fileFullName = "";

        /// <summary>
        /// Set from the FrameStream during a fill, or given as a deep copy by CopyTo.
        /// </summary>
        protected VideoResolution resolution;

        protected WaveFormatEx waveFormat;

        public String FileFullName {
            get { return fileFullName; }
            set { fileFullName = value; }
        }

        /// <summary>
        /// Size of the unmanaged block now allocated. It only grows: a 6000-byte frame after a
        /// 4000-byte one frees the block and allocates 6000 bytes, and a later 3000-byte frame
        /// reuses that 6000-byte block.
        /// </summary>
        protected int frame_length_max = 0;

        public short StreamId { get; set; }

        protected int videoEncodeType;
        protected int audioEncodeType;
        protected String ip = "";
        protected int channel;
        protected String deviceName = "";
        protected CommonPixelFormat pixelFormat = CommonPixelFormat.UNKNOWN;
        protected System.Drawing.Imaging.PixelFormat netPixelFormat = System.Drawing.Imaging.PixelFormat.Undefined;
        protected byte[] videoCodecExtraData = null;
        protected byte[] audioCodecExtraData = null;
        protected uint audioBitrate = 0;
        protected object[] titleData = null;

        /// <summary>
        /// Every video frame type and JPEG count as video; all other types, including Audio, do
        /// not.
        /// </summary>
        public override bool IsVideo
        {
            get
            {
                switch (Type)
                {
                    case FrameType.VideoI:
                    case FrameType.VideoP:
                    case FrameType.VideoB:
                    case FrameType.VideoS:
                    case FrameType.JPEG:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public override bool IsAudio
        {
            get
            {
                switch (Type)
                {
                    case FrameType.Audio:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public virtual VideoResolution Resolution
        {
            get
            {
                return resolution;
            }
        }

        public virtual WaveFormatEx WaveFormat
        {
            get { return waveFormat; }
            set { waveFormat = value; } 
        }

        /// <summary>
        /// Returns contentPtr without checking isByteArrValid, so after the managed-array Fill path
        /// the current payload is in the content array, not at this pointer.
        /// </summary>
        public virtual IntPtr Frame_Ptr
        {
            get
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed == true)
                        return IntPtr.Zero;
                    else
                        return contentPtr;
                }
            }
        }

        /// <summary>
        /// Возвращает длину кадра в байтах
        /// </summary>
        public virtual int Frame_Length
        {
            // After Dispose this is 0. After the IntPtr Fill it includes any padding requested
            // through full_length.
            get
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed == true)
                        return 0;
                    else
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
            get {
                return videoEncodeType;
            }
            
        }

        public int AudioEncodeType
        {
            get {
                return audioEncodeType;
                }
        }

        public virtual string IP
        {
            get {
                return ip;
            }
        }

        public int Channel
        {
            get { return channel; }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public long StreamPosition { get; protected set; }
        /// <summary>
        /// An explicitly stored pixelFormat wins. Otherwise the System.Drawing format is mapped:
        /// for example Format32bppPArgb gives BGRA32 and Format24bppRgb gives RGB24, while any
        /// other format gives UNKNOWN.
        /// </summary>
        public CommonPixelFormat PixelFormat
        {
            get
            {
                if (pixelFormat != CommonPixelFormat.UNKNOWN)
                    return pixelFormat;
                switch (this.netPixelFormat)
                {
                    case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                    case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
                    case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        return CommonPixelFormat.BGRA32;
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        return CommonPixelFormat.RGB24;
                    default:
                        return CommonPixelFormat.UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Дополнительные видео параметры кодека, если они есть
        /// </summary>
        public byte[] VideoCodecExtraData
        {
            get { return videoCodecExtraData; }
            set { videoCodecExtraData = value; }
        }

        /// <summary>
        /// Дополнительные аудио параметры кодека, если они есть
        /// </summary>
        public byte[] AudioCodecExtraData
        {
            get { return audioCodecExtraData; }
            set { audioCodecExtraData = value; }
        }

        /// <summary>
        /// Битрейт аудио
        /// </summary>
        public uint AudioBitrate
        {
            get { return audioBitrate; }
            set { audioBitrate = value; }
        }
        /// <summary>
        /// Дополнительные данные, задаются пользователем (например, текст титра из архива)
        /// </summary>
        public object[] TitleData
        {
            get
            {
                return titleData;
            }
            set
            {
                titleData = value;
            }
        }

        /// <summary>
        /// По возможности не следует пользоваться этим методом, т.к. происходит полное копирование буфера
        /// </summary>
        /// <param name="content">содержимое заполняемого кадра</param>
        public virtual void Fill(byte[] content, FrameStream frameStream, long streamPosition, FrameType frameType, DateTime frameTime, int contentLength = -1, int contentOffset = 0, uint timestamp = 0)
        {
            // A contentLength of -1 means "to the end of the array": a 100-byte array with offset
            // 10 copies 90 bytes. The inner overload never sets type, time or timestamp, so they
            // are assigned here after the copy.
            Fill(content, contentLength == -1 ? content.Length - contentOffset : contentLength, frameStream, streamPosition, false, contentOffset);
            type = frameType;
            this.frameTime = frameTime;
            timeStamp = timestamp;
        }

        public virtual void Fill(byte[] content, FrameStream frameStream, long streamPosition)
        {
            // Copies the whole array into the managed buffer, starting at offset 0.
            Fill(content, content.Length, frameStream, streamPosition);
        }

        /// <summary>
        /// По возможности не следует пользоваться этим методом, т.к. происходит полное копирование буфера
        /// </summary>
        public virtual void Fill(byte[] buffer, int contentLength, FrameStream frameStream, long streamPosition, bool toPtr = false, int contentOffset = 0)
        {
            // A fill on a disposed frame is silently ignored here, while the IntPtr overload
            // throws.
            lock (isDisposed)
            {
                if ((bool)isDisposed == true)
                    return;

                FillFrameStreamParams(frameStream);

                // Assigned after FillFrameStreamParams because that method also writes
                // StreamPosition from the stream; this order lets the explicit argument win.
                this.StreamPosition = streamPosition;
                this.length = contentLength;

                if (toPtr == true)
                {
                    // Same grow-only rule as the IntPtr overload: the old block is freed only when
                    // the new length exceeds the largest size seen.
                    if (frame_length_max < this.length)
                    {
                        frame_length_max = this.length;

                        if (contentPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(contentPtr);
                            contentPtr = IntPtr.Zero;
                            contentPtrLength = 0;
                        }
                    }

                    if (contentPtr == IntPtr.Zero)
                    {
                        contentPtr = Marshal.AllocHGlobal(frame_length_max);
                        contentPtrLength = frame_length_max;
                    }

                    Marshal.Copy(buffer, contentOffset, contentPtr, this.length);
                    // Marks the unmanaged block, not the content array, as the current payload;
                    // CopyTo reads this flag to pick its source.
                    this.isByteArrValid = false;
                }
                else
                {
                    // An existing array that is large enough is kept. A 100-byte array holding a
                    // 60-byte frame keeps its old tail bytes, so length, not content.Length, marks
                    // the valid part.
                    if (content == null || content.Length < this.length)
                    {
                        content = new byte[this.length];
                    }

                    Buffer.BlockCopy(buffer, contentOffset, content , 0, this.length);
                    this.isByteArrValid = true;
                }
            }
        }

        public virtual void Fill(IntPtr content_ptr, int content_length, FrameType type,
            DateTime time, FrameStream frameStream, int full_length = 0)
        {
            // Checked once before locking so a disposed frame throws at once, and again inside the
            // lock because Dispose may run in between.
            if ((bool)isDisposed == true)
                throw new ObjectDisposedException(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name);

            lock (isDisposed)
            {
                if ((bool)isDisposed == true)
                    throw new ObjectDisposedException(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name);

                this.Type = type;
                this.frameTime = time;
                // The buffer is sized for the larger value. With content_length 900 and
                // full_length 1000, length is 1000 and the last 100 bytes are left for padding.
                this.length = Math.Max(content_length, full_length); // чтоб не заводить новый тип, ставим то, чему равно full_length

                // Runs after Type and frameTime are set, but it never writes them, so the order
                // does not matter for those two fields.
                FillFrameStreamParams(frameStream);

                if (frame_length_max < this.length)
                {
                    frame_length_max = this.length;

                    if (contentPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(contentPtr);
                        contentPtr = IntPtr.Zero;
                        contentPtrLength = 0;
                    }
                }

                if (contentPtr == IntPtr.Zero)
                {
                    contentPtr = Marshal.AllocHGlobal(frame_length_max);
                    contentPtrLength = frame_length_max;
                }


                // Only content_length bytes are copied. When no padding is written below, bytes
                // past that point in the block keep whatever they held before.
                ToolsClass.memcpy(contentPtr, content_ptr, content_length);
                this.isByteArrValid = false;
                if (full_length > content_length)
                {
                    // завершаем кадр данными mpeg4 завершающего кадр 
                    // (это нужно сделать после копирования данных чтобы не повреждать старые данные)
                    if (VideoFormat == StreamFormat.MPEG4)
                    {
                        var extraData = new byte[full_length - content_length];
                        // FillEmptyFrame fills extraData, and its result plus one is the number of
                        // bytes copied right after the payload. Nothing is copied unless that
                        // count is positive.
                        int add_data = Video.FillEmptyFrame(VideoFormat, extraData, extraData.Length) + 1;
                        if (add_data > 0)
                            Marshal.Copy(extraData, 0, contentPtr + content_length, add_data);
                    }
                }
            }
        }

        /// <summary>
        /// A null stream leaves all earlier stream details unchanged. The codec extra data arrays
        /// are taken by reference, so the frame and the stream share the same arrays.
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
                videoCodecExtraData = frameStream.VideoCodecExtraData;
                audioCodecExtraData = frameStream.AudioCodecExtraData;
            }
        }

        /// <summary>
        /// Копирует содержимое кадра
        /// </summary>
        /// <param name="destFrame">Назначение</param>
        public virtual void CopyTo(RawFrame destFrame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed == true)
                    return;

                // The destination is changed without taking its own lock; only this frame's lock
                // is held.
                destFrame.fileFullName = this.fileFullName;
                if (this.resolution != null)
                {
                    // Resolution is cloned, but titleData is assigned by reference, so both frames
                    // share one array.
                    destFrame.resolution = (VideoResolution)resolution.Clone();
                }
                destFrame.videoFormat = this.videoFormat;
                destFrame.audioFormat = this.audioFormat;
                destFrame.waveFormat = this.waveFormat;

                destFrame.StreamPosition = this.StreamPosition;
                destFrame.ip = this.ip;
                destFrame.Type = this.Type;
                destFrame.frameTime = this.FrameTime;
                destFrame.channel = this.channel;
                destFrame.deviceName = this.deviceName;
                destFrame.videoEncodeType = this.VideoEncodeType;
                destFrame.audioEncodeType = this.AudioEncodeType;

                destFrame.titleData = this.titleData;
                destFrame.netPixelFormat = this.netPixelFormat;
                destFrame.pixelFormat = this.pixelFormat;

                // Arrays are cloned only when present. A null source leaves the destination's old
                // extra data in place, rather than clearing it.
                if (this.VideoCodecExtraData != null) destFrame.VideoCodecExtraData = (byte[])this.VideoCodecExtraData.Clone();
                if (this.AudioCodecExtraData != null) destFrame.AudioCodecExtraData = (byte[])this.AudioCodecExtraData.Clone();

                // With an empty source, the destination keeps its previous length and buffer.
                if (this.length > 0)
                {
                    destFrame.length = this.length;

                    // если буфер для копирования был создан раньше меньшего размера, то освобождаем его
                    if (destFrame.frame_length_max < destFrame.length)
                    {
                        // The destination follows the same grow-only rule: the old block is freed
                        // and replaced only when this frame is longer than the largest size it has
                        // seen.
                        if (destFrame.contentPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(destFrame.contentPtr);
                            destFrame.contentPtr = IntPtr.Zero;
                            destFrame.contentPtrLength = 0;
                        }

                        destFrame.frame_length_max = destFrame.length;
                        destFrame.contentPtr = Marshal.AllocHGlobal(destFrame.frame_length_max);
                        destFrame.contentPtrLength = destFrame.frame_length_max;
                    }

                    //копируем содержимое массива в новый кадр
                    if (contentPtr != IntPtr.Zero && !isByteArrValid)
                    {
                        // The source is the unmanaged block when it holds the current payload;
                        // otherwise it is the managed array, if there is one.
                        ToolsClass.memcpy(destFrame.contentPtr, contentPtr, length);
                    }
                    else if (content != null)
                    {
                        Marshal.Copy(content, 0, destFrame.contentPtr, length);
                    }

                    // Whichever source was used, the destination's payload now lives in its
                    // unmanaged block.
                    destFrame.isByteArrValid = false;
                }
            }
        }

        /// <summary>
        /// Returns null for a disposed frame instead of throwing. The copy is a plain RawFrame, so
        /// a derived type is not kept unless it overrides Clone.
        /// </summary>
        public override object Clone()
        {
            if ((bool)isDisposed == true)
                return null;

            lock (isDisposed)
            {
                if ((bool)isDisposed == true)
                    return null;

                RawFrame f = new RawFrame();
                this.CopyTo(f);
                return f;
            }
        }

        /// <summary>
        /// A second call returns early. The flag is set under the lock, and base.Dispose runs after
        /// the lock is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed == true)
                    return;

                this.isDisposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
