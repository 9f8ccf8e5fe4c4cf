/*
 * Reads a recorded MP6 file as a sequence of audio and video frames. OpenFile checks a 4-byte
 * magic and finds where the frames begin: an "HHDV" file starts with a marshalled MP6_FILE_HEAD,
 * an "MYAV" file with a 512-byte block, and any other file at offset 0. It then reads the first
 * video and audio frames to capture their extended heads and works out timestamp and frame rates.
 * Each frame is a fixed HV_FRAME_HEAD followed by nByteNum bytes. GetNextFrame, SeekTime and
 * GetFrameStatistic all walk these heads under lock(stream), reuse the shared frame_content buffer
 * and record intra-frame offsets by time in intraVideoFramesPositions; GetNearIntraPosition
 * answers seek requests from that map.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.CameraStream;
using Peldatro.RecordFileStreamBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries
{
    /// <summary>
    /// процесс потока данных из MP6-файла
    /// </summary>
    public class FrameStreamMP6 : FrameStream
    {
        #region ctors
        public FrameStreamMP6(string fileName)
            : this(fileName, DateTime.MinValue)
        { }
        public FrameStreamMP6(string fileName, DateTime fileRegistrationTime)
            : this(new FileInfo(fileName), fileRegistrationTime)
        { }
        public FrameStreamMP6(FileInfo fileInfo)
            : this(fileInfo, DateTime.MinValue)
        { }
        #endregion ctors

        #region fields
        /// <summary>
        /// Filled only for "HHDV" files; for other files it keeps its initial value, and the format
        /// and size properties then read majorVideoType and the audio type fields from that
        /// instance.
        /// </summary>
        protected MP6_FILE_HEAD fileHead = new MP6_FILE_HEAD();
        /// <summary>
        /// The first four bytes of the file read as ASCII. OpenFile branches on it to decide where
        /// the first frame starts.
        /// </summary>
        public string fileMagicFlag = "";
        /// <summary>
        /// Copied from the first video frame at open. When its ext flag is set, it overrides
        /// fileHead for the frame size, the video format and the encode type.
        /// </summary>
        public EXT_FRAME_VIDEO_HEAD extVideoFrameHead = new EXT_FRAME_VIDEO_HEAD();
        public EXT_FRAME_AUDIO_HEAD extAudioFrameHead = new EXT_FRAME_AUDIO_HEAD();
        /// <summary>
        /// Raw frame-head timestamps of the first video and first audio frame, taken in OpenFile.
        /// Both stay 0 when no such frame is found.
        /// </summary>
        public uint firstVideoFrameTimestamp = 0;
        public uint maxVideoFrameTimestamp = 0;
        public uint firstAudioFrameTimestamp = 0;
        public uint maxAudioFrameTimestamp = 0;
        /// <summary>
        /// Size in bytes of the fixed frame head that starts every frame. The frame-walking methods
        /// use it to check reads and to seek back.
        /// </summary>
        protected static int frameHeadLength = Marshal.SizeOf(typeof(HV_FRAME_HEAD));
        /// <summary>
        /// The larger of the two extended head sizes. Reading frameHeadLength plus this many bytes
        /// is always enough to cover the fixed head and whichever extended head follows it.
        /// </summary>
        protected static int extFrameHeadLength = Math.Max(Marshal.SizeOf(typeof(EXT_FRAME_VIDEO_HEAD)), Marshal.SizeOf(typeof(EXT_FRAME_AUDIO_HEAD)));
        #endregion fields

        #region properties
        public EXT_FRAME_VIDEO_HEAD ExtVideoFrameHead
        {
            get
            {
                return extVideoFrameHead;
            }
            set
            {
                extVideoFrameHead = value;
                // Clears the base-class resolution cache so it is rebuilt from the new extended
                // head, whose width and height now take precedence.
                videoResolution = null;
            }
        }
        public EXT_FRAME_AUDIO_HEAD ExtAudioFrameHead
        {
            get
            {
                return extAudioFrameHead;
            }
            set
            {
                extAudioFrameHead = value;
            }
        }
        /// <summary>
        /// Allocated by both constructors, so these lists are never null. No shown code fills them.
        /// </summary>
        public SortedList<uint, uint> VideoFramesTimestamps { get; protected set; }
        public SortedList<uint, uint> AudioFramesTimestamps { get; protected set; }
        /// <summary>
        /// Set once by CalculateVideoFrameRate, and only when the first video frame has no extended
        /// head; otherwise it stays 0.
        /// </summary>
        public int VideoTimestampPerSec { get; private set; }
        public int AudioTimestampPerSec
        {
            get
            {
                // Fixed values chosen by header kind: 30 for AAC audio with an extended head, 25
                // for other audio with an extended head, and 20 when there is no extended head.
                if (extAudioFrameHead.CheckExtFlag())
                {
                    if (AudioFormat == StreamFormat.AAC)
                        return 30;
                    return 25;
                }
                return 20;
            }
        }
        public override DateTime LastFrameTime
        {
            get
            {
                // DateTime.MinValue means "not yet computed". No frame time can reach
                // DateTime.MaxValue, so SeekTime scans every remaining frame and returns the
                // latest time it sees. This is a full pass over the file from the last known intra
                // frame.
                if (lastFrameTime == DateTime.MinValue)
                {
                    lastFrameTime = SeekTime(DateTime.MaxValue);
                }
                return lastFrameTime;
            }
        }
        public override long Duration
        {
            get
            {
                // Zero means "not computed". Reading LastFrameTime here may trigger a full-file
                // scan, and that call fills lastFrameTime before the subtraction uses the field.
                if (duration == 0 && FirstFrameTime != DateTime.MinValue && LastFrameTime != DateTime.MinValue)
                {
                    duration = (long)(lastFrameTime - FirstFrameTime).TotalMilliseconds;
                }
                return duration;
            }
        }
        public override int VideoFrameWidth
        {
            get
            {
                // The extended head, when present, gives the exact width. Otherwise the width is
                // looked up from majorVideoType, for example 16 gives 704 and 22 gives 176.
                // Unlisted types give 0.
                if (extVideoFrameHead.CheckExtFlag())
                {
                    return extVideoFrameHead.szFrameInfo.nVideoWidth;
                }
                switch (fileHead.majorVideoType)
                {
                    // 500x288
                    case 19:      // HV_VIDEO_MAJOR_TYPE_MPEG4_500;
                        return 640;
                    // 704x576
                    case 16:      // HV_VIDEO_MAJOR_TYPE_CIF;
                    case 17:      // HV_VIDEO_MAJOR_TYPE_CIF_25;
                                  //HV_VIDEO_MAJOR_TYPE_H264_INTERLEAVED_1280x1024 = 24
                    case 24:
                    case 25:
                    case 1:  // HV_VIDEO_MAJOR_TYPE_D1;
                             // 704x480
                        return 704;
                    // 352x288
                    case 26:      // HV_VIDEO_MAJOR_TYPE_H264_CIF;
                    case 18:      // HV_VIDEO_MAJOR_TYPE_CIF_50;
                    case 2:  // HV_VIDEO_MAJOR_TYPE_HD1;
                        return 352;
                    // 176x144
                    case 22:      // HV_VIDEO_MAJOR_TYPE_QCIF;
                        return 176;
                }
                return 0;
            }
        }
        public override int VideoFrameHeight
        {
            get
            {
                if (extVideoFrameHead.CheckExtFlag())
                {
                    return extVideoFrameHead.szFrameInfo.nVideoHeight;
                }
                // The same table as the width, for height: for example 16 gives 576, 22 gives 144
                // and 19 gives 480. Unlisted types give 0.
                switch (fileHead.majorVideoType)
                {
                    case 25: // HV_VIDEO_MAJOR_TYPE_H264_INTERLEAVED_1280x1024
                    case 26: // HV_VIDEO_MAJOR_TYPE_H264_CIF;
                        return 240;
                    case 18: // HV_VIDEO_MAJOR_TYPE_CIF_50;
                    case 17: // HV_VIDEO_MAJOR_TYPE_CIF_25;
                    case 2:  // HV_VIDEO_MAJOR_TYPE_HD1;
                    case 1:  // HV_VIDEO_MAJOR_TYPE_D1;
                        return 288;
                    // 176x144
                    case 22:      // HV_VIDEO_MAJOR_TYPE_QCIF;
                        return 144;
                    // 500x288
                    case 19:      // HV_VIDEO_MAJOR_TYPE_MPEG4_500;
                                  //HV_VIDEO_MAJOR_TYPE_H264_INTERLEAVED_1280x1024 = 24
                    case 24:
                        return 480;
                    // 704x576
                    case 16:      // HV_VIDEO_MAJOR_TYPE_CIF;
                        return 576;
                }
                return 0;
            }
        }
        public override StreamFormat VideoFormat
        {
            get
            {
                if (fileHead == null)
                    return StreamFormat.NONE;
                // The extended head wins over the file header. Without it, majorVideoType is cast
                // to ENCODE_VIDEO_TYPE for the conversion.
                if (extVideoFrameHead.CheckExtFlag())
                    return extVideoFrameHead.szFrameInfo.nVideoEncodeType.ToStreamFormat();
                return ((ENCODE_VIDEO_TYPE)fileHead.majorVideoType).ToStreamFormatForVideo();
            }
        }
        public override StreamFormat AudioFormat
        {
            get
            {
                if (fileHead == null)
                    return StreamFormat.NONE;
                if (ExtAudioFrameHead.CheckExtFlag())
                    return ExtAudioFrameHead.szFrameInfo.nAudioEncodeType.ToStreamFormat();
                // Packs the two audio type bytes into one code, major in the high byte. For
                // example, major 1 and minor 2 give 0x0102 = 258, which is then cast to
                // ENCODE_VIDEO_TYPE for the audio conversion.
                return ((ENCODE_VIDEO_TYPE)((int)(fileHead.majorAudioType << 8) | fileHead.minorAudioType)).ToStreamFormatForAudio();
            }
        }
        public override int VideoEncodeType
        {
            get
            {
                // The ext flag is checked before the null check on fileHead, so an extended head
                // answers even if fileHead were null.
                if (extVideoFrameHead.CheckExtFlag())
                {
                    return (ushort)extVideoFrameHead.szFrameInfo.nVideoEncodeType;
                }
                if (fileHead == null)
                    return 0;
                return fileHead.majorVideoType;
            }
        }
        public override int AudioEncodeType
        {
            get
            {
                if (extAudioFrameHead.CheckExtFlag())
                {
                    return (ushort)extAudioFrameHead.szFrameInfo.nAudioEncodeType;
                }
                if (fileHead == null)
                    return 0;
                // The same major/minor packing as AudioFormat, narrowed to short.
                return (short)((fileHead.majorAudioType << 8) | fileHead.minorAudioType);
            }
        }
        public override WaveFormatEx WaveFormat
        {
            get
            {
                // Computed lazily from the first audio frame. Exceptions are swallowed, so a
                // failed attempt leaves the value null and the next read tries again.
                if (waveFormatEx == null)
                {
                    // GetFirstFrame moves the read position. Saving it here and restoring it
                    // afterwards keeps a caller's place in the stream unchanged.
                    long streamPosition = StreamPosition;
                    using (RawFrame frame = GetEmptyFrame())
                    {
                        try
                        {
                            if (GetFirstFrame(frame, FrameType.Audio))
                            {
                                waveFormatEx = frame.WaveFormat;
                            }
                        }
                        catch { }
                    }
                    StreamPosition = streamPosition;
                }
                return waveFormatEx;
            }

        }
        #endregion properties

        #region protected ctors
        public FrameStreamMP6(FileInfo fileInfo, DateTime fileRegistrationTime)
            : base(fileInfo, fileRegistrationTime)
        {
            VideoFramesTimestamps = new SortedList<uint, uint>();
            AudioFramesTimestamps = new SortedList<uint, uint>();
            // This public constructor parses the file at once. The parameterless protected
            // constructor does not, so a subclass using it must call Open or OpenFile itself.
            OpenFile();
        }
        protected FrameStreamMP6()
        {
            VideoFramesTimestamps = new SortedList<uint, uint>();
            AudioFramesTimestamps = new SortedList<uint, uint>();
        }
        #endregion protected ctors

        #region public methods
        /// <summary>
        /// откроет файл (если он закрыт)
        /// </summary>
        public override void Open()
        {
            // Disposed streams are never reopened, and a stream that is already open is left as
            // is, so repeated calls cost nothing.
            if (IsDisposed)
                return;
            if (!IsOpen)
            {
                // OpenFile reads from stream, so it runs only after base.Open.
                base.Open();
                OpenFile();
            }
        }
        #endregion public methods

        #region protected methods
        /// <summary>
        /// откроет файл
        /// </summary>
        private void OpenFile()
        {
            // The unmanaged block below is freed in the finally clause even when the method
            // returns early because the stream is disposed.
            ParseFileName();
            int size = 0;
            byte[] buffer = null;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                size = Marshal.SizeOf(fileHead);
                // At least 512 bytes, so the "MYAV" header read fits even if MP6_FILE_HEAD is
                // smaller.
                buffer = new byte[Math.Max(size, 512)];
                ptr = Marshal.AllocHGlobal(size);

                if (IsDisposed)
                    return;

                // Fewer than four readable bytes skips all parsing, but isOpen is still set true
                // below.
                if (stream.Read(buffer, 0, 4) == 4)
                {
                    // Rewinds so that the header reads below start at offset 0, with the magic
                    // included in the MP6_FILE_HEAD or 512-byte block.
                    stream.Seek(0, SeekOrigin.Begin);
                    fileMagicFlag = System.Text.Encoding.ASCII.GetString(buffer, 0, 4);
                    bool open = false;
                    switch (fileMagicFlag)
                    {
                        case "HHDV":
                            // A short read leaves open false, so the frame probing below is
                            // skipped and fileHead keeps its initial value.
                            if (stream.Read(buffer, 0, size) != size)
                                break;
                            // The bytes are copied into unmanaged memory so PtrToStructure can lay
                            // them out as MP6_FILE_HEAD.
                            Marshal.Copy(buffer, 0, ptr, size);
                            fileHead = (MP6_FILE_HEAD)Marshal.PtrToStructure(ptr, typeof(MP6_FILE_HEAD));
                            open = true;
                            break;
                        case "MYAV":
                            if (stream.Read(buffer, 0, 512) != 512)
                                break;
                            open = true;
                            break;
                        // An unknown magic is treated as a headerless stream whose first frame
                        // sits at offset 0.
                        default:
                            stream.Seek(0, SeekOrigin.Begin);
                            open = true;
                            break;
                    }

                    if (open)
                    {
                        // The offset just past any file header. SeekTime and GetFrameStatistic
                        // restart their scans from here.
                        firstFramePosition = stream.Position;
                        // Falls back to the file's creation time only when no first frame time was
                        // already set.
                        if (firstFrameTime == DateTime.MinValue)
                            firstFrameTime = fileInfo.CreationTime;
                        // определить формат фреймов, скорость кадров, кол-во кадров в секунду
                        using (MP6Frame frame = (MP6Frame)GetFrameBlank())
                        {
                            if (GetFirstVideoFrame(frame))
                            {
                                firstVideoFrameTimestamp = frame.frameHead.nTimestamp;
                                // Goes through the property setter so the resolution cache is
                                // reset.
                                ExtVideoFrameHead = frame.ExtVideoFrameHead;

                                // Audio is probed only when a video frame exists, so a file with
                                // audio but no video keeps default audio heads and timestamp.
                                if (GetFirstFrame(frame, FrameType.Audio))
                                {
                                    firstAudioFrameTimestamp = frame.frameHead.nTimestamp;
                                    ExtAudioFrameHead = frame.ExtAudioFrameHead;
                                }

                                // Runs only after the extended video head is known, because the
                                // rate calculation branches on its ext flag.
                                CalculateVideoFrameRate();
                            }
                        }
                    }
                }
                isOpen = true;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr);
            }
        }
        /// <summary>
        /// рассчитать видео кадров в секунду
        /// </summary>
        private void CalculateVideoFrameRate()
        {
            // Without an extended head, VideoTimestampPerSec is taken from the heuristic once,
            // while it is still 0. In every case the heuristic also supplies fixedVideoFramerate,
            // which is used when the duration is unknown.
            int fixedVideoFramerate = 0;
            // определить видео кадров в секунду
            if (!ExtVideoFrameHead.CheckExtFlag() && VideoTimestampPerSec == 0)
            {
                VideoTimestampPerSec = CalculateVideoTimestampPerSecOnFixedVideoFramerate(out fixedVideoFramerate);
            }
            else
            {
                CalculateVideoTimestampPerSecOnFixedVideoFramerate(out fixedVideoFramerate);
            }
            // Reading Duration can scan the whole file through LastFrameTime.
            if (Duration > 0)
            {
                double videoFramerate = VideoFramesTotalCount / (Duration / 1000.0);
                // Rounds up only when the fraction is above 0.25. For example, 1000 frames over
                // 40500 ms gives 24.69 and rounds to 25, while 1000 frames over 39900 ms gives
                // 25.06 and becomes 25.
                this.videoFramerate = (videoFramerate - (int)videoFramerate) > 0.25 ? (int)Math.Ceiling(videoFramerate) : (int)videoFramerate;
            }
            else
            {
                this.videoFramerate = fixedVideoFramerate;
            }
        }
        /// <summary>
        /// рассчитать видео кадров в секунду
        /// </summary>
        private int CalculateVideoTimestampPerSecOnAudio()
        {
            // Infers the video timestamp rate from how many video ticks pass while about one
            // second of audio plays. The result is 0 when no estimate can be made.
            int videoTimestampPerSec = 0;
            // определить видео кадров в секунду
            using (MP6Frame frame = new MP6Frame())
            {
                // These locals shadow the fields of the same name, so the fields are left
                // untouched. Despite their names, both hold timestamps of non-audio frames.
                uint firstAudioFrameTimestamp = 0;
                uint secondAudioFrameTimestamp = 0;
                DateTime firstAudioFrameTime = DateTime.MinValue;
                DateTime secondAudioFrameTime = DateTime.MinValue;
                int index = 0;
                lock (stream)
                {
                    long streamPosition = StreamPosition;
                    if (GetFirstFrame(frame, FrameType.Unknown))
                    {
                        // Looks at no more than 100 frames from the start, so sparse audio can
                        // leave the second time unset and the result 0.
                        while (index++ < 100)
                        {
                            if (frame.Type == FrameType.Audio)
                            {
                                // The first audio frame sets the reference time. A later audio
                                // frame counts only once it is more than 999 ms after it.
                                if (firstAudioFrameTime == DateTime.MinValue)
                                    firstAudioFrameTime = frame.FrameTime;
                                else if ((frame.FrameTime - firstAudioFrameTime).TotalMilliseconds > 999)
                                    secondAudioFrameTime = frame.FrameTime;
                            }
                            else
                            {
                                // Non-audio frames before the first audio frame keep overwriting
                                // the first value, so it ends as the last one before any audio.
                                // Frames after that overwrite the second value.
                                if (firstAudioFrameTime == DateTime.MinValue)
                                    firstAudioFrameTimestamp = frame.TimeStamp;
                                else
                                    secondAudioFrameTimestamp = frame.TimeStamp;
                                // Stops at the first non-audio frame seen once the one-second
                                // audio mark has been reached.
                                if (secondAudioFrameTime != DateTime.MinValue)
                                    break;
                            }
                            if (!GetNextFrame(frame))
                                break;
                        }
                    }
                    StreamPosition = streamPosition;
                }
                if (firstAudioFrameTimestamp != 0 && secondAudioFrameTimestamp != 0)
                {
                    videoTimestampPerSec = (int)(secondAudioFrameTimestamp - firstAudioFrameTimestamp);
                    // The tick gap is snapped to one of two rates. A gap of 26 gives 25, and a gap
                    // of 31 gives 30.
                    videoTimestampPerSec = videoTimestampPerSec < 27 ? 25 : 30;
                }
            }
            return videoTimestampPerSec;
        }
        /// <summary>
        /// рассчитать видео кадров в секунду
        /// </summary>
        /// <param name="fixedVideoFramerate"></param>
        private int CalculateVideoTimestampPerSecOnFixedVideoFramerate(out int fixedVideoFramerate)
        {
            // Starts from 25, which is both the default frame rate and the tick budget divided by
            // the gap between the first two video frames.
            fixedVideoFramerate = 25;
            if (ExtVideoFrameHead.CheckExtFlag())
            {
                // A 1600x1200 stream has its declared rate capped at 15.
                if (ExtVideoFrameHead.szFrameInfo.nVideoWidth == 1600 && ExtVideoFrameHead.szFrameInfo.nVideoHeight == 1200)
                {
                    fixedVideoFramerate = Math.Min((int)ExtVideoFrameHead.szFrameInfo.nFrameRate, 15);
                }
                else
                {
                    fixedVideoFramerate = (int)ExtVideoFrameHead.szFrameInfo.nFrameRate;
                }
            }
            else if (stream != null)
            {
                // Both the raw file position and StreamPosition are saved and restored, so probing
                // the first two video frames leaves the reader where it was.
                lock (stream)
                {
                    long streamPosition = StreamPosition;
                    long filePosition = stream.Position;
                    try
                    {
                        using (MP6Frame frame = new MP6Frame())
                        {
                            if (GetFirstVideoFrame(frame))
                            {
                                uint firstVideoFrameTimestamp = frame.frameHead.nTimestamp;
                                // If the tick gap d between the first two video frames is between
                                // 0 and 25, the rate becomes ceil(25/d). For example, d = 4 gives
                                // 7 and d = 2 gives 13. A gap of 0, or of 25 and more, keeps 25.
                                if (GetNextFrame(frame, FrameType.Video))
                                {
                                    // определить количество кадров в секунду

                                    if (frame.frameHead.nTimestamp - firstVideoFrameTimestamp > 0 && frame.frameHead.nTimestamp - firstVideoFrameTimestamp < fixedVideoFramerate)
                                        fixedVideoFramerate = (int)(Math.Ceiling((double)fixedVideoFramerate / (double)(frame.frameHead.nTimestamp - firstVideoFrameTimestamp)));
                                }
                            }
                        }
                    }
                    finally
                    {
                        stream.Seek(filePosition, SeekOrigin.Begin);
                    }
                    StreamPosition = streamPosition;
                }
            }
            // Maps the rate to a timestamp rate: 5 fps or less gives 30, anything else gives 25.
            // For example, a gap of 6 ticks gives ceil(25/6) = 5, so the result is 30.
            return fixedVideoFramerate <= 5 ? 30 : 25;
        }
        #endregion protected methods

        #region public methods


        /// <summary>
        /// вернет пустой фрейм
        /// </summary>
        public static RawFrame GetEmptyFrame()
        {
            // Callers must pass MP6Frame instances to the frame readers; GetNextFrame rejects any
            // other RawFrame type.
            return new MP6Frame();
        }
        /// <summary>
        /// вернет пустой фрейм
        /// </summary>
        public override RawFrame GetFrameBlank()
        {
            return GetEmptyFrame();
        }
        /// <summary>
        /// позиционирует на следующий фрейм соотв-го типа
        /// </summary>
        public override bool GetNextFrame(RawFrame frame, FrameType type)
        {
            if (IsDisposed)
                return false;
            if (stream == null)
                return false;
            // Frames of any other class are refused instead of throwing.
            MP6Frame av_frame = frame as MP6Frame;
            if (av_frame == null)
                return false;
            DateTime time;
            try
            {
                // The buffer is grown, never shrunk, so it is always large enough for the fixed
                // head plus the larger extended head.
                int headLength = frameHeadLength + extFrameHeadLength;
                if (headLength > frame_length)
                {
                    frame_length = headLength;
                    frame_content = new byte[frame_length];
                }

                // Frame reading moves the shared stream position, so it is serialised with the
                // seek and statistic scans that lock the same object.
                lock (stream)
                {
                    while (true)
                    {
                        if (IsDisposed)
                            return false;
                        long position = stream.Position;
                        // lenDiff counts from the frame start, fixed head included, so the size
                        // check below is a loose upper bound on the remaining bytes.
                        long lenDiff = stream.Length - position;
                        if (lenDiff < frameHeadLength)
                            return false;

                        // Reads the fixed head plus room for an extended head in one call. The
                        // extra bytes are given back by the seek below.
                        int len = stream.Read(frame_content, 0, headLength);
                        if (len < frameHeadLength)
                            return false;

                        int freeBytes = 0;
                        // The head is parsed here only to check that nByteNum fits in the
                        // remaining file. The out value is unused.
                        if (MarshalEx.ByteArrayToStructure<HV_FRAME_HEAD>(new ArraySegment<byte>(frame_content, 0, frameHeadLength), out freeBytes).nByteNum > lenDiff)
                            return false;

                        if (len > frameHeadLength)
                        {
                            // Steps back so the stream sits right after the fixed head. The
                            // nByteNum bytes are then read or skipped from there, while FillHead
                            // still sees all len bytes.
                            stream.Seek((long)frameHeadLength - (long)len, SeekOrigin.Current);
                        }
                        av_frame.FillHead(frame_content, this, position, len);
                        // A zero flag other than 0, a one flag other than 1, or an empty body ends
                        // reading with false, treated like the end of the stream.
                        if (av_frame.frameHead.zeroFlag != 0 || av_frame.frameHead.oneFlag != 1 || av_frame.frameHead.nByteNum < 1)
                            return false;
                        // Unknown matches every frame. A Video request also accepts any frame
                        // whose IsVideo is true, not only frames whose Type equals Video.
                        if (type == FrameType.Unknown || type == frame.Type || type == FrameType.Video && frame.IsVideo)
                        {
                            if (av_frame.frameHead.nByteNum > frame_length)
                            {
                                frame_length = (int)av_frame.frameHead.nByteNum;
                                frame_content = new byte[frame_length];
                            }
                            // A truncated body ends reading instead of returning a partial frame.
                            if (stream.Read(frame_content, 0, (int)av_frame.frameHead.nByteNum) != av_frame.frameHead.nByteNum)
                                return false;
                            av_frame.Fill(frame_content);

                            time = av_frame.FrameTime;
                            // Every frame returned this way adds its offset to the intra index
                            // when it is an intra video frame. Only video frames advance
                            // streamTime.
                            RegFramePosition(av_frame.Type, time, position);
                            if (av_frame.IsVideo)
                                streamTime = time;
                            return true;
                        }
                        else
                            stream.Seek((long)av_frame.frameHead.nByteNum, SeekOrigin.Current);
                    }
                }
            }
            catch
            {
                // Any I/O or parsing exception is reported as "no more frames".
                return false;
            }
        }
        /// <summary>
        /// Returns the byte offset of an intra video frame near wantedTime, or -1. The type chooses
        /// the nearest frame, the next one, or the previous one.
        /// </summary>
        public override long GetNearIntraPosition(DateTime wantedTime, VideoSource.PositionSeekType type)
        {
            if (stream == null)
                return -1;
            if (IsDisposed)
                return -1;

            DateTime nearIntraVideoFrameTime = DateTime.MinValue;
            // The index does not yet reach wantedTime, so SeekTime extends it up to the first
            // intra frame at or after that time.
            if (!isIntraVideoFramesPositionCompleted && lastIntraVideoFrameTime < wantedTime)
            {
                SeekTime(wantedTime);
                if (lastIntraVideoFrameTime != DateTime.MinValue)
                {
                    // For Previous, when the frame found lies after wantedTime, it walks the keys
                    // in order and keeps the last one before wantedTime.
                    if (type == VideoSource.PositionSeekType.Previous && lastIntraVideoFrameTime > wantedTime && intraVideoFramesPositions.Count > 1)
                    {
                        foreach (DateTime intraTime in intraVideoFramesPositions.Keys)
                        {
                            if (intraTime >= wantedTime)
                                break;
                            nearIntraVideoFrameTime = intraTime;
                        }
                    }
                    else
                    {
                        nearIntraVideoFrameTime = lastIntraVideoFrameTime;
                    }
                }
            }
            else
            {
                // The index already covers wantedTime. Each key at or before it becomes the
                // candidate, and the first key after it is judged by the seek type.
                foreach (DateTime intraTime in intraVideoFramesPositions.Keys)
                {
                    if (intraTime > wantedTime)
                    {
                        switch (type)
                        {
                            case VideoSource.PositionSeekType.KeyFrame:
                                // Takes the later key only when it is closer. For keys 10:00:00
                                // and 10:00:04 and a wanted time of 10:00:03, the gaps are 3 s and
                                // 1 s, so 10:00:04 is chosen.
                                if (nearIntraVideoFrameTime == DateTime.MinValue || (wantedTime - nearIntraVideoFrameTime).TotalMilliseconds > (intraTime - wantedTime).TotalMilliseconds)
                                {
                                    nearIntraVideoFrameTime = intraTime;
                                }
                                break;
                            case VideoSource.PositionSeekType.After:
                                nearIntraVideoFrameTime = intraTime;
                                break;
                            case VideoSource.PositionSeekType.Previous:
                                // Previous moves forward only when there is no earlier key and the
                                // later one is at most 1 s away. For example, a key at 10:00:02 is
                                // accepted for a wanted time of 10:00:01.5.
                                if (nearIntraVideoFrameTime == DateTime.MinValue && (intraTime - wantedTime).TotalSeconds <= 1)
                                    nearIntraVideoFrameTime = intraTime;
                                break;
                        }
                        break;
                    }
                    // An exact match stops the search at once.
                    nearIntraVideoFrameTime = intraTime;
                    if (nearIntraVideoFrameTime == wantedTime)
                        break;
                }
            }
            if (IsDisposed)
                return -1;
            // After never returns a frame earlier than wantedTime. If every key is before it, the
            // result is -1.
            return nearIntraVideoFrameTime != DateTime.MinValue && !(type == VideoSource.PositionSeekType.After && nearIntraVideoFrameTime < wantedTime) ? intraVideoFramesPositions[nearIntraVideoFrameTime] : -1;
        }
        /// <summary>
        /// позиционирует на фрейм соотв-го времени
        /// </summary>
        protected virtual DateTime SeekTime(DateTime wantedTime)
        {
            if (IsDisposed)
                return DateTime.MinValue;
            DateTime framesLastTime = DateTime.MinValue;
            lock (stream)
            {
                // The caller's position is restored in the finally clause, so this scan is
                // invisible to sequential readers.
                long streamPosition = stream.Position;
                try
                {
                    // Resumes from the last intra frame found, so bytes already indexed are not
                    // scanned again.
                    if (lastIntraVideoFrameTime != DateTime.MinValue)
                    {
                        stream.Seek(intraVideoFramesPositions[lastIntraVideoFrameTime], SeekOrigin.Begin);
                    }
                    else
                    {
                        stream.Seek(firstFramePosition, SeekOrigin.Begin);
                    }
                    long framePosition = stream.Position;
                    using (MP6Frame frame = new MP6Frame())
                    {
                        DateTime time;
                        int headLength = frameHeadLength + extFrameHeadLength;
                        if (headLength > frame_length)
                        {
                            frame_length = headLength;
                            frame_content = new byte[frame_length];
                        }
                        int pos = 0;
                        // Only heads are read and bodies are skipped, which keeps the scan cheap.
                        // A read shorter than the fixed head ends it.
                        while ((pos = stream.Read(frame_content, 0, headLength)) >= frameHeadLength)
                        {
                            if (pos > frameHeadLength)
                            {
                                stream.Seek((long)frameHeadLength - (long)pos, SeekOrigin.Current);
                            }
                            frame.FillHead(frame_content, this, framePosition, pos);
                            // A zero-length body, or one reaching past the end of the file, ends
                            // the scan. No exception is raised for it.
                            if (frame.frameHead.nByteNum < 1 || stream.Position + frame.frameHead.nByteNum > stream.Length)
                                break;
                            stream.Seek(frame.frameHead.nByteNum, SeekOrigin.Current);
                            time = frame.FrameTime;
                            RegFramePosition(frame.Type, time, framePosition);
                            if (framesLastTime == DateTime.MinValue || time > framesLastTime)
                                framesLastTime = time;

                            // The scan stops at the first intra frame at or after wantedTime. That
                            // frame's start becomes the resume point for the next call.
                            if (frame.Type == FrameType.VideoI && time >= wantedTime)
                            {
                                lastIntraVideoFrameTime = time;
                                break;
                            }
                            framePosition = stream.Position;
                            if (IsDisposed)
                                return DateTime.MinValue;
                        }
                        // The index counts as complete only when the file is marked finished and
                        // the scan consumed every byte. A stop at an intra frame or at a bad frame
                        // leaves it incomplete.
                        isIntraVideoFramesPositionCompleted = isFileComplete && framePosition == stream.Length;
                    }
                }
                catch (Exception ex)
                {
                    string str = ex.Message;
                }
                finally
                {
                    stream.Seek(streamPosition, SeekOrigin.Begin);
                }
            }
            // The latest frame time among the frames scanned, or DateTime.MinValue when none was
            // read or the stream is disposed.
            return framesLastTime;
        }
        /// <summary>
        /// регистрация позиции чтения файла
        /// </summary>
        /// <param name="type"></param>
        /// <param name="timestamp"></param>
        protected void RegFramePosition(FrameType type, DateTime timestamp, long position)
        {
            // Only intra video frames are indexed. For a repeated timestamp, the first position
            // stays and later ones are ignored.
            if (type == FrameType.VideoI && !intraVideoFramesPositions.ContainsKey(timestamp))
            {
                intraVideoFramesPositions.Add(timestamp, position);
            }
        }
        /// <summary>
        /// вернет статистику по фреймам
        /// </summary>
        public override FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            if (IsDisposed)
                return null;
            if (stream == null)
                return null;
            // Built once and cached. Later calls return the same collection without touching the
            // file.
            if (frameStatistic == null)
            {
                frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();
                lock (stream)
                {
                    long streamPosition = stream.Position;
                    stream.Seek(firstFramePosition, SeekOrigin.Begin);
                    try
                    {
                        using (MP6Frame frame = new MP6Frame())
                        {
                            DateTime time;
                            int headLength = frameHeadLength + extFrameHeadLength;
                            if (headLength > frame_length)
                            {
                                frame_length = headLength;
                                frame_content = new byte[frame_length];
                            }
                            int pos = 0;
                            while ((pos = stream.Read(frame_content, 0, headLength)) >= frameHeadLength)
                            {
                                if (pos > frameHeadLength)
                                {
                                    stream.Seek((long)frameHeadLength - (long)pos, SeekOrigin.Current);
                                }
                                // The stream sits right after the fixed head here, so subtracting
                                // its length gives the frame's start offset.
                                long framePosition = stream.Position - frameHeadLength;
                                frame.FillHead(frame_content, this, framePosition, pos);
                                stream.Seek(frame.frameHead.nByteNum, SeekOrigin.Current);
                                time = frame.FrameTime;
                                RegFramePosition(frame.Type, time, framePosition);
                                // Adds one entry per frame head read, in file order. The offset is
                                // stored as an int.
                                frameStatistic.Add(new FrameStatisticItem(frame.Type, time, (int)framePosition, frame.Frame_Length, 0, ""));
                                if (IsDisposed)
                                    return null;
                            }
                        }
                    }
                    catch
                    {
                        // On failure the cache is cleared so that the next call rebuilds it from
                        // the start.
                        frameStatistic = null;
                    }
                    finally
                    {
                        stream.Seek(streamPosition, SeekOrigin.Begin);
                    }
                }
            }
            return frameStatistic;
        }
        #endregion public methods
    }
}
