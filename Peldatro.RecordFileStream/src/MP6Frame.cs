/*
 * Wraps one frame read from an MP6 recording, kept in an unmanaged buffer that the frame owns and
 * reuses. FillHead runs first: it copies the header bytes into contentPtr, marshals the fixed
 * HV_FRAME_HEAD and, when enough bytes follow, a video or audio extension head, and takes
 * stream-wide metadata from its FrameStream. Fill then copies the payload right after the base
 * header. For a FrameStreamMP6, FillHead also corrects the frame timestamp through a sorted table
 * shared by all frames of that stream and raises the stream's running maximum. FrameTime,
 * WaveFormat, Type and the pointer and length properties are then derived from the stored headers
 * and timestamps. Each buffer access locks on isDisposed and rechecks it, so a disposed frame
 * yields a zero pointer, zero length, a null clone or a silent return.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Peldatro.CameraStream;
using VideoSource;
using DirectShowLib;
using Log = log4net.ILog;
using Peldatro.SharpAviExtension;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.CamSettings;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// contentPtr holds frame_length_max bytes and survives across FillHead calls; it is freed and
    /// allocated again only when a header or whole frame needs more room than the current maximum.
    /// </summary>
    public class MP6Frame : RawFrame
    {
        /// <summary>
        /// 数据帧头
        /// </summary>
        public HV_FRAME_HEAD frameHead = new HV_FRAME_HEAD();
        /// <summary>
        /// Kept so that WaveFormat can fall back to the stream's audio format, and handed to clones
        /// as the same object reference.
        /// </summary>
        private FrameStream frameStream;

        /// <summary>
        /// Wall-clock base from the stream; FrameTime adds the elapsed timestamp of this frame to
        /// it.
        /// </summary>
        private DateTime firstFrameTime = DateTime.MinValue;

        /// <summary>
        /// 当前帧时间
        /// </summary>
        public override DateTime FrameTime
        {
            get
            {
                if (this.Type == FrameType.Audio)
                {
                    if (extAudioFrameHead.CheckExtFlag())
                    {
                        // With the extension flag set, the timestamp difference is taken directly
                        // as milliseconds.
                        return firstFrameTime.AddMilliseconds(this.TimeStamp - firstAudioFrameTimestamp);
                    }
                    else if (audioTimestampPerSec != 0)
                    {
                        // Otherwise the difference is in stream ticks, so it is scaled to
                        // milliseconds: with 8000 ticks per second, a difference of 16000 gives
                        // 2000 ms.
                        return firstFrameTime.AddMilliseconds((double)(this.TimeStamp - firstAudioFrameTimestamp) / audioTimestampPerSec * 1000);
                    }
                    else
                    {
                        // A rate of zero means no rate was known, so every audio frame reports the
                        // stream's first frame time.
                        return firstFrameTime;
                    }
                }
                else
                {
                    if (extVideoFrameHead.CheckExtFlag())
                    {
                        return firstFrameTime.AddMilliseconds(this.TimeStamp - firstVideoFrameTimestamp);
                    }
                    else if (videoTimestampPerSec != 0)
                    {
                        return firstFrameTime.AddMilliseconds((double)(this.TimeStamp - firstVideoFrameTimestamp) / videoTimestampPerSec * 1000);
                    }
                    else
                    {
                        return firstFrameTime;
                    }
                }
            }
        }
        /// <summary>
        /// Used both for Marshal.SizeOf and for PtrToStructure, so the header length and the header
        /// layout always agree.
        /// </summary>
        public static Type FrameHeadType = typeof(HV_FRAME_HEAD);
        /// <summary>
        /// 获取音频头
        /// </summary>
        public override WaveFormatEx WaveFormat
        {
            get
            {
                WaveFormatEx wfx = null;
                // firstAudioFrameTimestamp is still zero until FillHead has processed audio from a
                // FrameStreamMP6, so until then the format comes from the stream itself.
                if (firstAudioFrameTimestamp == 0 && frameStream != null)
                {
                    wfx = frameStream.WaveFormat;
                }
                else
                {
                    wfx = new WaveFormatEx();
                    // The extension head supplies the sample rate, channel count and codec; any
                    // codec other than A-law or µ-law is treated as G.726 at 2 bits per sample.
                    if (extAudioFrameHead.CheckExtFlag())
                    {
                        wfx.nSamplesPerSec = (int)extAudioFrameHead.szFrameInfo.nAudioSamples;
                        wfx.nChannels = (short)extAudioFrameHead.szFrameInfo.nAudioChannels;
                        switch (extAudioFrameHead.szFrameInfo.nAudioEncodeType)
                        {
                            case (int)STREAM_STATUS.STREAM_STATUS_G711A:
                                wfx.wFormatTag = (short)DirectShowConstants.AUDIO_ALAW_FORMATTAG;
                                wfx.wBitsPerSample = 8;
                                break;
                            case (int)STREAM_STATUS.STREAM_STATUS_G711U:
                                wfx.wFormatTag = (short)DirectShowConstants.AUDIO_ULAW_FORMATTAG;
                                wfx.wBitsPerSample = 8;
                                break;
                            default:
                                //32RTP格式
                                wfx.wFormatTag = (short)DirectShowConstants.AUDIO_G726_FORMATTAG;
                                wfx.wBitsPerSample = 2;
                                break;
                        }
                    }
                    else
                    {
                        // Without an extension head, mono G.726 at 8000 Hz and 2 bits per sample
                        // is assumed.
                        wfx.nSamplesPerSec = 8000;
                        wfx.nChannels = 1;
                        wfx.wBitsPerSample = 2;
                        //32RTP格式
                        wfx.wFormatTag = (short)DirectShowConstants.AUDIO_G726_FORMATTAG;
                    }
                    // Integer arithmetic in this order: 8000 Hz at 2 bits mono gives 8000*2=16000,
                    // /8=2000 bytes per second; G.711 at 8 bits gives 8000.
                    wfx.nAvgBytesPerSec = wfx.nSamplesPerSec * wfx.wBitsPerSample / 8 * wfx.nChannels;
                    // Block alignment rounds bits up to whole bytes per channel: 2 bits gives
                    // Ceiling(0.25)=1 byte, times 1 channel = 1.
                    wfx.nBlockAlign = (short)(Math.Ceiling(wfx.wBitsPerSample / 8.0) * wfx.nChannels);
                }
                return wfx;
            }
        }

        public _EXT_FRAME_VIDEO_HEAD ExtVideoFrameHead { get { return extVideoFrameHead; } }
        public _EXT_FRAME_AUDIO_HEAD ExtAudioFrameHead { get { return extAudioFrameHead; } }
        /// <summary>
        /// 视频帧内容存储的内存指针
        /// </summary>
        public override IntPtr Frame_Ptr
        {
            get
            {
                // isDisposed is a boxed flag used as the lock object; holding it keeps the buffer
                // from being freed while the pointer is computed.
                lock (isDisposed)
                {
                    if (!(bool)isDisposed)
                    {
                        if (this.IsStandardVideoFrame && base.Frame_Ptr != IntPtr.Zero)
                        {
                            // Skips the base header and the video extension head so the pointer
                            // lands on the payload.
                            return new IntPtr(((IntPtr)base.Frame_Ptr).ToInt64() + frameHeadLength + extVideoFrameHeadLength);
                        }
                        else
                        {
                            return base.Frame_Ptr;
                        }
                    }
                    else
                    {
                        return IntPtr.Zero;
                    }
                }
            }
        }
        private bool IsStandardVideoFrame { get { return false; } }
        public override Peldatro.AudioVideoFormats.StreamFormat VideoFormat
        {
            get
            {
                    if (IsStandardVideoFrame)
                    {
                        return StreamFormat.H264;
                    }
                    else
                    {
                        return base.VideoFormat;
                    }
            }
        }
        /// <summary>
        /// 视频数据帧长度
        /// </summary>
        public override int Frame_Length
        {
            get
            {
                lock (isDisposed)
                {
                    if (!(bool)isDisposed)
                    {
                        if (this.IsStandardVideoFrame)
                        {
                            return base.Frame_Length - frameHeadLength - extVideoFrameHeadLength; 
                        }
                        else
                        {
                            return base.Frame_Length;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }
        public override FrameType Type
        {
            get
            {
                // The media type comes only from streamFlag of the base header; both the plain
                // video flag and the H.264 I-frame flag count as video.
                switch (frameHead.streamFlag)
                {
                    case (int)FrameMediaTypeMP6.VIDEO:
                    case (int)FrameMediaTypeMP6.VIDEO_H264_I:
                        return FrameType.Video;
                    case (int)FrameMediaTypeMP6.AUDIO:
                        return FrameType.Audio;
                    case (int)FrameMediaTypeMP6.DIGITAL:
                        return FrameType.Font;
                    default:
                        return FrameType.Unknown;
                }
            }
        }

        /// <summary>
        /// 帧头长度
        /// </summary>
        private int frameHeadLength;
        /// <summary>
        /// These four fields are copied from the FrameStreamMP6 during FillHead and give FrameTime
        /// its starting point.
        /// </summary>
        public uint firstVideoFrameTimestamp;
        public uint maxVideoFrameTimestamp;
        public uint firstAudioFrameTimestamp;
        public uint maxAudioFrameTimestamp;
        /// <summary>
        /// Largest allowed jump, in timestamp units, between a frame and its predecessor in the
        /// timestamp table before GetFrameTimestamp replaces the value.
        /// </summary>
        protected static uint FRAME_TIMESTAMP_MAX_DIFFERENT = 2500;
        /// <summary>
        /// 时间戳宽度（十分之一毫秒，采样率）
        /// </summary>
        private int videoTimestampPerSec = 0;
        /// <summary>
        /// Zero until set from a FrameStreamMP6; FrameTime treats zero as unknown.
        /// </summary>
        private int audioTimestampPerSec = 0;
        /// <summary>
        /// The header sizes are measured once with Marshal.SizeOf, and all offsets into contentPtr
        /// are built from them.
        /// </summary>
        public MP6Frame()
        {
            frameHeadLength = System.Runtime.InteropServices.Marshal.SizeOf(FrameHeadType);
            extVideoFrameHeadLength = System.Runtime.InteropServices.Marshal.SizeOf(ExtVideoFrameHeadType);
            extAudioFrameHeadLength = System.Runtime.InteropServices.Marshal.SizeOf(ExtAudioFrameHeadType);
        }
        /// <summary>
        /// Default heads stay in place until FillHead receives enough bytes past the base header to
        /// marshal a real one.
        /// </summary>
        private _EXT_FRAME_VIDEO_HEAD extVideoFrameHead = new _EXT_FRAME_VIDEO_HEAD();
        private _EXT_FRAME_AUDIO_HEAD extAudioFrameHead = new _EXT_FRAME_AUDIO_HEAD();
        private int extVideoFrameHeadLength = 0;
        private int extAudioFrameHeadLength = 0;
        public static Type ExtVideoFrameHeadType = typeof(_EXT_FRAME_VIDEO_HEAD);
        public static Type ExtAudioFrameHeadType = typeof(_EXT_FRAME_AUDIO_HEAD);
        /// <summary>
        /// 从上下文中读取内存中加载好的数据
        /// </summary>
        /// <param name="buffer">包含数据帧头的内存区域</param>
        /// <param name="frameStream">数据帧所属的数据流</param>
        /// <param name="bufferLength">帧头长度</param>
        public void FillHead(byte[] buffer, FrameStream frameStream, long framePosition, int bufferLength = -1)
        {
            // Checked once without the lock for a quick exit and again inside it, because disposal
            // may happen in between.
            if ((bool)isDisposed)
            {
                return;
            }
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return;
                }
                // Stream-level metadata is copied into the frame so the frame can be used on its
                // own once filled.
                firstFrameTime = frameStream.FirstFrameTime;

                resolution = frameStream.Resolution;
                videoFormat = frameStream.VideoFormat;
                audioFormat = frameStream.AudioFormat;
                videoEncodeType = frameStream.VideoEncodeType;
                audioEncodeType = frameStream.AudioEncodeType;
                ip = frameStream.IP;
                deviceName = frameStream.DeviceName;
                channel = frameStream.Channel;

                this.frameStream = frameStream;
                this.StreamPosition = framePosition;
                // The default of -1 means the buffer holds exactly the base header, with no
                // extension head.
                if (bufferLength == -1)
                {
                    bufferLength = frameHeadLength;
                }
                // Growing the maximum frees the old block so that the next step allocates one of
                // the new size; the old contents need not be kept because the copy comes
                // afterwards.
                if (frame_length_max < bufferLength)
                {
                    frame_length_max = bufferLength;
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
                System.Runtime.InteropServices.Marshal.Copy(buffer, 0, contentPtr, bufferLength);
                frameHead = (HV_FRAME_HEAD)System.Runtime.InteropServices.Marshal.PtrToStructure(contentPtr, FrameHeadType);
                // The base header timestamp is used only until an extension head with its flag
                // set, or the MP6 timestamp table, supplies a value.
                TimeStamp = frameHead.nTimestamp;

                if (bufferLength > frameHeadLength)
                {
                    IntPtr tmpPtr = new IntPtr(contentPtr.ToInt64() + frameHeadLength);
                    // IsVideo, which depends on the header just marshalled, picks which extension
                    // layout to read, and it is read only if the buffer really contains all of its
                    // bytes.
                    if (IsVideo && bufferLength >= frameHeadLength + extVideoFrameHeadLength)
                    {
                        extVideoFrameHead = (_EXT_FRAME_VIDEO_HEAD)Marshal.PtrToStructure(tmpPtr, ExtVideoFrameHeadType);
                        if (extVideoFrameHead.CheckExtFlag())
                        {
                            // An encode type already known from the stream takes precedence; the
                            // extension head only fills it in when the stream reports 0.
                            if (videoEncodeType == 0)
                            {
                                videoEncodeType = extVideoFrameHead.szFrameInfo.nVideoEncodeType;
                            }
                            TimeStamp = extVideoFrameHead.nTimestamp;
                        }
                    }
                    else if ((!IsVideo) && bufferLength >= frameHeadLength + extAudioFrameHeadLength)
                    {
                        extAudioFrameHead = (_EXT_FRAME_AUDIO_HEAD)Marshal.PtrToStructure(tmpPtr, ExtAudioFrameHeadType);
                        if (extAudioFrameHead.CheckExtFlag())
                        {
                            TimeStamp = extAudioFrameHead.nTimestamp;
                        }
                    }
                }

                if (frameStream != null && frameStream is FrameStreamMP6)
                {
                    FrameStreamMP6 mp6FrameStream = (FrameStreamMP6)frameStream;
                    // In streams marked "MYAV", plain video frames are relabelled as H.264
                    // I-frames, and the header is written back so the unmanaged copy carries the
                    // same flag.
                    if (mp6FrameStream.fileMagicFlag == "MYAV" && frameHead.streamFlag == (int)FrameMediaTypeMP6.VIDEO)
                    {
                        frameHead.streamFlag = (int)FrameMediaTypeMP6.VIDEO_H264_I;
                        Marshal.StructureToPtr(frameHead, contentPtr, true);
                    }
                    if (this.IsAudio)
                    {
                        audioTimestampPerSec = mp6FrameStream.AudioTimestampPerSec;
                        // The shared table maps raw timestamps to corrected ones; the stream's
                        // maximum only ever grows here.
                        TimeStamp = GetFrameTimestamp(mp6FrameStream.AudioFramesTimestamps, TimeStamp);
                        if (this.TimeStamp > mp6FrameStream.maxAudioFrameTimestamp)
                        {
                            mp6FrameStream.maxAudioFrameTimestamp = this.TimeStamp;
                        }
                        // Values[0] belongs to the smallest raw key, so it serves as the stream's
                        // first audio timestamp.
                        firstAudioFrameTimestamp = mp6FrameStream.AudioFramesTimestamps.Values[0];
                        maxAudioFrameTimestamp = mp6FrameStream.maxAudioFrameTimestamp;
                        // A timestamp below the first one is shifted up by the largest value seen
                        // so far: first 1000, maximum 50000, timestamp 200 gives 50200.
                        if (this.TimeStamp < firstAudioFrameTimestamp)
                        {
                            this.TimeStamp += maxAudioFrameTimestamp;
                        }
                    }
                    else if (this.IsVideo)
                    {
                        videoTimestampPerSec = mp6FrameStream.VideoTimestampPerSec;
                        TimeStamp = GetFrameTimestamp(mp6FrameStream.VideoFramesTimestamps, TimeStamp);
                        if (this.TimeStamp > mp6FrameStream.maxVideoFrameTimestamp)
                        {
                            mp6FrameStream.maxVideoFrameTimestamp = this.TimeStamp;
                        }
                        firstVideoFrameTimestamp = mp6FrameStream.VideoFramesTimestamps.Values[0];
                        maxVideoFrameTimestamp = mp6FrameStream.maxVideoFrameTimestamp;
                        if (this.TimeStamp < firstVideoFrameTimestamp)
                        {
                            this.TimeStamp += maxVideoFrameTimestamp;
                        }
                    }
                }

                // 数据帧头标志应该是0x00000001
                if (frameHead.zeroFlag == 0 && frameHead.oneFlag == 1)
                {
                    // Only a header whose zero and one flags are 0 and 1 yields a frame length,
                    // which is nByteNum plus the base header size.
                    length = (int)frameHead.nByteNum + frameHeadLength;
                    if (frame_length_max < length)
                    {
                        frame_length_max = length;
                        if (contentPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(contentPtr);
                            contentPtr = IntPtr.Zero;
                            contentPtrLength = 0;
                        }
                    }
                    // After a reallocation for the full frame, the header bytes are copied again
                    // from buffer so that Fill can append the payload behind them.
                    if (contentPtr == IntPtr.Zero)
                    {
                        contentPtr = Marshal.AllocHGlobal(frame_length_max);
                        contentPtrLength = frame_length_max;
                        Marshal.Copy(buffer, 0, contentPtr, bufferLength);
                    }
                }
            }
        }
        /// <summary>
        /// Corrects a raw timestamp through a table shared by the stream, keyed by raw value and
        /// sorted, whose values are the corrected timestamps. A raw value already present returns
        /// its stored corrected value, so the same raw timestamp always maps the same way.
        /// </summary>
        private uint GetFrameTimestamp(SortedList<uint, uint> framesTimestamps, uint rawTimestamp)
        {
            int index = framesTimestamps.IndexOfKey(rawTimestamp);
            if (index < 0)
            {
                // A new raw value is first stored unchanged and then compared with its predecessor
                // in sorted order; the first entry (index 0) is never adjusted.
                framesTimestamps.Add(rawTimestamp, rawTimestamp);
                index = framesTimestamps.IndexOfKey(TimeStamp);
                if (index > 0)
                {
                    uint tmpDivTimestamp = framesTimestamps.Values[index] - framesTimestamps.Values[index - 1];
                    // If the corrected gap to the predecessor exceeds the limit, the value becomes
                    // the predecessor plus the raw gap. Example: 1000→1000, 1040→1040, 9000→1080
                    // already stored; a new 9040 has a corrected gap of 7960 but a raw gap of 40,
                    // so it becomes 1120.
                    if (tmpDivTimestamp > FRAME_TIMESTAMP_MAX_DIFFERENT)
                    {
                        uint tmpKeyTimestamp = framesTimestamps.Keys[index] - framesTimestamps.Keys[index - 1];
                        if (tmpKeyTimestamp >= FRAME_TIMESTAMP_MAX_DIFFERENT)
                        {
                            // When the raw gap is also too large, the step is the gap between the
                            // first two keys: keys 1000 and 1040 and a new 9000 at index 2 give a
                            // step of 40, so 9000 becomes 1080. At index 1 the step is 1.
                            tmpKeyTimestamp = (uint)(index > 1 ? (framesTimestamps.Keys[1] - framesTimestamps.Keys[0]) : 1);
                        }
                        framesTimestamps[TimeStamp] = framesTimestamps.Values[index - 1] + tmpKeyTimestamp;
                    }
                }
            }
            return framesTimestamps.Values[index];
        }
        public void Fill(byte[] content)
        {
            if ((bool)isDisposed)
            {
                return;
            }
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return;
                }
                int byteNum = (int)frameHead.nByteNum;
                // FillHead must have run first: it sets nByteNum and allocates contentPtr, and the
                // payload has to fit behind the header inside contentPtrLength.
                if (this.contentPtr == IntPtr.Zero || byteNum < 0 || (long)frameHeadLength + byteNum > contentPtrLength)
                {
                    throw new ArgumentOutOfRangeException("content");
                }
                // This local shadows the field and points just past the base header, where the
                // payload belongs.
                IntPtr contentPtr = new IntPtr(this.contentPtr.ToInt64() + frameHeadLength);
                System.Runtime.InteropServices.Marshal.Copy(content, 0, contentPtr, byteNum);
            }
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns>克隆出来的新IFrame对象</returns>
        public override object Clone()
        {
            if ((bool)isDisposed)
            {
                return null;
            }
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return null;
                }
                // The clone gets its own buffer through its constructor and CopyTo; a disposed
                // frame returns null instead.
                MP6Frame rf = new MP6Frame();

                // 易变量拷贝
                CopyTo(rf);

                return rf;
            }
        }

        /// <summary>
        /// After the base copy, the headers, timing bases, corrected timestamp and stream reference
        /// are copied for MP6 targets only; any other RawFrame receives just the base fields.
        /// </summary>
        public override void CopyTo(RawFrame destFrame)
        {
            base.CopyTo(destFrame);
            if(destFrame is MP6Frame)
            {
                ((MP6Frame)destFrame).frameHead = frameHead;
                ((MP6Frame)destFrame).extVideoFrameHead = extVideoFrameHead;
                ((MP6Frame)destFrame).extAudioFrameHead = extAudioFrameHead;
                ((MP6Frame)destFrame).firstFrameTime = firstFrameTime;
                ((MP6Frame)destFrame).firstVideoFrameTimestamp = firstVideoFrameTimestamp;
                ((MP6Frame)destFrame).videoTimestampPerSec = videoTimestampPerSec;
                ((MP6Frame)destFrame).firstAudioFrameTimestamp = firstAudioFrameTimestamp;
                ((MP6Frame)destFrame).audioTimestampPerSec = audioTimestampPerSec;
                ((MP6Frame)destFrame).TimeStamp = TimeStamp;
                ((MP6Frame)destFrame).frameStream = frameStream;
            }
        }
    }
}
