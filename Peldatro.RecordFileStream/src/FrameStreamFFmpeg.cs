/*
 * Exposes a recorded media file, read through the FFmpeg bindings, as a frame stream of raw video
 * and audio packets that carry wall-clock times. OpenFile must run (through Open) before anything
 * else: it opens the container and keeps the last video stream and the last audio stream. It also
 * copies codec extra data, builds frame indexes from the container's index entries, and derives
 * the duration and the first and last frame times. Stream timestamps become times by subtracting
 * first_dts, scaling by time_base and adding the result to firstFrameTime. GetNextFrame reads
 * packets and can merge both streams in time order through per-stream buffers. Every method shares
 * one format context and one reusable packet. Each checks IsDisposed both before and after taking
 * InternalDisposeLockObject, and the scanning methods save and restore the read position around
 * their reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using static Peldatro.FFmpegWrapper.FFmpeg57;
using Peldatro.RecordFileStreamBase;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.RecordFileStream
{
    public class FrameStreamFFmpeg : FrameStream
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Структуры - индексы фрейма

        /// <summary>
        /// One frame-index record: the byte position of the packet in the file, its size, its
        /// timestamp in the stream's time_base units and its frame type.
        /// </summary>
        public struct FrameIndexEntry
        {
            /// <summary>
            /// Holds the low two bits of the native flags_size field. It stays 0 for entries built
            /// from explicit values.
            /// </summary>
            private readonly int flags;
            public long pos;
            public int size;
            public long timestamp;
            public FrameType type;

            /// <summary>
            /// Builds an entry from values that were already decoded, such as a packet seen while
            /// scanning the file.
            /// </summary>
            public FrameIndexEntry(long pos, int size, long timestamp, FrameType frameType)
            {
                this.pos = pos;
                this.size = size;
                this.timestamp = timestamp;
                type = frameType;
                flags = 0;
            }

            /// <summary>
            /// Unpacks a native AVIndexEntry, whose flags_size field packs the size into the upper
            /// bits and the flags into the two lowest bits. For example, flags_size 4005 gives size
            /// 4005 &gt;&gt; 2 = 1001 and flags 4005 &amp; 3 = 1.
            /// </summary>
            public unsafe FrameIndexEntry(AVIndexEntry* index_entry, FrameType frameType = FrameType.Unknown)
                : this((*index_entry).pos, (*index_entry).flags_size >> 2, (*index_entry).timestamp, frameType)
            {
                // When no type was given, bit 0 of the flags decides the type: set gives VideoI
                // and clear gives VideoP. Audio callers pass FrameType.Audio explicitly, so this
                // flag does not override their type.
                flags = (*index_entry).flags_size & 3;
                if (frameType == FrameType.Unknown)
                    type = (flags & 1) == 1 ? FrameType.VideoI : FrameType.VideoP;

            }
        }

        #endregion

        /// <summary>
        /// Ограничение: Различных потоков в одном файле естественно может быть много,
        /// однако он проигрывается лишь как два: видео и аудио, те как последние из трек-индекса
        /// перечисленных в файле.
        /// </summary>
        private int videoStreamId = int.MinValue;

        /// <summary>
        /// int.MinValue is the "no audio stream" sentinel, and every audio path tests against it
        /// before touching audioStream.
        /// </summary>
        private int audioStreamId = int.MinValue;
        /// <summary>
        /// Key-frame entries in the order they were appended. RegFramePosition appends only
        /// positions beyond the last one, and GetNearIntraPosition binary-searches this list by
        /// timestamp. The field is not readonly because CopyTo replaces it on a clone.
        /// </summary>
        private List<FrameIndexEntry> keyFrameIndex = new List<FrameIndexEntry>();
        /// <summary>
        /// All video entries from the container index, extended later by GetFrameStatistic.
        /// GetVideoTimestampByPosition binary-searches it by pos, so that search depends on the
        /// entries being in ascending position order.
        /// </summary>
        private readonly List<FrameIndexEntry> videoFrameIndex = new List<FrameIndexEntry>();
        private readonly List<FrameIndexEntry> audioFrameIndex = new List<FrameIndexEntry>();

        public List<FrameIndexEntry> VideoFrameIndex => videoFrameIndex;

        public List<FrameIndexEntry> AudioFrameIndex => audioFrameIndex;

        /// <summary>
        /// Set by avformat_open_input in OpenFile and released and nulled in Close. All reads and
        /// seeks go through it, which is why they run under InternalDisposeLockObject.
        /// </summary>
        private unsafe AVFormatContext* formatCtx;

        /// <summary>
        /// These codec and stream pointers point into structures owned by formatCtx, so they are
        /// only meaningful while the file is open.
        /// </summary>
        private unsafe AVCodecContext* videoCodecCtx;
        private unsafe AVStream* videoStream;
        /// <summary>
        /// The single packet reused by every read. It is allocated at the end of OpenFile,
        /// unreferenced after each av_read_frame and freed in Close.
        /// </summary>
        private unsafe AVPacket* packet;


        /// <summary>
        /// Stays null when the file has no audio stream, and WaveFormat relies on that null.
        /// </summary>
        private unsafe AVCodecContext* audioCodecCtx;
        private unsafe AVStream* audioStream;

        /// <summary>
        /// A 1/1,000,000 time base, so av_rescale_q converts into microseconds and a following
        /// division by 1000 gives milliseconds.
        /// </summary>
        private AVRational constTimeBase = new AVRational {den = 1000000, num = 1};

        /// <summary>
        /// True when the video stream had index entries at open. GetNearIntraPosition then does not
        /// scan beyond the index, and GetFrameAttribute takes the time of packets inside the
        /// indexed range from the index by position.
        /// </summary>
        private bool isIndexEntriesExists = false;

        /// <summary>
        /// Set to 8 for .avi files and 0 otherwise. It is added to index positions so they match
        /// the stream positions used in the frame statistic.
        /// </summary>
        private int frameTagHeadLength;

        /// <summary>
        /// False when first_dts is long.MinValue (FFmpeg's no-timestamp value). Timestamps are then
        /// converted without subtracting a starting offset.
        /// </summary>
        private bool isVideoFirstDtsValid;
        private bool isAudioFirstDtsValid;

        public static long createdFFmpegFileCounter = 0;
        public static long disposedFFmpegFileCounter = 0;

        /// <summary>
        /// Copies of packets read while merging both streams in GetNextFrame. They are released by
        /// ClearTemporarilyStoredPackets on every seek and on Close.
        /// </summary>
        private List<Package> videoTemporarilyStoredPackets = new List<Package>();
        private List<Package> audioTemporarilyStoredPackets = new List<Package>();

        /// <summary>
        /// Built lazily on the first get from the audio codec context and cached in waveFormatEx.
        /// It stays null when there is no audio stream.
        /// </summary>
        public override unsafe WaveFormatEx WaveFormat
        {
            get
            {
                if (waveFormatEx == null && audioCodecCtx != null)
                {
                    waveFormatEx = new WaveFormatEx();
                    waveFormatEx.wBitsPerSample = (short) audioCodecCtx->bits_per_coded_sample;
                    waveFormatEx.nChannels = (short) audioCodecCtx->channels;
                    waveFormatEx.nSamplesPerSec = audioCodecCtx->sample_rate;
                    // Block align is bytes per sample, rounded up, times channels. For example, 12
                    // bits and 2 channels give ceil(1.5) * 2 = 4.
                    waveFormatEx.nBlockAlign =
                        (short) (Math.Ceiling(waveFormatEx.wBitsPerSample / 8d) * waveFormatEx.nChannels);
                    // Takes the low 16 bits of the codec tag. A zero tag falls back to the tag
                    // derived from AudioFormat.
                    waveFormatEx.wFormatTag = (AudioFormatTag) (ushort) audioCodecCtx->codec_tag;
                    if (waveFormatEx.wFormatTag == 0)
                        waveFormatEx.wFormatTag = AudioFormat.ToAudioFormatTag();
                }

                return waveFormatEx;
            }
        }

        /// <summary>
        /// Whole frames per second from avg_frame_rate, falling back to r_frame_rate. Integer
        /// division truncates, so 30000/1001 gives 29. The result is 0 when there is no video
        /// stream or both denominators are 0, and GetVideoTimestampByTime treats 0 as unknown.
        /// </summary>
        public override unsafe int VideoFrameRate
        {
            get
            {
                if (videoStreamId != int.MinValue)
                {
                    if (videoStream->avg_frame_rate.den > 0)
                        return videoStream->avg_frame_rate.num / videoStream->avg_frame_rate.den;
                    if (videoStream->r_frame_rate.den > 0)
                        return videoStream->r_frame_rate.num / videoStream->r_frame_rate.den;
                }

                return 0;
            }
        }

        /// <summary>
        /// The getter returns the video stream's current DTS in its time_base units, or -1 without
        /// a video stream. The setter seeks the video stream with AVSEEK_FLAG_ANY, so it may land
        /// on a non-key frame.
        /// </summary>
        public override unsafe long StreamPosition
        {
            get
            {
                if (videoStream == null)
                    return -1L;
                return videoStream->cur_dts;
            }
            set
            {
                // A value of -1 is ignored, and exceptions from the seek are swallowed, so the
                // setter never throws.
                if (value != -1L)
                {
                    try
                    {
                        FFmpeg57.av_seek_frame(formatCtx, videoStreamId, value, AVSeekFlags.AVSEEK_FLAG_ANY);
                    }
                    catch
                    {
                    }
                }
            }
        }

        public FrameStreamFFmpeg(FileInfo fileInfo)
            : this(fileInfo, DateTime.MinValue)
        {
        }

        /// <summary>
        /// Only records the file identity and the registration time; nothing is opened until Open.
        /// DateTime.MinValue tells OpenFile to use the file's creation time as firstFrameTime
        /// instead.
        /// </summary>
        public FrameStreamFFmpeg(FileInfo fileInfo, DateTime fileRegistrationTime)
        {
            try
            {
                firstFrameTime = fileRegistrationTime;
                this.fileInfo = fileInfo;
                FileName = fileInfo.Name;
                FileFullName = fileInfo.FullName;
            }
            catch
            {
                // Any failure here, such as a null fileInfo, disposes the instance before the
                // exception propagates.
                Dispose();
                throw;
            }
        }

        public FrameStreamFFmpeg(string fileName)
            : this(fileName, DateTime.MinValue)
        {
        }

        /// <summary>
        /// The FileInfo is created before the try in the delegated constructor, so an invalid path
        /// throws without reaching its Dispose.
        /// </summary>
        public FrameStreamFFmpeg(string fileName, DateTime fileRegistrationTime)
            : this(new FileInfo(fileName), fileRegistrationTime)
        {
        }

        /// <summary>
        /// The base class receives the options first. OpenFile then runs under openFileSyncObject
        /// only while the stream is not open, so repeated Open calls do not reopen the file.
        /// </summary>
        public override void Open(bool withAudioCompensation, bool withoutIndexTable, bool withVideoCompensation)
        {
            base.Open(withAudioCompensation, withoutIndexTable, withVideoCompensation);
            lock (openFileSyncObject)
            {
                if (!IsOpen)
                    OpenFile();
            }
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the catch blocks below receive an
        /// AccessViolationException raised inside native FFmpeg calls. Such exceptions are then
        /// wrapped in FFmpegInternalException. Every failure path disposes the instance before
        /// throwing.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private unsafe void OpenFile()
        {
            // The check is repeated inside the lock because the instance may be disposed while
            // this thread waits for the lock.
            if (IsDisposed) return;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) return;

                var analizeMetadataDuration = DateTime.Now;
                if (Path.GetExtension(fileInfo.Name).ToLower() == ".avi") frameTagHeadLength = 8;

                try
                {
                    // A missing file throws FileMissingException, but the general catch below
                    // wraps it, so callers receive a FileOpeningException with it as the inner
                    // exception.
                    if (!ToolsClass.PathFileExists(FileFullName))
                    {
                        throw new FileMissingException(fileInfo.FullName);
                    }

                    // fixed pins the field so that native code can write the new context pointer
                    // into it. A nonzero result throws a FileOpeningException, which the matching
                    // catch rethrows unwrapped.
                    fixed (AVFormatContext** pFormatCtx = &formatCtx)
                    {
                        if (FFmpeg57.avformat_open_input(pFormatCtx, FileFullName, IntPtr.Zero, null) != 0)
                        {
                            throw new FileOpeningException(FileFullName);
                        }
                    }
                    OperationStatistic.OpenStreamDuration = DateTime.Now - analizeMetadataDuration;
                }
                catch (System.Threading.ThreadAbortException exc)
                {
                    Dispose();
                    throw exc;
                }
                catch (FileOpeningException exc)
                {
                    Dispose();
                    throw exc;
                }
                catch (Exception exc)
                {
                    Dispose();
                    // Access violations from native code are replaced by FFmpegInternalException
                    // before being wrapped with the file name.
                    Exception handledException = exc is AccessViolationException
                        ? new FFmpegInternalException("AccessViolationException", exc.Message)
                        : exc;
                    throw new FileOpeningException(FileFullName, handledException);
                }

                analizeMetadataDuration = DateTime.Now;

                try
                {
                    // Fills in the codec parameters of each stream. A failure is caught below and
                    // rethrown as a VideoStreamNotFoundException.
                    if (FFmpeg57.avformat_find_stream_info(formatCtx, null) < 0)
                    {
                        throw new StreamInfoNotFoundException(FileFullName);
                    }

                    // Each later stream of the same media type overwrites the earlier choice, so
                    // the last video and last audio streams in the file are the ones kept.
                    for (int i = 0; i < formatCtx->nb_streams; i++)
                    {
                        var stream = formatCtx->streams[i];
                        var codecCtx = stream->codec;
                        if (codecCtx->codec_type == AVMediaType.AVMEDIA_TYPE_VIDEO)
                        {
                        
                            videoStreamId = i;
                            videoStream = stream;
                            videoCodecCtx = codecCtx;

                            // Подтверждаем таймкоды, как будто файл начинается с 0 таймкода
                            // (для dav это уже присутствует. а для ts - нет, но вроде наличие этой строчки не сказывается на нативных ts файлах)
                            if (Path.GetExtension(fileInfo.Name).ToLower() != ".ts")
                                FFmpeg57.av_seek_frame(formatCtx, videoStreamId, 0, default(AVSeekFlags));

                            // The extra data is copied into a managed array so that it outlives
                            // the native codec context.
                            videoResolution = new VideoResolution(videoCodecCtx->width, videoCodecCtx->height);
                            videoFormat = videoCodecCtx->codec_id.ToStreamFormat();

                            if (videoCodecCtx->extradata != null && videoCodecCtx->extradata_size > 0)
                            {
                                videoCodecExtraData = new Byte[videoCodecCtx->extradata_size];
                                Marshal.Copy((IntPtr) videoCodecCtx->extradata, videoCodecExtraData, 0,
                                    videoCodecCtx->extradata_size);
                            }
                        }
                        else if (codecCtx->codec_type == AVMediaType.AVMEDIA_TYPE_AUDIO)
                        {
                            audioStreamId = i;
                            audioStream = stream;
                            audioCodecCtx = codecCtx;

                            audioFormat = audioCodecCtx->codec_id.ToStreamFormat();
                            // Extra data is copied only when both the pointer and the size show
                            // that some is present.
                            if (audioCodecCtx->extradata != null && audioCodecCtx->extradata_size > 0)
                            {
                                audioCodecExtraData = new Byte[audioCodecCtx->extradata_size];
                                Marshal.Copy((IntPtr) audioCodecCtx->extradata, audioCodecExtraData, 0,
                                    audioCodecCtx->extradata_size);
                            }
                        }

                        // Вычисляем длину
                        var streamDuration = FFmpeg57.av_rescale_q(stream->duration, stream->time_base, constTimeBase) / 1000;
                        // streamDuration is in milliseconds. For example, a duration of 900000 at
                        // time_base 1/90000 becomes 10,000,000 µs and then 10000 ms. duration
                        // keeps the largest value over all streams.
                        if (duration < streamDuration) duration = streamDuration;
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    Dispose();
                    throw;
                }
                catch (Exception exc)
                {
                    Dispose();
                    Exception handledException = exc is AccessViolationException
                        ? new FFmpegInternalException("AccessViolationException", exc.Message)
                        : exc;
                    // Every failure during stream discovery, including a missing stream info,
                    // reaches callers as a VideoStreamNotFoundException.
                    throw new VideoStreamNotFoundException(FileFullName, handledException);
                }

                // MPEG-4 video whose pixel format is unset is given YUV420P.
                if (videoCodecCtx != null && videoCodecCtx->pix_fmt == AVPixelFormat.AV_PIX_FMT_NONE &&
                    videoCodecCtx->codec_id == AVCodecID.AV_CODEC_ID_MPEG4)
                    videoCodecCtx->pix_fmt = AVPixelFormat.AV_PIX_FMT_YUV420P;

                // This flag controls both index building here and later how GetFrameAttribute and
                // GetNearIntraPosition behave.
                isIndexEntriesExists = videoStream != null && videoStream->nb_index_entries > 0;
                
                if (isIndexEntriesExists)
                {
                    // Walks the native index array by incrementing the pointer. Each entry takes
                    // its type from its key-frame flag, and key entries are also added to
                    // keyFrameIndex. The first entry sets firstFramePosition while it is still -1.
                    AVIndexEntry* index_entry = videoStream->index_entries;
                    if (videoStream->nb_index_entries > 0) videoFrameIndex.Capacity = videoStream->nb_index_entries;
                    for (int i = 0; i < videoStream->nb_index_entries; i++)
                    {
                        var keyFrame = new FrameIndexEntry(index_entry);
                        if (firstFramePosition == -1L)
                            firstFramePosition = keyFrame.pos;

                        videoFrameIndex.Add(keyFrame);
                        if (keyFrame.type == FrameType.VideoI)
                            keyFrameIndex.Add(keyFrame);
                        
                        index_entry++;
                    }
                    
                    // Audio index entries are read only when the video stream has an index, and
                    // each one is typed Audio.
                    if (audioStreamId != Int32.MinValue)
                    {
                        if (audioStream->nb_index_entries > 0)
                            audioFrameIndex.Capacity = audioStream->nb_index_entries;
                        index_entry = audioStream->index_entries;
                        for (int i = 0; i < audioStream->nb_index_entries; i++)
                        {
                            var audioFrame = new FrameIndexEntry(index_entry, frameType: FrameType.Audio);
                            audioFrameIndex.Add(audioFrame);
                            index_entry++;
                        }
                    }
                }

                // With no registration time given, the file's creation time becomes the origin of
                // every computed frame time.
                if (firstFrameTime == DateTime.MinValue)
                    firstFrameTime = fileInfo.CreationTime;
                
                if (videoStream != null && videoStream->duration < 0)
                    throw new GetVideoStreamDurationException(FileFullName);

                // The last video time converts duration + first_dts. For example, first_dts 3000
                // and duration 900000 at 1/90000 give timestamp 903000, offset 900000 and
                // firstFrameTime + 10000 ms.
                if (videoStreamId != Int32.MinValue)isVideoFirstDtsValid = videoStream->first_dts != long.MinValue;
                var lastVideoFrameTime = videoStreamId != Int32.MinValue ?
                    GetVideoTimeByTimestamp(videoStream->duration + (isVideoFirstDtsValid ? videoStream->first_dts : 0L)) 
                    : DateTime.MinValue;

                if (audioStreamId != Int32.MinValue)isAudioFirstDtsValid = audioStream->first_dts != long.MinValue;
                // The audio end time is computed only when the audio stream reports a positive
                // duration.
                var lastAudioFrameTime = audioStreamId != Int32.MinValue && audioStream->duration > 0 ?
                    GetAudioTimeByTimestamp(audioStream->duration + (isAudioFirstDtsValid ? audioStream->first_dts : 0L))
                    : DateTime.MinValue;

                // lastFrameTime is whichever of the video and audio end times is later.
                lastFrameTime = lastVideoFrameTime < lastAudioFrameTime ? lastAudioFrameTime : lastVideoFrameTime;
                
                // The fallback is the container duration, which FFmpeg gives in microseconds, so
                // dividing by 1000 yields milliseconds.
                if(duration == 0) duration = formatCtx->duration / 1000;

                // The packet is allocated only after metadata succeeded, and isOpen is set last,
                // so a failed open never looks open.
                packet = FFmpeg57.av_packet_alloc();
                
                OperationStatistic.AnalizeMetadataDuration = DateTime.Now - analizeMetadataDuration;
                
                isOpen = true;

                if (log.IsDebugEnabled)
                    log.DebugFormat(Messages.Log_FrameStreamOpen, FileFullName, MethodBase.GetCurrentMethod().DeclaringType);
            }

            ParseFileName();
        }

        /// <summary>
        /// Возвращает временную метку ключевого кадра, ближайшего к заданному времени.
        /// </summary>
        public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType type)
        {
            // Returns -1 when the instance is disposed or when the time cannot be converted
            // because the frame rate is unknown.
            if (IsDisposed) return -1;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) return -1;
                // Converts the wanted time into video time_base ticks. keyFrameIndex stores
                // timestamps in the same ticks.
                long targetTimestamp = GetVideoTimestampByTime(wantedTime);
                if (targetTimestamp == -1)
                    return -1;

                // Without any known key frame, or with the target past the last one, the lookup
                // either gives up (the index already covers the file) or scans forward with
                // SeekPosition. That scan appends key frames up to the first one at or after the
                // target.
                if (keyFrameIndex.Count == 0 ||
                    targetTimestamp > keyFrameIndex[keyFrameIndex.Count - 1].timestamp)
                {
                    if (isIndexEntriesExists)
                        return -1;

                    var seekPosition = SeekPosition(wantedTime);

                    switch (type)
                    {
                        // After the scan, the second-to-last key frame is the one before the frame
                        // that ended the scan.
                        case PositionSeekType.Previous:
                            if (keyFrameIndex.Count > 1)
                                seekPosition = keyFrameIndex[keyFrameIndex.Count - 2].timestamp;
                            else
                                seekPosition = -1;
                            break;

                        case PositionSeekType.KeyFrame:
                            // Picks the earlier key frame when it is strictly closer. For key
                            // frames at 90000 and 180000 and a target of 100000, 10000 < 80000, so
                            // 90000 is returned.
                            if ((keyFrameIndex.Count > 1) &&
                                ((targetTimestamp - keyFrameIndex[keyFrameIndex.Count - 2].timestamp) <
                                    (keyFrameIndex[keyFrameIndex.Count - 1].timestamp - targetTimestamp)))
                                seekPosition = keyFrameIndex[keyFrameIndex.Count - 2].timestamp;
                            break;
                    }
                    return seekPosition;
                }

                // Бинарный поиск ближайшего ключевого кадра
                int l = -1;
                // Binary search invariant: entries at l (or l = -1) are before the target and
                // entries at r (or r = Count) are after it. The loop stops on an exact hit or when
                // l and r are adjacent.
                int r = keyFrameIndex.Count;
                int m = 0;
                // For example, with timestamps 0, 90000, 180000 and target 100000: m = 1 sets l =
                // 1, then m = 2 sets r = 2, and the loop ends with l = 1 and r = 2.
                while ((r - l) > 1)
                {
                    //[{{ Рассчет центрального (медианного)
                    m = (l + r) >> 1;
                    //}} Рассчет центрального (медианного)]
                    if (keyFrameIndex[m].timestamp == targetTimestamp)
                        break;

                    // The loop breaks on equality before reaching these tests, so exactly one of
                    // them moves a bound.
                    if (keyFrameIndex[m].timestamp >= targetTimestamp)
                        r = m;
                    if (keyFrameIndex[m].timestamp <= targetTimestamp)
                        l = m;
                }

                // m keeps the last probed index, so an exact hit found by the loop is returned
                // directly.
                if (keyFrameIndex[m].timestamp == targetTimestamp)
                    return keyFrameIndex[m].timestamp;

                // AtThePrevious returns the key frame before the target, and any other type
                // returns the one after it. The earlier range check ensures r stays within the
                // list; when the target lies before the first key frame (l is -1) the first key
                // frame is returned for every type.
                return keyFrameIndex[type == PositionSeekType.Previous && l != -1 ? l : r].timestamp;
            }
        }

        /// <summary>
        /// Rewinds to the start, then reads the first frame. The video stream is seeked unless only
        /// audio is wanted, and the audio stream is seeked for Audio or Unknown; a failed seek
        /// returns false. Buffered packets are discarded so nothing read before the rewind is
        /// returned.
        /// </summary>
        public override unsafe bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            if (IsDisposed)
                return false;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;

                if (type != FrameType.Audio &&
                    (videoStreamId == Int32.MinValue || FFmpeg57.av_seek_frame(
                        formatCtx, videoStreamId, 0, AVSeekFlags.AVSEEK_FLAG_ANY) < 0)
                )
                {
                    return false;
                }

                if (type == FrameType.Audio && audioStreamId == Int32.MinValue)
                    return false;

                if (
                    (type == FrameType.Unknown
                        || type == FrameType.Audio)
                    &&
                    (audioStreamId != Int32.MinValue && FFmpeg57.av_seek_frame(
                        formatCtx, audioStreamId, 0, AVSeekFlags.AVSEEK_FLAG_ANY) < 0)
                )
                {
                    return false;
                }

                ClearTemporarilyStoredPackets();
            }

            // This call is outside the lock. GetNextFrame takes the lock again and checks disposal
            // itself.
            return GetNextFrame(frame, type);
        }

        /// <summary>
        /// streamIndex stays -1 for Unknown and any other unlisted type, meaning packets from any
        /// stream are accepted. Asking for a stream the file lacks returns false at once.
        /// </summary>
        public override unsafe bool GetNextFrame(RawFrame frame, FrameType type)
        {
            int streamIndex = -1;
            switch (type)
            {
                case FrameType.Video:
                case FrameType.VideoI:
                case FrameType.VideoP:
                    if (videoStreamId == Int32.MinValue) return false;
                    streamIndex = videoStreamId;
                    break;

                case FrameType.Audio:
                    if (audioStreamId == Int32.MinValue) return false;
                    streamIndex = audioStreamId;
                    break;
            }

            if (IsDisposed)
                return false;

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;

                FrameType tempFrameType = FrameType.Unknown;
                DateTime tempTimestamp = DateTime.MinValue;
                bool success = false;
                long timestamp = -1;
                try
                {
                    // Reads while no frame has been delivered and at least one buffer is still
                    // empty. Once both buffers hold a packet, no further packet is read and the
                    // choice is made from the buffers.
                    while (
                        !success &&
                        ((videoTemporarilyStoredPackets.Count == 0 || audioTemporarilyStoredPackets.Count == 0)
                         && FFmpeg57.av_read_frame(formatCtx, packet) >= 0)
                    )
                    {
                        try
                        {
                            // When a specific stream is wanted, packets of other streams are
                            // skipped and only unreferenced.
                            if (streamIndex == -1 || packet->stream_index == streamIndex)
                            {
                                GetFrameAttribute(packet, ref tempFrameType, ref tempTimestamp, ref timestamp);
                                // The packet is handed over directly when a stream was named or
                                // when the file has only one of the two media types. Otherwise
                                // both streams are present and the packet is buffered for
                                // ordering.
                                if (streamIndex != -1 || audioStreamId == int.MinValue || videoStreamId == int.MinValue)
                                {
                                    frame.Fill(new IntPtr(packet->data), packet->size, tempFrameType, tempTimestamp,
                                        this);
                                    // The stream timestamp is cast to uint, so values above
                                    // uint.MaxValue wrap.
                                    frame.TimeStamp = (uint) timestamp;
                                    success = true;
                                }
                                else
                                {
                                    // Package copies the packet bytes into its own unmanaged
                                    // buffer because the packet is unreferenced in the finally
                                    // below.
                                    var package = new Package
                                    {
                                        FrameType = tempFrameType,
                                        FrameTime = tempTimestamp,
                                        Timestamp = timestamp
                                    };
                                    package.FillContent(new IntPtr(packet->data), packet->size);

                                    if (packet->stream_index == videoStreamId)
                                        videoTemporarilyStoredPackets.Add(package);
                                    else
                                        audioTemporarilyStoredPackets.Add(package);
                                }
                            }
                        }
                        finally
                        {
                            try
                            {
                                // Every packet read is unreferenced, whether it was used, buffered
                                // or skipped, and errors from the unref are ignored.
                                FFmpeg57.av_packet_unref(packet);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Buffered packets are served one per call, including after av_read_frame
                    // reports the end of the file, until both buffers are empty.
                    if (!success)
                    {
                        Package temporarilyStoredPackage = null;
                        if (videoTemporarilyStoredPackets.Count > 0 && audioTemporarilyStoredPackets.Count > 0)
                        {
                            // The packet with the earlier frame time goes first, and video wins a
                            // tie.
                            if (videoTemporarilyStoredPackets[0].FrameTime <=
                                audioTemporarilyStoredPackets[0].FrameTime)
                            {
                                temporarilyStoredPackage = videoTemporarilyStoredPackets[0];
                                videoTemporarilyStoredPackets.Remove(temporarilyStoredPackage);
                            }
                            else
                            {
                                temporarilyStoredPackage = audioTemporarilyStoredPackets[0];
                                audioTemporarilyStoredPackets.Remove(temporarilyStoredPackage);
                            }
                        }
                        else if (videoTemporarilyStoredPackets.Count > 0)
                        {
                            temporarilyStoredPackage = videoTemporarilyStoredPackets[0];
                            videoTemporarilyStoredPackets.Remove(temporarilyStoredPackage);
                        }
                        else if (audioTemporarilyStoredPackets.Count > 0)
                        {
                            temporarilyStoredPackage = audioTemporarilyStoredPackets[0];
                            audioTemporarilyStoredPackets.Remove(temporarilyStoredPackage);
                        }

                        if (temporarilyStoredPackage != null)
                        {
                            frame.Fill(temporarilyStoredPackage.ContentPtr, temporarilyStoredPackage.ContentLength,
                                temporarilyStoredPackage.FrameType, temporarilyStoredPackage.FrameTime, this);
                            frame.TimeStamp = (uint) temporarilyStoredPackage.Timestamp;
                            success = true;
                        }
                    }

                    if (success)
                    {
                        // Only video frames update streamTime, and the value comes from the last
                        // packet read.
                        if (frame.IsVideo)
                            streamTime = tempTimestamp;
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions are published through ExceptionManager instead of being thrown,
                    // and the current success value is returned.
                    ExceptionManager.Publish(
                        new ReadingNextFrameException(IP, FileFullName, exc)
                    );
                }

                return success;
            }
        }

        /// <summary>
        /// position is a video timestamp in time_base ticks. The seek uses AVSEEK_FLAG_ANY, so the
        /// frame read next need not be a key frame. The nested lock in GetNextFrame does not block
        /// because C# locks are reentrant on the same thread.
        /// </summary>
        public override unsafe bool GetFrame(long position, RawFrame frame)
        {
            if (IsDisposed)
                return false;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;

                if (FFmpeg57.av_seek_frame(formatCtx, videoStreamId, position, AVSeekFlags.AVSEEK_FLAG_ANY) < 0)
                    return false;

                ClearTemporarilyStoredPackets();

                return GetNextFrame(frame, FrameType.Video);
            }
        }

        /// <summary>
        /// Scans forward from the current read position, registering each video key frame in
        /// keyFrameIndex. It stops at the first key frame whose time is at or after wantedTime and
        /// returns that packet's raw dts, or -1 when no key frame was read. The read position is
        /// saved before the scan and restored afterwards.
        /// </summary>
        private unsafe long SeekPosition(DateTime wantedTime)
        {
            if (IsDisposed)
                return -1;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return -1;
                long res = -1;

                long saveVideoPosition = -1;
                long saveAudioPosition = -1;
                try
                {
                    // The audio position is saved only when there is no video stream.
                    if (videoStream != null)
                        saveVideoPosition = videoStream->cur_dts; // Вообще этот способ сохранения выбран потому, что сохранение при помощи av_seek_frame(с AVSEEK_FLAG_BACKWARD вдруг - возможно с тем же успехом) может сделать поиск значительно медленнее(из-за нарушений ограничения в 8К кадров) и главное - не факт, что при сохранении позиция вернется в прежнее положение(что важно для записей с камер)
                    else if (audioStream != null)
                        saveAudioPosition = audioStream->cur_dts;

                    while (FFmpeg57.av_read_frame(formatCtx, packet) >= 0)
                    {
                        try
                        {
                            //Пока что для видео всё в порядке, если будет надо, то что-то будет сделано и для аудио
                            if (packet->stream_index == videoStreamId)
                            {
                                // A negative dts (the no-timestamp value) falls back to pts when
                                // the packet is registered and its time compared.
                                long dts = packet->dts < 0 ? packet->pts : packet->dts;
                                if ((packet->flags & 1) == 1) /* is key */
                                {
                                    RegFramePosition(FrameType.VideoI, dts, packet->pos, packet->size);

                                    res = packet->dts;

                                    if (GetVideoTimeByTimestamp(dts) >= wantedTime) break;
                                }
                            }
                        }
                        finally
                        {
                            FFmpeg57.av_packet_unref(packet);
                        }
                    }
                }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(
                        new ReadingNextFrameException(IP, FileFullName, exc)
                    );
                }
                finally
                {
                    // Restores exactly one stream's position: the video one when it was saved,
                    // otherwise the audio one.
                    if (saveVideoPosition > -1)
                        FFmpeg57.av_seek_frame(formatCtx, videoStreamId, saveVideoPosition,
                            AVSeekFlags.AVSEEK_FLAG_ANY);
                    else if (saveAudioPosition > -1)
                        FFmpeg57.av_seek_frame(formatCtx, audioStreamId, saveAudioPosition,
                            AVSeekFlags.AVSEEK_FLAG_ANY);
                }

                return res;
            }
        }

        /// <summary>
        /// Built once and then cached in frameStatistic. Items for the indexed video and audio
        /// entries come first, and their stream positions are offset by frameTagHeadLength. Both
        /// streams are then rescanned from near the end of their index to the end of the file. New
        /// packets are added, and items already present are matched by stream position and get
        /// their time and type corrected. The read positions are restored at the end.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override unsafe FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            if (frameStatistic == null)
            {
                var createFrameStatisticDuration = DateTime.Now;

                long videoI_FramePosition = -1;
                long audioI_FramePosition = -1;

                frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();
                if (videoFrameIndex.Count > 0)
                {
                    foreach (var frameDescriptor in videoFrameIndex)
                    {
                        frameStatistic.Add(
                            new FrameStatisticItem(
                                type: frameDescriptor.type,
                                frameTime: GetVideoTimeByTimestamp(frameDescriptor.timestamp),
                                streamPosition: (int) (frameDescriptor.pos + frameTagHeadLength),
                                size: frameDescriptor.size,
                                streamId: (short) videoStreamId,
                                filePath: fileInfo.FullName
                            )
                        );
                    }

                    // The rescan starts at the second-to-last indexed timestamp, or at 0 when the
                    // index has a single entry. It stays -1 with an empty index, and then no seek
                    // is made, so reading begins at the current position.
                    videoI_FramePosition = videoFrameIndex.Count > 1
                        ? videoFrameIndex[videoFrameIndex.Count - 2].timestamp
                        : 0;
                }

                if (audioFrameIndex.Count > 0)
                {
                    foreach (var frameDescriptor in audioFrameIndex)
                    {
                        frameStatistic.Add(
                            new FrameStatisticItem(
                                type: frameDescriptor.type,
                                frameTime: GetAudioTimeByTimestamp(frameDescriptor.timestamp),
                                streamPosition: (int) (frameDescriptor.pos + frameTagHeadLength),
                                size: frameDescriptor.size,
                                streamId: (short) audioStreamId,
                                filePath: fileInfo.FullName
                            )
                        );
                    }

                    audioI_FramePosition = audioFrameIndex.Count > 1
                        ? audioFrameIndex[audioFrameIndex.Count - 2].timestamp
                        : 0;
                }
                // Only the rescan runs under the lock; the index-based items above are built
                // without it.
                lock (InternalDisposeLockObject)
                {
                    if (!IsDisposed)
                    {
                        FrameType frameType = FrameType.Unknown;
                        DateTime frameTime = DateTime.MinValue;

                        long saveVideoPosition = -1;
                        long saveAudioPosition = -1;
                        long timestamp = 0;

                        try
                        {
                            if (videoStream != null)
                            {
                                saveVideoPosition = videoStream->cur_dts;

                                if (videoI_FramePosition != -1)
                                    FFmpeg57.av_seek_frame(
                                        formatCtx, videoStreamId, videoI_FramePosition, AVSeekFlags.AVSEEK_FLAG_ANY
                                    );
                            }

                            if (audioStream != null)
                            {
                                saveAudioPosition = audioStream->cur_dts;

                                if (audioI_FramePosition != -1)
                                    FFmpeg57.av_seek_frame(
                                        formatCtx, audioStreamId, audioI_FramePosition, AVSeekFlags.AVSEEK_FLAG_ANY
                                    );
                            }
                            while (FFmpeg57.av_read_frame(formatCtx, packet) >= 0)
                            {
                                try
                                {
                                    GetFrameAttribute(packet, ref frameType, ref frameTime, ref timestamp);

                                    // Packets of any non-audio stream are attributed to the video
                                    // stream id, matching how GetFrameAttribute types them.
                                    var newItem = new FrameStatisticItem(
                                        type: frameType, frameTime: frameTime,
                                        streamPosition: (int) packet->pos, size: packet->size,
                                        streamId: (short) (frameType == FrameType.Audio ? audioStreamId : videoStreamId),
                                        filePath: fileInfo.FullName
                                    );
                                    // Each packet read is also appended to the matching frame
                                    // index when its position is new there.
                                    if (newItem.type == FrameType.Audio)
                                        AddFrameToFrameIndex(audioFrameIndex, newItem, packet->dts);
                                    else
                                        AddFrameToFrameIndex(videoFrameIndex, newItem, packet->dts);

                                    // A linear search over all existing items for each packet,
                                    // keyed on the raw packet position.
                                    var existsItem = frameStatistic.FirstOrDefault(
                                        si => si.streamPosition == newItem.streamPosition
                                    );
                                    if (existsItem == null)
                                        frameStatistic.Add(newItem);
                                    else
                                    {
                                        existsItem.frameTime = frameTime;
                                        //Если I-кадр есть, а его тип - не I-кадр
                                        if (existsItem.type != newItem.type)
                                        {
                                            // A missing key frame comes back as the default struct
                                            // with pos 0, hence the pos > 0 test. A key frame
                                            // stored at position 0 is therefore never removed
                                            // here.
                                            var keyFrame = keyFrameIndex.FirstOrDefault(kf =>
                                                kf.pos + frameTagHeadLength == existsItem.streamPosition);
                                            if (keyFrame.pos > 0)
                                                keyFrameIndex.Remove(keyFrame);

                                            existsItem.type = newItem.type; //Обновление типа
                                        }
                                    }
                                }
                                finally
                                {
                                    FFmpeg57.av_packet_unref(packet);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            ExceptionManager.Publish(
                                new ReadingNextFrameException(IP, FileFullName, exc)
                            );
                        }
                        finally
                        {
                            // Unlike SeekPosition, both stream positions are restored when they
                            // were saved.
                            if (saveVideoPosition > -1)
                                FFmpeg57.av_seek_frame(formatCtx, videoStreamId, saveVideoPosition,
                                    AVSeekFlags.AVSEEK_FLAG_ANY);
                            if (saveAudioPosition > -1)
                                FFmpeg57.av_seek_frame(formatCtx, audioStreamId, saveAudioPosition,
                                    AVSeekFlags.AVSEEK_FLAG_ANY);
                        }
                    }
                }

                OperationStatistic.CreateFrameStatisticDuration = DateTime.Now - createFrameStatisticDuration;
            }

            return frameStatistic;
        }

        /// <summary>
        /// Appends an entry unless one with the same position exists. The new entry goes to the end
        /// of the list without being sorted in.
        /// </summary>
        private void AddFrameToFrameIndex(List<FrameIndexEntry> frameIndex, FrameStatisticItem frameStatisticItem, long timestamp)
        {
            if (!frameIndex.Any(i => i.pos == frameStatisticItem.streamPosition))
                frameIndex.Add(new FrameIndexEntry((long)frameStatisticItem.streamPosition,
                               frameStatisticItem.size, timestamp, frameStatisticItem.type));
        }

        /// <summary>
        /// Derives a packet's type, wall-clock time and raw timestamp (dts, or pts when dts is
        /// negative). Packets from the audio stream are Audio. Every other packet is VideoI or
        /// VideoP by its key flag. Video packets inside the indexed range take their time from the
        /// index by position and return early, without key-frame registration. Later video key
        /// frames are registered in keyFrameIndex.
        /// </summary>
        private unsafe void GetFrameAttribute(AVPacket* packet, ref FrameType frameType,
            ref DateTime frameTime, ref long timestamp)
        {
            timestamp = packet->dts < 0 ? packet->pts : packet->dts;
            frameType = FrameType.Unknown;
            frameTime = DateTime.MinValue;

            if (packet->stream_index == audioStreamId)
            {
                frameType = FrameType.Audio;
                if (frameTime == DateTime.MinValue)
                    frameTime = GetAudioTimeByTimestamp(timestamp);
            }
            else
            {
                frameType = (packet->flags & 1) == 1 ? FrameType.VideoI : FrameType.VideoP;
                // isIndexEntriesExists implies that videoFrameIndex received at least one entry at
                // open, so Last() has an element.
                if (isIndexEntriesExists && packet->pos <= videoFrameIndex.Last().pos)
                {
                    frameTime = GetVideoTimeByPosition(packet->pos);
                    return;
                }
                else
                    if (frameType == FrameType.VideoI)
                    RegFramePosition(FrameType.VideoI, timestamp, packet->pos, packet->size);
                frameTime = GetVideoTimeByTimestamp(timestamp);
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue without a video stream or for a negative timestamp. first_dts
        /// is subtracted only when it is valid and not after the timestamp. For example, with
        /// time_base 1/90000, first_dts 3000 and timestamp 93000, the offset is 90000 ticks, which
        /// is 1000 ms after firstFrameTime.
        /// </summary>
        private unsafe DateTime GetVideoTimeByTimestamp(long timestamp)
        {
            if (videoStreamId == int.MinValue || timestamp < 0)
                return DateTime.MinValue;

            var offset = timestamp - (isVideoFirstDtsValid && videoStream->first_dts <= timestamp ?
                videoStream->first_dts : 0L);
            return firstFrameTime.AddMilliseconds(offset * 1000d * videoStream->time_base.num /
                                                  videoStream->time_base.den);
        }

        /// <summary>
        /// Maps a byte position to the nearest indexed video timestamp and converts that timestamp
        /// to a time. An unmapped position yields DateTime.MinValue.
        /// </summary>
        private DateTime GetVideoTimeByPosition(long position)
        {
            long targetTimestamp = GetVideoTimestampByPosition(position);
            if (targetTimestamp == -1L)
                return DateTime.MinValue;

            return GetVideoTimeByTimestamp(targetTimestamp);
        }

        /// <summary>
        /// Returns -1 without video, without index entries, or for a position before
        /// firstFramePosition. Otherwise it binary-searches by pos and then compares the last
        /// probed entry with one neighbour. The previous entry wins a tie, and the next entry wins
        /// only when strictly closer. With isStrictEquality set, anything other than an exact match
        /// returns -1.
        /// </summary>
        private long GetVideoTimestampByPosition(long position, bool isStrictEquality = false)
        {
            if (videoStreamId == int.MinValue || position < firstFramePosition || videoFrameIndex.Count == 0)
                return -1L;

            int l = -1;
            int r = videoFrameIndex.Count;
            int m = 0;
            while ((r - l) > 1)
            {
                m = (l + r) >> 1;
                if (videoFrameIndex[m].pos == position)
                    break;
                if (videoFrameIndex[m].pos >= position)
                    r = m;
                else if (videoFrameIndex[m].pos <= position)
                    l = m;
            }

            // For example, with positions 100, 500, 900 and a target of 600, the search ends at m
            // = 2 with delta 300. |500 - 600| = 100 ≤ 300, so m becomes 1 and 500's timestamp is
            // returned.
            long delta = Math.Abs(videoFrameIndex[m].pos - position);
            if (delta > 0 && isStrictEquality)
                return -1L;
            else if (m > 0 && Math.Abs(videoFrameIndex[m - 1].pos - position) <= delta)
                m--;
            else if (m < videoFrameIndex.Count - 1 &&
                     Math.Abs(videoFrameIndex[m + 1].pos - position) < delta)
                m++;

            return videoFrameIndex[m].timestamp;
        }

        private unsafe long GetVideoTimestampByTime(DateTime time)
        {
            if (VideoFrameRate == 0)
                return -1L;

            // The inverse of GetVideoTimeByTimestamp: elapsed ms are converted to stream ticks
            // with time_base and counted from first_dts when it is known. For example, 2 s at
            // time_base 1/90000 gives first_dts + 180000. Times before firstFrameTime are clamped
            // to it. When the frame rate is unknown (0), the result is -1.
            return (long) ((((time < firstFrameTime) ? firstFrameTime : time) - firstFrameTime)
                .TotalMilliseconds * videoStream->time_base.den / (1000d * videoStream->time_base.num))
                + (isVideoFirstDtsValid ? videoStream->first_dts : 0L);
        }

        /// <summary>
        /// The audio counterpart of GetVideoTimeByPosition, returning DateTime.MinValue when the
        /// position maps to no entry.
        /// </summary>
        private DateTime GetAudioTimeByPosition(long position)
        {
            var targetTimestamp = GetAudioTimestampByPosition(position);
            if (targetTimestamp == -1L)
                return DateTime.MinValue;

            return GetAudioTimeByTimestamp(targetTimestamp);
        }

        /// <summary>
        /// The same nearest-position search over audioFrameIndex. The lower bound is still
        /// firstFramePosition, which is taken from the video index.
        /// </summary>
        private long GetAudioTimestampByPosition(long position, bool isStrictEquality = false)
        {
            if (audioStreamId == int.MinValue || position < firstFramePosition || audioFrameIndex.Count == 0)
                return -1L;

            int l = -1;
            int r = audioFrameIndex.Count;
            int m = 0;
            while ((r - l) > 1)
            {
                m = (l + r) >> 1;
                if (audioFrameIndex[m].pos == position)
                    break;
                if (audioFrameIndex[m].pos >= position)
                    r = m;
                else if (audioFrameIndex[m].pos <= position)
                    l = m;
            }

            long delta = Math.Abs(audioFrameIndex[m].pos - position);
            if (delta > 0 && isStrictEquality)
                return -1L;
            else if (m > 0 && Math.Abs(audioFrameIndex[m - 1].pos - position) <= delta)
                m--;
            else if (m < (audioFrameIndex.Count - 1) &&
                     Math.Abs(audioFrameIndex[m + 1].pos - position) < delta)
                m++;

            return audioFrameIndex[m].timestamp;
        }

        /// <summary>
        /// Has no negative-timestamp check, unlike the video version. The offset is rescaled to
        /// microseconds and then integer-divided to milliseconds. For example, with time_base
        /// 1/8000 an offset of 16000 becomes 2,000,000 µs, which is 2000 ms.
        /// </summary>
        private unsafe DateTime GetAudioTimeByTimestamp(long timestamp)
        {
            if (audioStreamId == int.MinValue)
                return DateTime.MinValue;

            var offset = timestamp - (isAudioFirstDtsValid && audioStream->first_dts <= timestamp ?
                audioStream->first_dts : 0L);
            return firstFrameTime.AddMilliseconds(FFmpeg57.av_rescale_q(offset,
                audioStream->time_base, constTimeBase) / 1000);
        }

        /// <summary>
        /// Appends only positions beyond the last registered one. This keeps keyFrameIndex
        /// ascending by position and prevents duplicates when the same region is read again.
        /// </summary>
        protected void RegFramePosition(FrameType type, long timestamp, long position, int size)
        {
            if (keyFrameIndex.Count == 0 || position > keyFrameIndex.Last().pos)
                keyFrameIndex.Add(new FrameIndexEntry(position, size, timestamp, type));
        }


        /// <summary>
        /// The copy is built on the same path and registration time, so it starts unopened. CopyTo
        /// then carries over the base state and a separate copy of the non-empty key-frame list.
        /// </summary>
        public override object Clone()
        {
            var copyInstance = new FrameStreamFFmpeg(new FileInfo(fileInfo.FullName), firstFrameTime);
            CopyTo(copyInstance);
            return copyInstance;
        }

        protected override void CopyTo(FrameStream frameStream)
        {
            base.CopyTo(frameStream);
            if (frameStream is FrameStreamFFmpeg frameStreamNative)
            {
                if (keyFrameIndex != null && keyFrameIndex.Count > 0)
                    frameStreamNative.keyFrameIndex = new List<FrameIndexEntry>(keyFrameIndex);
            }
        }

        /// <summary>
        /// Frees each buffered Package's unmanaged memory, in parallel, and then empties both
        /// lists.
        /// </summary>
        private void ClearTemporarilyStoredPackets()
        {
            if (videoTemporarilyStoredPackets.Count > 0)
                Parallel.ForEach(videoTemporarilyStoredPackets, packet => { packet.Dispose(); });
            videoTemporarilyStoredPackets.Clear();

            if (audioTemporarilyStoredPackets.Count > 0)
                Parallel.ForEach(audioTemporarilyStoredPackets, packet => { packet.Dispose(); });
            audioTemporarilyStoredPackets.Clear();
        }

        /// <summary>
        /// Runs under the same lock as Open. It closes the input (avformat_close_input also frees
        /// the context), frees the reusable packet and releases the buffered copies before the base
        /// close. The close message is logged only when the stream had actually been open.
        /// </summary>
        public override unsafe void Close()
        {
            lock (openFileSyncObject)
            {
                if (formatCtx != null)
                {
                    try
                    {
                        // Any exception from the native close is published, not thrown, and
                        // formatCtx is nulled in every case.
                        fixed (AVFormatContext** pFormatCtx = &formatCtx)
                            FFmpeg57.avformat_close_input(pFormatCtx);
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                    catch (Exception exc)
                    {
                        Exception handledException = exc is AccessViolationException
                            ? new FFmpegInternalException("AccessViolationException", exc.Message)
                            : exc;
                        ExceptionManager.Publish(
                            new FrameStreamDisposeException("FrameStreamFFmpeg", fileInfo.Name, handledException));
                    }
                    finally
                    {
                        formatCtx = null;
                    }
                }

                if (packet != null)
                {
                    try
                    {
                        // Errors while freeing the packet are ignored, and the field is nulled so
                        // a later Close skips it.
                        fixed (AVPacket** pp = &packet)
                            FFmpeg57.av_packet_free(pp);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        packet = null;
                    }
                }


                ClearTemporarilyStoredPackets();

                var tempIsOpen = IsOpen;
                base.Close();

                if (tempIsOpen && log.IsDebugEnabled)
                    log.DebugFormat(Messages.Log_FrameStreamClose, FileFullName, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// A self-owned copy of one packet's bytes in unmanaged HGlobal memory, together with the
        /// packet's type, time and raw timestamp. It must be disposed to release that memory.
        /// </summary>
        class Package : IDisposable
        {
            public int ContentLength;
            public FrameType FrameType;
            public DateTime FrameTime;
            public long Timestamp;

            public IntPtr ContentPtr = IntPtr.Zero;

            private int contentMaxLength;

            /// <summary>
            /// Reallocates only when the new length exceeds the current capacity and otherwise
            /// reuses the buffer. For example, 4000 bytes allocates 4000, 1000 then reuses that
            /// buffer, and 6000 frees it and allocates 6000.
            /// </summary>
            public void FillContent(IntPtr ptr, int length)
            {
                if (contentMaxLength < length)
                {
                    if (ContentPtr != IntPtr.Zero)
                        try
                        {
                            Marshal.FreeHGlobal(ContentPtr);
                        }
                        finally
                        {
                            ContentPtr = IntPtr.Zero;
                        }

                    contentMaxLength = length;
                    ContentPtr = Marshal.AllocHGlobal(contentMaxLength);
                }

                ContentLength = length;
                ToolsClass.memcpy(ContentPtr, ptr, ContentLength);
            }

            /// <summary>
            /// Zeroing the pointer after freeing makes a repeated Dispose do nothing.
            /// </summary>
            public void Dispose()
            {
                if (ContentPtr != IntPtr.Zero)
                    try
                    {
                        Marshal.FreeHGlobal(ContentPtr);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        ContentPtr = IntPtr.Zero;
                    }
            }
        }
    }
}
