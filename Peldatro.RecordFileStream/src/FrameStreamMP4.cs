/*
 * Reads a recorded MP4 file as a stream of audio and video frames, and also builds the header that
 * goes in front of frame data when such a file is written. Open takes the openFileSyncObject lock
 * and calls OpenFile, which walks the top-level atoms and takes its metadata from the moov atom:
 * key frame table, resolution, frame rate, times and two Track frame tables. Each Track keeps a
 * cursor. GetNextFrame and GetFrame move these cursors, and so does the StreamPosition setter.
 * GetFrame reads a frame's bytes at its file position and passes them to MP4Frame.ConvertToAnnexB.
 * CreateMetaData is static and uses none of this state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using log4net;
using System.Reflection;
using VideoSource;
using Peldatro.SharpAviExtension;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.FFmpegWrapper;
using Peldatro.RecordFileStreamBase;
using Peldatro.CameraStream;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Поток кадров mp4, записанных отдельным файлом mp4
    /// </summary>
    public class FrameStreamMP4 : FrameStream
    {
        public FrameStreamMP4() { }
        /// <summary>
        /// Поток кадров mp4, записанных отдельным mp4-файлом
        /// </summary>
        /// <param name="fileName">имя mp4-файла записи</param>
        public FrameStreamMP4(string fileName)
            : this(fileName, System.DateTime.MinValue)
        {
        }
        /// <summary>
        /// Поток кадров mp4, записанных отдельным mp4-файлом
        /// </summary>
        /// <param name="fileName">имя mp4-файла записи</param>
        /// <param name="fileRegistrationTime">время регистрации записи</param>
        public FrameStreamMP4(string fileName, DateTime fileRegistrationTime)
            : base(fileName, fileRegistrationTime)
        {
        }
        /// <summary>
        /// Поток кадров mp4, записанных отдельным mp4-файлом
        /// </summary>
        /// <param name="fileInfo">mp4-файл записи</param>
        public FrameStreamMP4(FileInfo fileInfo)
            :this(fileInfo, System.DateTime.MinValue)
        {
        }
        /// <summary>
        /// Поток кадров mp4, записанных отдельным mp4-файлом
        /// </summary>
        /// <param name="fileInfo">mp4-файл записи</param>
        /// <param name="fileRegistrationTime">время регистрации записи</param>
        public FrameStreamMP4(FileInfo fileInfo, DateTime fileRegistrationTime)
            : base(fileInfo, fileRegistrationTime)
        {
        }

        /// <summary>
        /// Метаданные записи
        /// </summary>        
        protected MP4MoovAtom streamMetaData;
        /// <summary>
        /// Метаданные записи
        /// </summary>
        public MP4MoovAtom StreamMetaData { get { return streamMetaData; } }
        /// <summary>
        /// Every top-level atom found by OpenFile, in file order, including the moov atom; nothing
        /// in this class reads it back, and Dispose clears it.
        /// </summary>
        private List<MP4Atom> headAtoms = new List<MP4Atom>();
        /// <summary>
        /// Key frame rows from the moov atom; GetNearIntraPosition binary-searches them by
        /// timestamp, so it relies on ascending timestamp order. Stays null when the moov gives no
        /// table.
        /// </summary>
        private KeyFrameTableRow[] keyFrameTable;

        /// <summary>
        /// Frame tables with cursors; videoTrack is built only when the moov lists at least one
        /// video frame. Either track may stay null.
        /// </summary>
        Track videoTrack;
        Track audioTrack;

        /// <summary>
        /// Until OpenFile has found a moov atom, the format properties return NONE or null instead
        /// of failing.
        /// </summary>
        public override StreamFormat VideoFormat
        {
            get
            {
                if (streamMetaData == null)
                {
                    return StreamFormat.NONE;
                }
                return streamMetaData.VideoFormat;
            }
        }
        public override StreamFormat AudioFormat
        {
            get
            {
                if (streamMetaData == null)
                {
                    return StreamFormat.NONE;
                }
                return streamMetaData.AudioFormat;
            }
        }

        public override Peldatro.AudioVideoFormats.WaveFormatEx WaveFormat
        {
            get
            {
                if (streamMetaData == null)
                {
                    return null;
                }
                return streamMetaData.WaveFormat;
            }
        }

        public override long StreamPosition
        {
            get { return base.StreamPosition; }
            // Moves the cursor of whichever track has a frame at exactly this position, checking
            // video first. If neither track has one, both cursors stay where they are.
            set
            {
                base.StreamPosition = value;
                if (videoTrack != null && videoTrack.ContainsPosition(value))
                {
                    videoTrack.GoToPosition(value);
                }
                else if (audioTrack != null && audioTrack.ContainsPosition(value))
                {
                    audioTrack.GoToPosition(value);
                }
            }
        }
        public override void Open(bool withAudioCompensation, bool withoutIndexTable, bool withVideoCompensation)
        {
            base.Open(withAudioCompensation, withoutIndexTable, withVideoCompensation);
            // The lock together with the IsOpen check makes sure the atoms are parsed only once,
            // even when several threads call Open.
            lock (openFileSyncObject)
            {
                if (!IsOpen)
                {
                    OpenFile();
                }
            }
        }
        /// <summary>
        /// открывает файл
        /// </summary>
        private void OpenFile()
        {
            try
            {
                // Atoms are parsed only when the inherited stream is set. With no stream, only a
                // missing file is reported, and isOpen stays false.
                if (stream == null)
                {
                    if (fileInfo != null && !fileInfo.Exists)
                    {
                        throw new FileMissingException(fileInfo.FullName);
                    }
                }
                else
                {
                    MP4Atom atom = null;
                    // Parse returns null at end of file, which ends the loop. Container atoms come
                    // back with their children already read.
                    while ((atom = MP4Atom.Parse((FileStream)stream)) != null)
                    {
                        if (atom as MP4MoovAtom != null)
                        {
                            streamMetaData = atom as MP4MoovAtom;

                            videoResolution = streamMetaData.Resolution;
                            // Rounds to the nearest whole rate, so 29.97 becomes 30.
                            videoFramerate = (int)Math.Round(streamMetaData.VideoFrameRate, 0);
                            // A firstFrameTime that is already set is kept; only MinValue is
                            // replaced by the moov creation time. Every later time is counted in
                            // milliseconds from it.
                            if (firstFrameTime == DateTime.MinValue)
                            {
                                firstFrameTime = streamMetaData.CreationTime;
                            }
                            this.duration = streamMetaData.Duration;

                            // Example: a creation time of 12:00:00.000 and a last video offset of
                            // 59960 ms give a lastFrameTime of 12:00:59.960.
                            lastFrameTime = firstFrameTime.AddMilliseconds(streamMetaData.LastVideoFrameTimeOffset);

                            List<KeyFrameTableRow> keyFrameTable_ = streamMetaData.KeyFrameTableLoad();
                            if (keyFrameTable_ != null)
                            {
                                keyFrameTable = keyFrameTable_.ToArray();
                            }

                            // -----видео-трек-----
                            var videoFrames = streamMetaData.VideoFrameTableLoad();
                            // An empty video list leaves videoTrack null, so GetFrame and
                            // GetNextFrame treat every position as audio.
                            if (videoFrames != null && videoFrames.Count > 0)
                            {
                                videoTrack = new Track(videoFrames, streamMetaData.VideoDecoderSpecificInfo);
                                // The file position of the first video frame listed.
                                this.firstFramePosition = videoFrames.First().position;
                            }
                            // -----аудио-трек-----
                            videoFrames = streamMetaData.AudioFrameTableLoad();
                            if (videoFrames != null)
                            {
                                audioTrack = new Track(videoFrames, streamMetaData.AudioDecoderSpecificInfo);
                            }

                            videoCodecExtraData = streamMetaData.VideoDecoderSpecificInfo;
                            audioCodecExtraData = streamMetaData.AudioDecoderSpecificInfo;

                        }
                        headAtoms.Add(atom);
                    }
                    // Set only after the whole file has been walked, so IsOpen means the moov data
                    // is loaded.
                    isOpen = true;
                }
            }
            catch (ThreadAbortException)
            {
                // A thread abort ends the opening silently and leaves isOpen false.
                return;
            }
            catch (Exception ex)
            {
                // Every other failure, including FileMissingException, reaches the caller wrapped
                // in FileOpeningException.
                throw new FileOpeningException(FileFullName, ex);
            }
        }
        /// <summary>
        /// журнал
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Создает заголовок mp4-файла.
        /// </summary>
        /// <param name="avParams">параметры аудио и видео</param>
        /// <param name="frameDescriptors">описания кадров, записываемых в mp4-файл.</param>
        /// <param name="totalDataSize">общий размер данных mp4-файла.</param>
        /// <param name="moovAtom">созданный атом метаданных mp4-файла.</param>
        /// <returns>заголовок mp4-файла, предшествующий данным кадров.</returns>
        public static byte[] CreateMetaData(AudioVideoParameters avParams, IEnumerable<FrameStatisticItem> frameDescriptors, long totalDataSize, out MP4MoovAtom moovAtom)
        {
            // With timescale 1000 and timeStep 1, one timescale unit is one millisecond.
            moovAtom = null;
            int timescale = 1000;   // timescale
            double timeStep = 1000d / timescale;   // timescale
            DateTime videoFrameTimeLast = DateTime.MinValue;
            long pos = -1;                           // позиция последнего видеокадра
            long videoInterval = 0;                 // интервал между видеокадрами
            long videoTimestamp = 0;                // длительность видео
            long audioDuration = 0;                 // длительность аудио

            try
            {
                // The SortedList keeps the rows in ascending stream position order, whatever order
                // the descriptors arrive in. It also makes duplicate positions easy to detect.
                SortedList<long, FrameTableRow> frameTable = new SortedList<long, FrameTableRow>();   // таблица кадров

                //создает таблицу frame
                foreach (FrameStatisticItem item in frameDescriptors)
                {
                    // пропускаем кадры до первого опорного
                    if (frameTable.Count == 0 && item.type != FrameType.VideoI)
                        continue;
                    // аудиокадры до первого видеокадра пропускаем
                    if (item.type == FrameType.Audio && item.streamPosition < frameTable.First().Key)
                        continue;

                    // дубликат позиции кадра
                    if (frameTable.ContainsKey(item.streamPosition))
                    {
                        // For a duplicate position, the first frame added is kept and the later
                        // one is only logged.
                        log.WarnFormat(Messages.Log_FramePositionDuplicate, item.streamPosition,
                            frameTable[item.streamPosition].type, item.type, item.frameTime.ToString("HH:mm:ss.fff"));
                    }
                    // добавление кадра в таблицу
                    else
                    {
                        // Each video frame first gets the gap to the previous video frame, and
                        // that gap is also written into the previous frame's row. Example: frames
                        // at 0, 40 and 80 ms give rows of 40, 40 and 40. videoTimestamp reaches
                        // 80, and adding the last interval makes 120.
                        long frameDuration = 0;     // длительность кадра
                        if (item.type != FrameType.Audio)
                        {
                            // интервал между видеокадрами
                            if (videoFrameTimeLast != DateTime.MinValue)
                            {
                                TimeSpan ts = item.frameTime - videoFrameTimeLast;
                                // Rounded to whole milliseconds; 39.6 ms becomes 40.
                                videoInterval = (long)Math.Round(ts.TotalMilliseconds / timeStep);    // timescale
                                // Equal or out-of-order frame times would give zero or negative
                                // durations, so the interval is at least 1.
                                if (videoInterval < 1)
                                    videoInterval = 1;
                                videoTimestamp += videoInterval;
                            }
                            videoFrameTimeLast = item.frameTime;
                            // длительность предыдущего видеокадра
                            if (pos != -1)
                                frameTable[pos].timestamp = frameDuration = videoInterval;
                        }
                        else
                        {
                            // длительность аудиокадра в сэмплах
                            frameDuration = avParams.audioSamplesPerFrame > 0 ? avParams.audioSamplesPerFrame : item.size;
                            // суммарная длительность аудио
                            audioDuration += frameDuration;
                        }
                        // Audio rows store their length in samples: audioSamplesPerFrame when it
                        // is set, otherwise the frame's byte size. Example: 100 frames of 1024
                        // samples at 8000 Hz give 102400 samples, which is 12800 ms.
                        frameTable.Add(item.streamPosition, new FrameTableRow(item.type, frameDuration, item.size, item.streamPosition));

                        if (item.type != FrameType.Audio)
                        {
                            // запоминаем позицию последнего видеокадра
                            pos = item.streamPosition;
                        }
                    }
                }
                // длительность видео с учетом последнего кадра
                videoTimestamp = (long)((videoTimestamp + videoInterval) * timeStep);
                // длительность аудио в миллисекундах
                audioDuration = avParams.audioSamplesPerSec > 0 ? (int)((double)audioDuration / (double)avParams.audioSamplesPerSec * 1000) : 0;

                // The rows are copied in ascending position order. This is the order in which the
                // moov atom receives them.
                List<FrameTableRow> sampleTable = new List<FrameTableRow>();
                sampleTable.AddRange(frameTable.Values);

                // создание базовых атомов
                MP4FtypAtom ftyp = null;
                try
                {
                    ftyp = new MP4FtypAtom();
                }
                catch (ThreadAbortException) { return null; }
                catch (Exception ex)
                {
                    throw new MP4AtomCreateException("FtypAtom", ex);
                }
                MP4MdatAtom mdat = null;
                try
                {
                    mdat = new MP4MdatAtom(totalDataSize);
                }
                catch (ThreadAbortException) { return null; }
                catch (Exception ex)
                {
                    throw new MP4AtomCreateException("MdatAtom", ex);
                }
                MP4Atom free = null;
                try
                {
                    free = new MP4Atom("free");
                }
                catch (ThreadAbortException) { return null; }
                catch (Exception ex)
                {
                    throw new MP4AtomCreateException("FreeAtom", ex);
                }

                // первое создание moov для вычисления его размера
                try
                {
                    // The first moov is built with a data offset of 0. It is used only to learn
                    // the moov's size.
                    moovAtom = new MP4MoovAtom(avParams, sampleTable, (int)videoTimestamp, timescale, (int)audioDuration, 0);
                }
                catch (ThreadAbortException) { return null; }
                catch (Exception ex)
                {
                    throw new MP4AtomCreateException("MoovAtom (1)", ex);
                }

                // повторное создание moov с учетом смещения данных
                try
                {
                    // The data offset is the number of bytes in front of the frame data: ftyp,
                    // free, moov, and the mdat header (mdat.Size minus its ContentSize). The size
                    // used for moov is the one from the first build.
                    moovAtom = new MP4MoovAtom(avParams, sampleTable, (int)videoTimestamp, timescale, (int)audioDuration, (int)(ftyp.Size + free.Size + moovAtom.Size + mdat.Size - mdat.ContentSize));
                }
                catch (ThreadAbortException) { return null; }
                catch (Exception ex)
                {
                    throw new MP4AtomCreateException("MoovAtom (2)", ex);
                }
                // The bytes are written in this order: ftyp, free, moov, mdat header. The frame
                // data of totalDataSize bytes is expected to follow right after.
                using (MemoryStream result = new MemoryStream())
                {
                    //ftyp
                    byte[] _ftyp = ftyp.ToByteArray();
                    result.Write(_ftyp, 0, _ftyp.Length);
                    //free
                    byte[] _free = free.ToByteArray();
                    result.Write(_free, 0, _free.Length);
                    //moov
                    byte[] _moov = moovAtom.ToByteArray();
                    result.Write(_moov, 0, _moov.Length);
                    //mdat header
                    byte[] _mdat = mdat.ToByteArray();
                    result.Write(_mdat, 0, _mdat.Length);
                    return result.ToArray();
                }

            }
            catch (ThreadAbortException)
            {
                // A thread abort makes the method return null, and moovAtom may already be set at
                // that point. Other failures are wrapped in FrameStreamMetadataCreateException.
                return null;
            }
            catch (Exception ex)
            {
                throw new FrameStreamMetadataCreateException(".mp4", ex);
            }
        }
        /// <summary>
        /// Создает пустой кадр mp4.
        /// </summary>
        /// <returns>пустой кадр mp4</returns>
        public static RawFrame GetEmptyFrame()
        {
            return new MP4Frame();
        }

        /// <summary>
        /// Возвращает заготовку кадра
        /// </summary>
        /// <returns>пустой кадр mp4</returns>
        public override RawFrame GetFrameBlank()
        {
            return FrameStreamMP4.GetEmptyFrame();
        }

        /// <summary>
        /// Возвращает позицию ближайшего опорного кадра
        /// </summary>
        /// <param name="wantedDateTime">искомое время</param>
        /// <param name="seekType">направление поиска</param>
        /// <returns>позиция опорного кадра или -1</returns>
        public override long GetNearIntraPosition(DateTime wantedDateTime, PositionSeekType seekType)
        {
            if (keyFrameTable != null)
            {
                // Key frame timestamps are milliseconds from firstFrameTime, so the wanted time is
                // converted the same way.
                double needTimestamp = (wantedDateTime - firstFrameTime).TotalMilliseconds;
                double timestamp = double.MinValue;
                int start = -1;
                int end = keyFrameTable.Length;
                int index = 0;
                // Binary search. When there is no exact match, start ends on the last row before
                // the wanted time and end on the first row after it. Example: timestamps 0, 2000,
                // 4000 and a wanted time of 3000 leave start=1 and end=2.
                while (end - start > 1)
                {
                    index = (start + end) >> 1;
                    timestamp = keyFrameTable[index].timestamp;
                    if (timestamp == needTimestamp)
                    {
                        break;
                    }
                    if (timestamp > needTimestamp)
                    {
                        end = index;
                    }
                    if (timestamp < needTimestamp)
                    {
                        start = index;
                    }
                }
                if (timestamp == needTimestamp)
                {
                    return keyFrameTable[index].position;
                }

                // Previous takes start and Next takes end. A wanted time before the first key
                // frame leaves start at -1, so Previous then falls back to the first row.
                int found = seekType == PositionSeekType.Previous && start != -1 ? start : end;
                // If end is past the last row (a Next search beyond the last key frame, or an
                // empty table), the method returns -1.
                return found < keyFrameTable.Length ? keyFrameTable[found].position : -1;
            }
            else
            {
                return -1;
            }
        }

        public override bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            if (IsDisposed)
            {
                return false;
            }
            // Resetting both cursors to -1 makes the next GetNextFrame return each track's first
            // frame.
            if (audioTrack != null)
            {
                audioTrack.Reset();
            }
            if (videoTrack != null)
            {
                videoTrack.Reset();
            }

            return GetNextFrame(frame, type);
        }

        public override bool GetNextFrame(RawFrame frame, FrameType type)
        {
            try
            {
                FrameType _type;
                long position;
                // Each pass moves one track's cursor forward. When GetFrame fails for that frame,
                // the loop moves on to the next position.
                do
                {
                    switch (type)
                    {
                        case FrameType.Unknown:
                            // With type Unknown, the two tracks are merged by time. Audio is
                            // chosen when there is no video, or when video has no frames left.
                            if (audioTrack != null && (videoTrack == null || videoTrack.NextFrameTimestamp == -1))
                            {
                                _type = FrameType.Audio;
                            }
                            else if (audioTrack != null)
                            {
                                DateTime lastVideoFrameTime = firstFrameTime.AddMilliseconds(videoTrack.NextFrameTimestamp);
                                if (audioTrack.NextFrameTimestamp != -1)
                                {
                                    DateTime lastAudioFrameTime = firstFrameTime.AddMilliseconds(audioTrack.NextFrameTimestamp);
                                    // Both tracks have a next frame, so the earlier one is taken,
                                    // and a tie goes to video. Example: video next at 400 ms and
                                    // audio at 380 ms gives audio.
                                    _type = lastVideoFrameTime > lastAudioFrameTime ? FrameType.Audio : FrameType.Video;
                                }
                                else
                                {
                                    _type = FrameType.Video;
                                }
                            }
                            else
                            {
                                _type = FrameType.Video;
                            }
                            break;
                        case FrameType.VideoI:
                        case FrameType.VideoP:
                        case FrameType.VideoB:
                            // Every video subtype reads from the single video track; the table is
                            // not filtered by I, P or B.
                            _type = FrameType.Video;
                            break;
                        default:
                            _type = type;
                            break;
                    }

                    position = _type == FrameType.Video ? (videoTrack != null ? videoTrack.GetNextFramePosition() : -1) :
                        (audioTrack != null ? audioTrack.GetNextFramePosition() : -1);
                    // -1 means that track has no next frame, or that it does not exist.
                    if (position == -1)
                    {
                        return false;
                    }
                } while (!GetFrame(position, frame)); //ищем кадр нужного типа
                return true;
            }
            catch (Exception)
            {
                // Any exception is reported only as the end of the stream.
                return false;
            }
        }
        /// <summary>
        /// Читает кадр mp4 по позиции
        /// </summary>
        /// <param name="position">позиция кадра в файле</param>
        /// <param name="frame">заполняемый кадр</param>
        /// <returns>true, если кадр прочитан</returns>
        public override bool GetFrame(long position, RawFrame frame)
        {
            if (IsDisposed)
            {
                return false;
            }
            MP4Frame mp4Frame = frame as MP4Frame;
            if (mp4Frame != null && stream != null)
            {
                int frameSize = 0;
                // The track is chosen by exact position. Any position missing from the video table
                // is looked up in the audio table.
                FrameType bodyType = videoTrack != null && videoTrack.ContainsPosition(position) ?
                    FrameType.Video : FrameType.Audio;
                if (bodyType == FrameType.Video)
                {
                    // Moves the cursor to this frame, so GetNextFrame goes on from the frame read
                    // here. Size, type and time are then taken from that row.
                    videoTrack.GoToPosition(position);
                    frameSize = videoTrack.CurrentFrameSize;
                    bodyType = videoTrack.CurrentFrameType;
                    streamTime = firstFrameTime.AddMilliseconds(videoTrack.CurrentFrameTimestamp);
                }
                else
                {
                    audioTrack.GoToPosition(position);
                    frameSize = audioTrack.CurrentFrameSize;
                    streamTime = firstFrameTime.AddMilliseconds(audioTrack.CurrentFrameTimestamp);
                }

                // Rejects a frame with a negative size or position, and one that would run past
                // the end of the file.
                if (frameSize < 0 || position < 0 || frameSize > stream.Length - position)
                {
                    return false;
                }

                // A new buffer is allocated for each frame.
                frame_content = new byte[frameSize];

                // Seek and Read are done as one step under the stream lock, so other readers that
                // lock the same stream cannot move the position in between.
                lock (stream)
                {
                    stream.Seek(position, SeekOrigin.Begin);
                    if (stream.Read(frame_content, 0, frameSize) != frameSize)
                    {
                        return false;
                    }
                    // The MP4Frame is filled from the raw bytes, position, type and time.
                    mp4Frame.ConvertToAnnexB(frame_content, this, position, bodyType, this.streamTime);
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        public override FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            // Built on the first call and cached after that: all video rows first, then all audio
            // rows, with times turned into absolute DateTime values.
            if (frameStatistic == null)
            {
                frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();
                if (videoTrack != null)
                {
                    videoTrack.GetFrameStatistic(frameStatistic, firstFrameTime);
                }
                if (audioTrack != null)
                {
                    audioTrack.GetFrameStatistic(frameStatistic, firstFrameTime);
                }

            }
            return frameStatistic;
        }

        /// <summary>
        /// Освобождает ресурсы потока
        /// </summary>
        /// <param name="disposing">true, если вызван из Dispose, false
        /// при вызове из финализатора</param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; after that, only references are dropped.
            base.Dispose(disposing);
            if (headAtoms != null)
            {
                headAtoms.Clear();
            }
            streamMetaData = null;
            keyFrameTable = null;
            videoTrack = null;
            audioTrack = null;
        }

        /// <summary>
        /// One media track: frame rows ordered by file position, and a cursor over them.
        /// </summary>
        class Track
        {
            FrameTableRow[] frameTable;
            readonly byte[] decoderConfiguration;
            public byte[] DecoderConfiguration
            {
                get { return decoderConfiguration; }
            }
            /// <summary>
            /// -1 means "before the first frame". The Current properties return 0, or Unknown for
            /// the type, while the cursor is there.
            /// </summary>
            long currentFrameNumber = -1;
            public long CurrentFrameTimestamp
            {
                get
                {
                    if (currentFrameNumber == -1)
                    {
                        return 0;
                    }
                    return frameTable[currentFrameNumber].timestamp;
                }
            }
            /// <summary>
            /// Returns -1 when the table is empty or the cursor is on the last row; GetNextFrame
            /// uses this as the end of the track.
            /// </summary>
            public long NextFrameTimestamp
            {
                get
                {
                    if (frameTable.Length == 0 || currentFrameNumber >= frameTable.Length - 1)
                    {
                        return -1;
                    }
                    return frameTable[currentFrameNumber + 1].timestamp;
                }
            }
            public int CurrentFrameSize
            {
                get
                {
                    if (currentFrameNumber == -1)
                    {
                        return 0;
                    }
                    return frameTable[currentFrameNumber].size;
                }
            }
            public FrameType CurrentFrameType
            {
                get
                {
                    if (currentFrameNumber == -1)
                    {
                        return FrameType.Unknown;
                    }
                    return frameTable[currentFrameNumber].type;
                }
            }
            public Track(List<FrameTableRow> frameTable, byte[] decoderConfiguration)
            {
                this.frameTable = frameTable.ToArray();
                this.decoderConfiguration = decoderConfiguration;
            }

            public void GetFrameStatistic(FrameDescriptorCollection<FrameStatisticItem> frameStatistic, DateTime initTime)
            {
                foreach (FrameTableRow row in this.frameTable)
                {
                    frameStatistic.Add(new FrameStatisticItem(row.type, initTime.AddMilliseconds(row.timestamp),
                            (int)row.position, row.size, 0, ""));
                }
            }

            /// <summary>
            /// Moves the cursor forward one row and returns that row's position. At the last row it
            /// returns -1 and leaves the cursor where it is.
            /// </summary>
            public long GetNextFramePosition()
            {
                if (currentFrameNumber < frameTable.Length - 1)
                {
                    currentFrameNumber++;
                    return frameTable[currentFrameNumber].position;
                }
                else
                {
                    return -1;
                }
            }

            public void Reset()
            {
                currentFrameNumber = -1;
            }

            /// <summary>
            /// Binary search by exact position. A match breaks out of the loop while end-start is
            /// still above 1. Example: positions 100, 500, 900 and a search for 600 end with
            /// start=1 and end=2, so it returns false.
            /// </summary>
            public bool ContainsPosition(long position)
            {
                int start = -1;
                int end = frameTable.Length;
                int index = 0;
                while (end - start > 1)
                {
                    index = (start + end) >> 1;
                    if (frameTable[index].position == position)
                    {
                        break;
                    }
                    if (frameTable[index].position > position)
                    {
                        end = index;
                    }
                    if (frameTable[index].position < position)
                    {
                        start = index;
                    }
                }
                return end - start > 1;
            }

            /// <summary>
            /// Positions the cursor on the row at this exact position and returns true, or false
            /// when there is no such row.
            /// </summary>
            public bool GoToPosition(long position)
            {
                // If the cursor is already on this position, no search is done. This is what
                // happens when GetFrame follows GetNextFrame.
                if (currentFrameNumber > -1 && currentFrameNumber < frameTable.Length && frameTable[currentFrameNumber].position == position)
                {
                    return true;
                }
                // The search uses currentFrameNumber as its probe index. On a miss, the cursor is
                // left on the last row probed.
                int start = -1;
                int end = frameTable.Length;
                while (end - start > 1)
                {
                    currentFrameNumber = (start + end) >> 1;
                    if (frameTable[currentFrameNumber].position == position)
                    {
                        break;
                    }
                    if (frameTable[currentFrameNumber].position > position)
                    {
                        end = (int)currentFrameNumber;
                    }
                    if (frameTable[currentFrameNumber].position < position)
                    {
                        start = (int)currentFrameNumber;
                    }
                }
                return frameTable[currentFrameNumber].position == position;
            }
        }

    }

}
