/*
 * Reads recorded camera files laid out as a fixed file header, then a run of frames, each made of
 * a fixed frame header, optional serialized title data and content bytes, optionally followed by a
 * frame index block whose position and length sit in the header's end section. FrameStreamDRAVINIA
 * opens the file, turns raw header bytes into structs through an unmanaged buffer, and then finds
 * frames in one of three ways. It uses a KeyFrameIndex for major version 0, a DraviniaFrameIndex
 * for major version 1, or otherwise a header-only linear scan that records intra frame positions
 * as it goes. Readers lock the stream, and the peeking and scanning members put its position back
 * when they finish. correctionTime moves stored timestamps onto the registration time scale, and
 * DRAVINIAFrame applies it when it reports FrameTime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Peldatro.CameraStream;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Frame stream over one file of this format. Open must run before frames are read, because
    /// OpenFile fills fileHead, the format fields, firstFramePosition and the indexes that every
    /// reader member checks first.
    /// </summary>
    public class FrameStreamDRAVINIA : FrameStream
    {
        /// <summary>
        /// Parsed file header. It stays null until OpenFile reads a full header, and while it is
        /// null the properties below return zero or the base class values.
        /// </summary>
        DRAVINIA_FILE_HEAD fileHead;

        public static long createdDraviniaFileCounter;
        public static long disposedDraviniaFileCounter;

        /// <summary>
        /// Returns 0 until the header has been read, so callers can't tell "not open" apart from an
        /// encode type stored as 0.
        /// </summary>
        public override int VideoEncodeType
        {
            get
            {
                if (fileHead == null)
                {
                    return 0;
                }
                else
                {
                    return fileHead.VideoEncodeType;
                }
            }
        }

        public override int AudioEncodeType
        {
            get
            {
                if (fileHead == null)
                {
                    return 0;
                }
                else
                {
                    return fileHead.AudioEncodeType;
                }
            }
        }

        /// <summary>
        /// Built from the trailing index block when the header's major version is 0. When set, it
        /// takes priority over draviniaFrameIndex and over the linear scan in every lookup.
        /// </summary>
        VideoSource.KeyFrameIndex keyFrameIndex = null;

        /// <summary>
        /// Computed lazily, and only when the constructor got no registration time (firstFrameTime
        /// is still MinValue). It reads the first video frame's raw header timestamp, without
        /// correction, and then puts the stream back where it was so a reader already in progress
        /// is not disturbed.
        /// </summary>
        public override DateTime FirstFrameTime
        {
            get
            {
                if (firstFrameTime == DateTime.MinValue && stream != null)
                {
                    lock (stream)
                    {
                        long streamPosition = stream.Position;

                        // The frame is only a temporary holder for the header, and the using block
                        // disposes it right after the timestamp is taken.
                        using (DRAVINIAFrame frame = (DRAVINIAFrame)FrameStreamDRAVINIA.GetEmptyFrame())
                        {
                            if (GetFirstVideoFrame(frame))
                            {
                                firstFrameTime = frame.frameHead.Timestamp;
                            }
                        }

                        // GetFirstVideoFrame moves the stream, so the saved position is restored
                        // here.
                        stream.Seek(streamPosition, SeekOrigin.Begin);
                    }
                }

                return firstFrameTime;
            }
        }

        /// <summary>
        /// Per-frame index (type, time, position, length) for major version 1 files. Frames are
        /// found in it either by matching position or by binary search on time, and
        /// currentFramePosition points into it.
        /// </summary>
        DraviniaFrameIndex draviniaFrameIndex = null;

        /// <summary>
        /// Объект сериализатора-десериализатора для чтения расширенных заголовков
        /// </summary>
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = null;

        /// <summary>
        /// Milliseconds from FirstFrameTime to lastFrameTime, cached in duration. A result of 0 is
        /// worked out again on the next access. Example: first frame at 10:00:00.000 and last at
        /// 10:00:05.500 give 5500.
        /// </summary>
        public override long Duration
        {
            get
            {
                if (duration == 0 && fileHead != null && FirstFrameTime != DateTime.MinValue)
                {
                    // A lastFrameTime earlier than the first frame can't give a valid span, so it
                    // is cleared to force the full scan below.
                    if (lastFrameTime < FirstFrameTime)
                    {
                        lastFrameTime = DateTime.MinValue;
                    }

                    if (lastFrameTime == DateTime.MinValue)
                    {
                        // No intra frame is later than DateTime.MaxValue, so SeekTime walks
                        // headers until a read falls short or the next frame would pass the file
                        // end. It returns the timestamp of the last header it read, or MinValue if
                        // none could be read.
                        lastFrameTime = SeekTime(DateTime.MaxValue);
                    }

                    // If even the scan finds no frame, duration stays 0 and the next access tries
                    // again.
                    if (lastFrameTime != DateTime.MinValue)
                    {
                        duration = (long)(lastFrameTime - FirstFrameTime).TotalMilliseconds;
                    }
                }

                return duration;
            }
        }

        /// <summary>
        /// A non-zero header count wins. Zero means the header did not record the count, so the
        /// base class count is used instead; the three counters below follow the same rule.
        /// </summary>
        public override int AudioFramesTotalCount
        {
            get
            {
                if ((fileHead != null) && (fileHead.AudioFramesTotalCount != 0))
                {
                    return fileHead.AudioFramesTotalCount;
                }

                return base.AudioFramesTotalCount;
            }
        }

        /// <summary>Количество видеоключей</summary>
        public override int IntraFramesTotalCount
        {
            get
            {
                if ((fileHead != null) && (fileHead.IntraFramesTotalCount != 0))
                {
                    return fileHead.IntraFramesTotalCount;
                }

                return base.IntraFramesTotalCount;
            }
        }

        public override int VideoFramesTotalCount
        {
            get
            {
                if ((fileHead != null) && (fileHead.VideoFramesTotalCount != 0))
                {
                    return fileHead.VideoFramesTotalCount;
                }

                return base.VideoFramesTotalCount;
            }
        }

        public override int GopGroupSize
        {
            get
            {
                if ((fileHead != null) && (fileHead.GopGroupSize != 0))
                {
                    return fileHead.GopGroupSize;
                }

                return base.GopGroupSize;
            }
        }

        /// <summary>
        /// Peeks at the raw timestamp of the frame header at the current position without consuming
        /// it; the position is restored in the finally block. It returns MinValue when fewer bytes
        /// than one header remain. No correctionTime is applied here.
        /// </summary>
        public override DateTime StreamTime
        {
            get
            {
                if (stream == null)
                {
                    return DateTime.MinValue;
                }

                lock (stream)
                {
                    long streamPosition = stream.Position;

                    // The unmanaged header buffer is created on first use by any reader, shared by
                    // StreamTime, ReadFrame, SeekTime and GetFrameStatistic, and freed in Dispose.
                    if (frameHead_ptr == IntPtr.Zero)
                    {
                        frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);
                    }

                    // frame_content is a shared byte buffer that only ever grows. It must hold at
                    // least one header before a header is read into it.
                    if (frame_length < frameHead_length)
                    {
                        frame_length = frameHead_length;
                        frame_content = new byte[frame_length];
                    }
                    try
                    {
                        if (stream.Read(frame_content, 0, frameHead_length) != frameHead_length)
                        {
                            return DateTime.MinValue;
                        }
                        else
                        {
                            // The bytes are copied to unmanaged memory so that PtrToStructure can
                            // reinterpret them with the marshalled layout of the stored header
                            // struct.
                            Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);
                            DRAVINIA_FRAME_HEAD frameHead = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof(DRAVINIA_FRAME_HEAD_STORE)));

                            return frameHead.Timestamp;
                        }
                    }
                    finally
                    {
                        stream.Seek(streamPosition, SeekOrigin.Begin);
                    }
                }
            }
        }

        /// <summary>
        /// A registration time of MinValue means FirstFrameTime is later taken from the first video
        /// frame in the file.
        /// </summary>
        public FrameStreamDRAVINIA(System.IO.FileInfo fileInfo) : this(fileInfo, DateTime.MinValue) { }

        public FrameStreamDRAVINIA(string fileName) : this(fileName, DateTime.MinValue) { }

        public FrameStreamDRAVINIA(string fileName, DateTime fileRegistrationTime) : this(new System.IO.FileInfo(fileName), fileRegistrationTime) { }

        /// <summary>
        /// Size in bytes of the stored frame header as marshalled. Every header read takes exactly
        /// this many bytes, and frame data starts right after it.
        /// </summary>
        int frameHead_length = Marshal.SizeOf(typeof(DRAVINIA_FRAME_HEAD_STORE));
        IntPtr frameHead_ptr = IntPtr.Zero;

        /// <summary>
        /// Offset added to stored frame timestamps; MinValue means no correction. OpenFile sets it
        /// to firstFrameTime minus the first intra frame time. Example: a registration time of
        /// 12:00:00 and a first intra frame stamped 11:59:58 give +2 s, so every corrected frame
        /// time moves 2 s later.
        /// </summary>
        public TimeSpan correctionTime = TimeSpan.MinValue;

        /// <summary>
        /// Only records the time and file names. The file is not touched until Open.
        /// </summary>
        public FrameStreamDRAVINIA(System.IO.FileInfo fileInfo, DateTime fileRegistrationTime)
        {
            firstFrameTime = fileRegistrationTime;

            this.fileInfo = fileInfo;
            FileName = fileInfo.Name;
            FileFullName = fileInfo.FullName;
        }

        /// <summary>
        /// The base Open runs first. The lock together with the IsOpen check means that concurrent
        /// or repeated calls open the file only once.
        /// </summary>
        public override void Open(bool withAudioCompensation, bool withoutIndexTable)
        {
            base.Open(withAudioCompensation, withoutIndexTable);
            lock (openFileSyncObject)
            {
                if (!IsOpen)
                {
                    OpenFile();
                }
            }
        }

        /// <summary>
        /// Reads and unpacks the file header, copies format and device fields from it, loads the
        /// trailing index when there is one, works out correctionTime from the first intra frame,
        /// and leaves the stream at the first frame. Each phase's timing is recorded in
        /// OperationStatistic.
        /// </summary>
        private void OpenFile()
        {
            int fileHeadSize = 0;
            byte[] fileHeadArray = null;
            IntPtr fileHeadPtr = IntPtr.Zero;

            DateTime operationStart = DateTime.Now;
            try
            {
                // A stream that is already assigned is reused. Otherwise the file is opened
                // read-only with ReadWrite sharing, so a file that another process is still
                // writing can be read.
                if (stream == null)
                {
                    if (ToolsClass.PathFileExists(FileFullName))
                    {
                        stream = new System.IO.FileStream(FileFullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    }
                    else
                    {
                        throw new FileMissingException(FileFullName);
                    }
                }
                
                fileHeadSize = Marshal.SizeOf(typeof(DRAVINIA_FILE_HEAD_STORE));
                fileHeadArray = new byte[fileHeadSize];
                fileHeadPtr = Marshal.AllocHGlobal(fileHeadSize);

                // If the file is shorter than one header, fileHead stays null, yet isOpen is still
                // set below.
                if (stream.Read(fileHeadArray, 0, fileHeadArray.Length) == fileHeadArray.Length)
                {
                    Marshal.Copy(fileHeadArray, 0, fileHeadPtr, fileHeadArray.Length);

                    fileHead = new DRAVINIA_FILE_HEAD((DRAVINIA_FILE_HEAD_STORE)Marshal.PtrToStructure(fileHeadPtr, typeof(DRAVINIA_FILE_HEAD_STORE)));

                    this.videoFormat = fileHead.VideoFormat;//Заполняется всегда
                    this.videoFramerate = fileHead.VideoFrameRate;//Заполняется всегда
                    if (fileHead.Resolution != null)
                    {
                        this.videoResolution = (Peldatro.AudioVideoFormats.VideoResolution)fileHead.Resolution.Clone();
                    }
                    this.audioFormat = fileHead.AudioFormat;//Заполняется только при наличии звука
                    this.waveFormatEx = fileHead.WaveFormat;//Заполняется только при наличии звука
                    // Frames start right after the file header, and every full scan restarts from
                    // this position.
                    this.firstFramePosition = stream.Position;

                    this.ip = fileHead.IP;
                    this.channel = fileHead.Channel;
                    this.deviceName = fileHead.DeviceName;

                    // Everything up to here counts as opening the stream. The clock is restarted
                    // so that the index load and correction work is counted as metadata analysis
                    // in the finally block.
                    OperationStatistic.OpenStreamDuration = DateTime.Now - operationStart;

                    operationStart = DateTime.Now;

                    // A positive position and length in the header's end section mean the file
                    // carries a frame index block, usually after the last frame. The readers stop
                    // at that position so the block is not read as frames.
                    if ((fileHead.storeHead.end_head.frame_index_position > 0) && (fileHead.storeHead.end_head.frame_index_length > 0))
                    {
                        //Если источник с индексом I кадров, будем доверять ему, 
                        stream.Seek(fileHead.storeHead.end_head.frame_index_position, SeekOrigin.Begin);
                        byte[] index = new byte[fileHead.storeHead.end_head.frame_index_length];
                        if (stream.Read(index, 0, index.Length) == fileHead.storeHead.end_head.frame_index_length)
                        {
                            // Only major versions 0 and 1 have known index formats. For any other
                            // version, or a short read of the block, both indexes stay null and
                            // positions are found by linear scan instead.
                            switch (fileHead.VersionMajor)
                            {
                                case 0:
                                    keyFrameIndex = new VideoSource.KeyFrameIndex(index);
                                    isIntraVideoFramesPositionCompleted = true;
                                    break;
                                case 1:
                                    // The index receives the firstFrameTime field as it stands at
                                    // this point, which is the constructor's registration time.
                                    draviniaFrameIndex = new DraviniaFrameIndex(index, 0, fileHead.storeHead.end_head.frame_index_length, firstFrameTime);
                                    isIntraVideoFramesPositionCompleted = true;
                                    break;
                            }
                        }
                    }

                    // Reading the first intra frame uses whichever lookup was set up above and
                    // moves the stream. A new DRAVINIAFrame has a zero CorrectionTime, so its
                    // FrameTime here is the raw stored time.
                    using (var firstI = new DRAVINIAFrame())
                    {
                        if (GetFirstIntraFrame(firstI))
                        {
                            if (firstI.FrameTime != firstFrameTime)
                            {
                                correctionTime = firstFrameTime - firstI.FrameTime;
                            }
                        }
                    }
                    // Undoes the move made by GetFirstIntraFrame, so that the first GetNextFrame
                    // begins at the first frame.
                    stream.Seek(firstFramePosition, SeekOrigin.Begin);

                    streamTime = firstFrameTime;
                    // The header's last video timestamp is shifted by the same correction, so it
                    // lines up with corrected frame times when Duration is computed.
                    lastFrameTime = fileHead.LastVideoFrameTimestamp;
                    if (correctionTime != TimeSpan.MinValue)
                    {
                        lastFrameTime = lastFrameTime.Add(correctionTime);
                    }
                }
                isOpen = true;

            }
            finally
            {
                // PtrToStructure has already copied the data into a managed struct, so the
                // temporary buffer can be freed even when a read or parse threw.
                if (fileHeadPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(fileHeadPtr);
                }

                OperationStatistic.AnalizeMetadataDuration = DateTime.Now - operationStart;
            }
        }


        /// <summary>
        /// Static so that FirstFrameTime can get a frame of the right type without an instance.
        /// </summary>
        public static RawFrame GetEmptyFrame()
        {
            return new DRAVINIAFrame();
        }

        public override RawFrame GetFrameBlank()
        {
            return GetEmptyFrame();
        }

        /// <summary>
        /// With a KeyFrameIndex, entry 0 is taken as the first key frame's position. With the
        /// per-frame index, the first VideoI entry in index order is read, and the method returns
        /// false if there is none. Without either index, the base class search is used.
        /// </summary>
        public override bool GetFirstIntraFrame(RawFrame frame)
        {
            if (keyFrameIndex != null)
            {
                return GetFrame(keyFrameIndex[0], frame);
            }
            else if (draviniaFrameIndex != null)
            {
                foreach (DraviniaFrameIndexItem item in draviniaFrameIndex)
                {
                    if (item.FrameType == FrameType.VideoI)
                    {
                        return GetFrame(item.Position, frame);
                    }
                }
                return false;
            }
            else
            {
                return base.GetFirstIntraFrame(frame);
            }
        }

        /// <summary>
        /// Returns the file position of an intra frame near wantedTime, or -1, and sets streamTime
        /// to that frame's time as a side effect. The two indexes apply the seek type themselves.
        /// The fallback ignores the seek type and uses intraVideoFramesPositions, scanning forward
        /// first when the wanted time lies past the known part of the file.
        /// </summary>
        public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType type)
        {
            if (keyFrameIndex != null)
            {
                KeyFrameInfo res = keyFrameIndex.SeekPositionByTime(wantedTime, type);
                if (res.position != -1)
                {
                    streamTime = res.frameTime;
                }
                return res.position;
            }
            else if (draviniaFrameIndex != null)
            {
                DraviniaFrameIndexItem item = draviniaFrameIndex.GetItemByTime(wantedTime, type);
                if (item != null)
                {
                    streamTime = item.Time;
                    return item.Position;
                }

                return -1;
            }
            else
            {
                if (stream == null)
                {
                    return -1;
                }

                DateTime timestamp = DateTime.MinValue;

                // When positions are incomplete and wantedTime is later than the last known intra
                // frame, SeekTime registers positions as far as the first intra frame after
                // wantedTime and records it in lastIntraVideoFrameTime. That frame is then chosen.
                if ((!isIntraVideoFramesPositionCompleted) && (lastIntraVideoFrameTime < wantedTime))
                {
                    SeekTime(wantedTime);
                    if (lastIntraVideoFrameTime != DateTime.MinValue)
                    {
                        timestamp = lastIntraVideoFrameTime;
                    }
                }
                else
                {
                    // Picks the last registered key at or before wantedTime, or the first key if
                    // every key is later. This relies on the keys enumerating in ascending time
                    // order. Example: keys 10:00:00, 10:00:02 and 10:00:04 with wanted 10:00:03
                    // give 10:00:02; wanted 09:59:59 gives 10:00:00.
                    foreach (DateTime positionTimstamp in intraVideoFramesPositions.Keys)
                    {
                        if (positionTimstamp > wantedTime)
                        {
                            if (timestamp != DateTime.MinValue)
                            {
                                break;
                            }
                            else
                            {
                                timestamp = positionTimstamp;
                                break;
                            }
                        }
                        else
                        {
                            timestamp = positionTimstamp;
                        }
                    }
                }

                if (timestamp != DateTime.MinValue)
                {
                    streamTime = timestamp;
                    return intraVideoFramesPositions[timestamp];
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Index into draviniaFrameIndex of the frame last read or looked up, or -1 before any
        /// lookup. GetNextFramePosition steps forward from it when it still matches streamTime, and
        /// searches again when it does not.
        /// </summary>
        int currentFramePosition = -1;

        /// <summary>
        /// With the per-frame index, finds the first entry that fits the type filter: Unknown takes
        /// any entry, Audio takes only audio, and Video takes anything that is not audio. It seeks
        /// there and reads, and returns false if no entry fits. Without that index, the base class
        /// search runs.
        /// </summary>
        public override bool GetFirstFrame(RawFrame frame, FrameType type)
        {
            if (draviniaFrameIndex != null)
            {
                if (isDisposed)
                {
                    return false;
                }

                long streamPosition = -1;
                currentFramePosition = 0;
                while (currentFramePosition < draviniaFrameIndex.Count)
                {
                    if ((type == FrameType.Unknown) ||
                        ((type == FrameType.Audio) && (draviniaFrameIndex[currentFramePosition].FrameType == FrameType.Audio)) ||
                        ((type == FrameType.Video) && (draviniaFrameIndex[currentFramePosition].FrameType != FrameType.Audio)))
                    {
                        streamPosition = draviniaFrameIndex[currentFramePosition].Position;
                        break;
                    }
                    currentFramePosition++;
                }

                if (streamPosition == -1)
                {
                    return false;
                }

                if (streamPosition != stream.Position)
                {
                    stream.Seek(streamPosition, SeekOrigin.Begin);
                }
                return ReadFrame((DRAVINIAFrame)frame, type);
            }
            else
            {
                return base.GetFirstFrame(frame, type);
            }
        }

        /// <summary>
        /// With the per-frame index, seeks to the position and reads a frame of any type. It also
        /// moves currentFramePosition to the entry with that position so that later steps continue
        /// from it. If no entry matches, the loop bound leaves currentFramePosition on the last
        /// entry.
        /// </summary>
        public override bool GetFrame(long position, RawFrame frame)
        {
            if (draviniaFrameIndex != null)
            {
                if (isDisposed)
                {
                    return false;
                }
                if (stream != null)
                {
                    lock (stream)
                    {
                        stream.Seek(position, SeekOrigin.Begin);

                        currentFramePosition = 0;
                        while (currentFramePosition < draviniaFrameIndex.Count - 1)
                        {
                            if (draviniaFrameIndex[currentFramePosition].Position == position)
                            {
                                break;
                            }
                            currentFramePosition++;
                        }

                        return ReadFrame((DRAVINIAFrame)frame, FrameType.Unknown);
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return base.GetFrame(position, frame);
            }
        }

        /// <summary>
        /// Reads the next frame of the requested type. Each pass checks for the end of data, asks
        /// GetNextFramePosition where the next frame starts, seeks there and reads. ReadFrame
        /// returns false for frames it skipped (ACELP audio or the wrong type) after moving past
        /// them, so the loop keeps going. The loop ends with false only when a read leaves the
        /// position unchanged, for example at an incomplete trailing frame.
        /// </summary>
        public override bool GetNextFrame(RawFrame frame, FrameType type)
        {
            if (stream == null)
            {
                return false;
            }

            DRAVINIAFrame dravinia = frame as DRAVINIAFrame;
            if (dravinia == null)
            {
                return false;
            }


            try
            {
                lock (stream)
                {
                    while (true)
                    {
                        if (draviniaFrameIndex != null)
                        {
                            // With the per-frame index, data ends once streamTime equals the time
                            // of the last index entry.
                            if (streamTime == draviniaFrameIndex[draviniaFrameIndex.Count - 1].Time)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // Without the per-frame index, data ends at the start of the trailing
                            // index block, if there is one, or at the file end.
                            if (
                                    ((fileHead.storeHead.end_head.frame_index_position > 0) && (stream.Position >= fileHead.storeHead.end_head.frame_index_position)) || 
                                    (stream.Position == stream.Length)
                                )
                            {
                                return false;
                            }
                        }

                        long currentPosition = stream.Position;
                        long nextFramePosition = GetNextFramePosition(type);

                        if (nextFramePosition != currentPosition)
                        {
                            // The seek is relative, so the offset is the difference between the
                            // target and the current position.
                            stream.Seek(nextFramePosition - currentPosition, SeekOrigin.Current);
                            currentPosition = stream.Position;
                        }

                        if (ReadFrame(dravinia, type))
                        {
                            // Without any index, every intra frame that is read is registered,
                            // which builds up the seek table that GetNextFrame's fallback uses.
                            if ((keyFrameIndex == null) && (draviniaFrameIndex == null))
                            {
                                RegFramePosition(dravinia.Type, dravinia.frameHead.Timestamp, currentPosition);
                            }

                            return true;
                        }
                        else if (stream.Position == currentPosition)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                return false;
            }
            catch (ReadingNextFrameException ex)
            {
                ExceptionManager.Publish(ex);
                return false;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new ReadingNextFrameException(deviceName, FileFullName, ex));
                return false;
            }

        }

        /// <summary>
        /// Reads the frame at the current position into frame. It returns true only when a frame of
        /// the requested type was read in full. The method returns false after skipping ACELP audio
        /// or a frame of another type, on a short read, and on an incomplete trailing frame, where
        /// it rewinds to the header start. A content length of 0 or less throws, and any error
        /// reaches the caller wrapped in ReadingNextFrameException.
        /// </summary>
        private bool ReadFrame(DRAVINIAFrame frame, FrameType type)
        {
            try
            {
                if (frameHead_ptr == IntPtr.Zero)
                {
                    frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);
                }

                if (frameHead_length > frame_length)
                {
                    frame_length = frameHead_length;
                    frame_content = new byte[frame_length];
                }

                lock (stream)
                {
                    long currentPosition = stream.Position;
                    if (stream.Read(frame_content, 0, frameHead_length) != frameHead_length)
                    {
                        return false;
                    }
                    else
                    {
                        Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);
                        frame.frameHead = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof(DRAVINIA_FRAME_HEAD_STORE)));
                    }

                    // ACELP audio frames are never returned. Skipping both content and title data
                    // keeps the stream on the next header.
                    if (frame.frameHead.storeHead.frame_type == (short)FrameType.AUDIO_ACELP)
                    {
                        //Был об'ект acelp, пропускаем
                        stream.Seek(frame.frameHead.storeHead.content_legth + frame.frameHead.storeHead.title_data_length, SeekOrigin.Current);
                        return false;
                    }

                    if (frame.frameHead.storeHead.content_legth <= 0)
                    {
                        throw new InvalidFrameSizeException(FileFullName, frame.frameHead.storeHead.content_legth);
                    }


                    //Данный кадр будет возвращен
                    if (
                            (type == FrameType.Unknown) || 
                            (type == frame.Type) || 
                            ((type == FrameType.Video) && frame.IsVideo)
                        )
                    {
                        // Title data sits between the header and the content as a run of
                        // serialized objects taking exactly title_data_length bytes. Objects are
                        // read until that end position is reached.
                        if (frame.frameHead.storeHead.title_data_length > 0)
                        {
                            long end_position = stream.Position + frame.frameHead.storeHead.title_data_length;
                            try
                            {

                                // The formatter is created once per stream and reused for every
                                // frame that has title data.
                                if (bf == null)
                                {
                                    bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new Peldatro.RecordFileStreamBase.TitleDataSerializationBinder() };
                                }
                                List<object> titles = new List<object>();
                                while (stream.Position < end_position)
                                {
                                    titles.Add(bf.Deserialize(stream));
                                }
                                frame.TitleData = new object[titles.Count];
                                titles.CopyTo(frame.TitleData);
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new TitleDataReadException(ex));
                                frame.TitleData = null;
                                stream.Seek(end_position, SeekOrigin.Begin);
                            }
                        }
                        else
                        {
                            frame.TitleData = null;
                        }


                        // Content that runs past the current file length means the file is still
                        // being written. Rewinding to the header start lets a later call read the
                        // same frame again, and GetNextFrame treats the unchanged position as the
                        // end of data.
                        if (stream.Position + frame.frameHead.storeHead.content_legth > stream.Length)
                        {
                            //Дошли до конца файла - файл не завершен
                            stream.Seek(currentPosition, SeekOrigin.Begin);
                            return false;
                        }

                        // The shared buffer is replaced only when a frame is larger than any frame
                        // before it. Example: after a 40 KB frame, a 30 KB frame reuses the same
                        // buffer.
                        if (frame.frameHead.storeHead.content_legth > frame_length)
                        {
                            frame_length = frame.frameHead.storeHead.content_legth;
                            frame_content = new byte[frame_length];
                        }

                        if (stream.Read(frame_content, 0, frame.frameHead.storeHead.content_legth) != frame.frameHead.storeHead.content_legth)
                        {
                            return false;
                        }
                        else
                        {
                            // Fill gets the shared buffer, the content length, this stream and the
                            // file position of the frame's header.
                            frame.Fill(frame_content, frame.frameHead.storeHead.content_legth, this, currentPosition, true, 0);
                            // Setting CorrectionTime makes FrameTime return the corrected time,
                            // and streamTime then follows that corrected time.
                            frame.CorrectionTime = correctionTime;
                            streamTime = frame.FrameTime;
                            return true;
                        }
                    }
                    else
                    {
                        // Frames of an unwanted type are skipped over both payload parts, so the
                        // next call starts on a header.
                        stream.Seek(frame.frameHead.storeHead.content_legth + frame.frameHead.storeHead.title_data_length, SeekOrigin.Current);

                        return false;
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ReadingNextFrameException(deviceName, FileFullName, ex);
            }
        }

        /// <summary>
        /// True when every intra frame position is known: either an index was loaded, or SeekTime
        /// scanned a complete file exactly to its end. While it is false, GetNextIntraPosition may
        /// scan further.
        /// </summary>
        bool isIntraVideoFramesPositionCompleted = false;

        /// <summary>
        /// Scans headers only, skipping title data and content, from the last known intra frame or
        /// else from the first frame. It registers intra positions until an intra frame later than
        /// wantedTime turns up or the file ends. It returns the raw timestamp of the last header
        /// read, or MinValue. The stream position is always restored, and errors end the scan
        /// without being reported.
        /// </summary>
        private DateTime SeekTime(DateTime wantedTime)
        {
            lock (stream)
            {
                long currentPosition = stream.Position;
                DateTime timestamp = DateTime.MinValue;

                if (lastIntraVideoFrameTime != DateTime.MinValue)
                {
                    stream.Seek(intraVideoFramesPositions[lastIntraVideoFrameTime], SeekOrigin.Begin);
                }
                else
                {
                    stream.Seek(firstFramePosition, SeekOrigin.Begin);
                }

                long frame_position = stream.Position;

                try
                {
                    if (frameHead_ptr == IntPtr.Zero)
                    {
                        frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);
                    }

                    if (frameHead_length > frame_length)
                    {
                        frame_length = frameHead_length;
                        frame_content = new byte[frame_length];
                    }


                    while (stream.Read(frame_content, 0, frameHead_length) == frameHead_length)
                    {
                        Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);

                        DRAVINIA_FRAME_HEAD frameHead = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof(DRAVINIA_FRAME_HEAD_STORE)));

                        RegFramePosition(frameHead.Type, frameHead.Timestamp, frame_position);

                        timestamp = frameHead.Timestamp;

                        // Example: with wantedTime 10:00:05 and intra frames at 10:00:00, 10:00:04
                        // and 10:00:08, the scan stops on the 10:00:08 header. That time becomes
                        // lastIntraVideoFrameTime and is returned.
                        if ((frameHead.Type == FrameType.VideoI) && (frameHead.Timestamp > wantedTime))
                        {
                            lastIntraVideoFrameTime = frameHead.Timestamp;

                            //position of time wanted was found
                            break;
                        }

                        //дошли до конца файла - дальше быстро перемотать нельзя
                        if (stream.Position + frameHead.storeHead.content_legth + frameHead.storeHead.title_data_length > stream.Length)
                        {
                            break;
                        }

                        stream.Seek((long)(frameHead.storeHead.content_legth + frameHead.storeHead.title_data_length), SeekOrigin.Current);
                        frame_position = stream.Position;
                    }

                    // frame_position moves only after a full skip, so equality with the stream
                    // length means the scan ended cleanly on the last frame. Together with
                    // isFileComplete, that proves no intra frame was missed.
                    isIntraVideoFramesPositionCompleted = isFileComplete && (frame_position == stream.Length);
                }
                catch { }
                finally
                {
                    stream.Seek(currentPosition, SeekOrigin.Begin);
                }

                return timestamp;
            }//lock(stream)
        }

        /// <summary>
        /// Only intra video frames are recorded. The first position seen for a timestamp is kept,
        /// and later frames with the same timestamp are ignored.
        /// </summary>
        private void RegFramePosition(FrameType type, DateTime timestamp, long position)
        {
            if ((type == FrameType.VideoI) && (!intraVideoFramesPositions.ContainsKey(timestamp)))
            {
                intraVideoFramesPositions.Add(timestamp, position);
            }
        }

        /// <summary>
        /// Возвращает всю запись, сформированную за время текущего сеанса просмотра при условии 
        /// активного состояния объекта потока
        /// </summary>
        public override List<FrameStatisticItem> GetFrameStatistic()
        {
            if (stream == null)
            {
                return null;
            }

            if (frameStatistic == null)
            {
                DateTime operationStart = DateTime.Now;

                frameStatistic = null;
                if (draviniaFrameIndex != null)
                {
                    frameStatistic = new List<FrameStatisticItem>(draviniaFrameIndex.Count);
                    foreach (DraviniaFrameIndexItem item in draviniaFrameIndex)
                    {
                        frameStatistic.Add(new FrameStatisticItem(item.FrameType, item.Time, (int)item.Position, item.FrameLength - frameHead_length, 0, fileInfo.Name));
                    }
                }
                else
                {
                    frameStatistic = new List<FrameStatisticItem>();
                    lock (stream)
                    {
                        long currentPosition = stream.Position;


                        // The scan saves the current position and restores it in finally, so
                        // calling this while playback is running does not move the reader.
                        stream.Seek(firstFramePosition, SeekOrigin.Begin);

                        try
                        {
                            if (frameHead_ptr == IntPtr.Zero)
                            {
                                frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);
                            }

                            if (frameHead_length > frame_length)
                            {
                                frame_length = frameHead_length;
                                frame_content = new byte[frame_length];
                            }

                            long framePosition = stream.Position;

                            while (stream.Read(frame_content, 0, frameHead_length) == frameHead_length)
                            {
                                Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);

                                DRAVINIA_FRAME_HEAD frameHead = new DRAVINIA_FRAME_HEAD((DRAVINIA_FRAME_HEAD_STORE)Marshal.PtrToStructure(frameHead_ptr, typeof(DRAVINIA_FRAME_HEAD_STORE)));

                                frameStatistic.Add(new FrameStatisticItem(frameHead.Type, correctionTime != TimeSpan.MinValue ? frameHead.Timestamp.Add(correctionTime) : frameHead.Timestamp, (int)framePosition, frameHead.storeHead.content_legth, 0, fileInfo.Name));

                                stream.Seek((long)(frameHead.storeHead.content_legth + frameHead.storeHead.title_data_length), SeekOrigin.Current);
                                framePosition = stream.Position;

                                // Stops before the trailing index block so that index bytes are
                                // not parsed as frame headers.
                                if ((fileHead.storeHead.end_head.frame_index_position > 0) && (framePosition >= fileHead.storeHead.end_head.frame_index_position))
                                {
                                    break;
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            stream.Seek(currentPosition, SeekOrigin.Begin);
                        }
                    }//lock(stream)

                    frameStatistic.Sort(new FrameStatisticItemComparer());
                }

                OperationStatistic.CreateFrameStatisticDuration = DateTime.Now - operationStart;
            }

            return frameStatistic;
        }

        /// <summary>
        /// With the per-frame index, returns the position of the frame to read next and sets
        /// streamTime to that frame's time. Without the index, or once disposed, it returns the
        /// current stream position, or 0 when there is no stream, so the caller stays where it is.
        /// </summary>
        private long GetNextFramePosition(FrameType type)
        {
            long currentPosition = 0;
            if (!isDisposed)
            {
                currentPosition = stream == null ? currentPosition : stream.Position;

                if (draviniaFrameIndex != null)
                {
                    // When currentFramePosition no longer points at the entry for streamTime, for
                    // example after a seek, it is found again by binary search on time. When there
                    // is no exact match, it stays on the last probed entry.
                    if ((currentFramePosition == -1) || (draviniaFrameIndex.Count <= currentFramePosition) || (draviniaFrameIndex[currentFramePosition].Time != streamTime))
                    {
                        //Внимание - способ оптимизации времени работы. Копипаст из draviniaFrameIndex.GetItemByTime(session.CurrentTime, PositionSeekType.SEEK_LOWER_BOUND)
                        int lastIndex = -1;
                        int firstIndex = draviniaFrameIndex.Count;

                        // Example: entry times [t0, t1, t2, t3] with streamTime t2 start with
                        // lastIndex -1 and firstIndex 4. The probe at 1 finds t1 < t2, so
                        // lastIndex becomes 1. The probe at 2 matches and the loop breaks, so the
                        // current frame is read again rather than skipped.
                        while (firstIndex - lastIndex > 1)
                        {
                            currentFramePosition = (lastIndex + firstIndex) >> 1;
                            if (draviniaFrameIndex[currentFramePosition].Time == streamTime)
                            {
                                break;
                            }
                            if (draviniaFrameIndex[currentFramePosition].Time > streamTime)
                            {
                                firstIndex = currentFramePosition;
                            }
                            if (draviniaFrameIndex[currentFramePosition].Time < streamTime)
                            {
                                lastIndex = currentFramePosition;
                            }
                        }
                    }
                    else
                    {
                        // When in step, moves ahead to the next entry that fits the type filter.
                        // If none fits, it stops on the last entry whatever its type.
                        while (currentFramePosition < draviniaFrameIndex.Count - 1)
                        {
                            currentFramePosition++;
                            if ((type == FrameType.Unknown) ||
                                ((type == FrameType.Audio) && (draviniaFrameIndex[currentFramePosition].FrameType == FrameType.Audio)) ||
                                ((type == FrameType.Video) && (draviniaFrameIndex[currentFramePosition].FrameType != FrameType.Audio)))
                            {
                                break;
                            }
                        }
                    }
                    if ((currentFramePosition > -1) && (currentFramePosition < draviniaFrameIndex.Count))
                    {
                        streamTime = draviniaFrameIndex[currentFramePosition].Time;
                        return draviniaFrameIndex[currentFramePosition].Position;
                    }
                }
            }

            return currentPosition;
        }

        /// <summary>
        /// Создание дупликата потока
        /// </summary>
        public override object Clone()
        {
            FrameStream frameStream = new FrameStreamDRAVINIA(new System.IO.FileInfo(fileInfo.FullName), FirstFrameTime);
            CopyTo(frameStream);

            return frameStream;
        }

        /// <summary>
        /// Копирование данных из текущего объекта в объект в frameStream
        /// </summary>
        /// <param name="frameStream">Объект потока, в который копируются данные</param>
        protected override void CopyTo(FrameStream frameStream)
        {
            base.CopyTo(frameStream);

            FrameStreamDRAVINIA dest = frameStream as FrameStreamDRAVINIA;

            if (dest != null)
            {
                if ((keyFrameIndex != null) && (keyFrameIndex.Count > 0))
                {
                    dest.keyFrameIndex = (VideoSource.KeyFrameIndex)keyFrameIndex.Clone();
                }

                if ((draviniaFrameIndex != null) && (draviniaFrameIndex.Count > 0))
                {
                    dest.draviniaFrameIndex = (DraviniaFrameIndex)draviniaFrameIndex.Clone();
                }
            }
        }

        /// <summary>
        /// The base class is disposed first, then the unmanaged header buffer is freed. Zeroing the
        /// pointer makes a second Dispose skip the free.
        /// </summary>
        public override void Dispose()
        {

            base.Dispose();
            if (frameHead_ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(frameHead_ptr);
                frameHead_ptr = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// A raw frame together with the decoded header it was read from. Type and time come from that
    /// header, and CorrectionTime moves the reported time.
    /// </summary>
    public class DRAVINIAFrame : RawFrame
    {
        public DRAVINIA_FRAME_HEAD frameHead;

        public TimeSpan CorrectionTime { get; set; }

        /// <summary>
        /// Returns the stored time plus CorrectionTime unless that is MinValue. Setting FrameTime
        /// does nothing, so the time can only change through frameHead or CorrectionTime.
        /// </summary>
        public override DateTime FrameTime
        {
            get
            {
                if (frameHead == null)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    if (CorrectionTime != TimeSpan.MinValue)
                    {
                        return frameHead.Timestamp.Add(CorrectionTime);
                    }
                    else
                    {
                        return frameHead.Timestamp;
                    }
                }
            }

            set
            {
            }
        }

        /// <summary>
        /// Unknown until a header is attached. After that, it is the stored frame_type cast to
        /// FrameType.
        /// </summary>
        public override FrameType Type
        {
            get
            {
                if (frameHead == null)
                {
                    return FrameType.Unknown;
                }
                else
                {
                    return frameHead.Type;
                }
            }
        }

        /// <summary>
        /// Needs frameHead to be set, because it reads the content length without a null check.
        /// </summary>
        public override int Frame_Length
        {
            get
            {
                return frameHead.storeHead.content_legth;
            }
        }

        /// <summary>
        /// The header is a class, so the destination shares the same DRAVINIA_FRAME_HEAD object
        /// rather than getting a copy of it.
        /// </summary>
        public override void CopyTo(RawFrame destFrame)
        {
            base.CopyTo(destFrame);

            if (destFrame is DRAVINIAFrame)
            {
                ((DRAVINIAFrame)destFrame).frameHead = frameHead;
            }
        }
    }

    /// <summary>
    /// Wraps the stored frame header struct. Timestamp decodes the stored 64-bit value with
    /// DateTime.FromBinary, and Type casts frame_type straight to FrameType.
    /// </summary>
    public class DRAVINIA_FRAME_HEAD
    {
        public DateTime Timestamp
        {
            get
            {
                return DateTime.FromBinary(storeHead.timestamp);
            }
        }

        public FrameType Type
        {
            get
            {
                return (FrameType)storeHead.frame_type;
            }
        }

        public DRAVINIA_FRAME_HEAD_STORE storeHead;

        public DRAVINIA_FRAME_HEAD(DRAVINIA_FRAME_HEAD_STORE storeHead)
        {
            this.storeHead = storeHead;
        }
    }
}
