/*
 * Writes a recording file. An optional video stream, one audio stream and one subtitle slot are
 * declared first, and frames are then appended one after another behind a fixed file header. The
 * first frame write calls StartWriting, which marshals the whole DRAVINIA_FILE_HEAD_STORE with the
 * stream descriptions, so streams declared later are not in that header. Each frame is a
 * marshalled frame header, optional serialized subtitle objects and the content, and its position
 * and size go to DraviniaFileParams. CloseFile appends the frame index and then rewrites the end
 * part of the header with the totals. File writes run under writerSyncObject.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;

using log4net;

using VideoSource;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.Dravinia
{
    public class DraviniaFileWriter : BaseFileWriter
    {
        private ILog log;

        /// <summary>
        /// Holds a clone of the caller's connection string; when it is set, its address and channel
        /// fill the file header.
        /// </summary>
        private readonly ConString deviceConString = null;
        private readonly List<DRAVINIA_STREAM_HEAD_STORE> audioStreamsInfo = new List<DRAVINIA_STREAM_HEAD_STORE>();
        /// <summary>
        /// There is at most one video stream; this stays null until AddVideoStream succeeds.
        /// </summary>
        private DRAVINIA_STREAM_HEAD_STORE? videoStreamInfo = null;

        private DraviniaFileParams fileParams = null;
        private bool isSubtitleStreamOpen = false;
        /// <summary>
        /// Holds the current subtitle objects. They are serialized again into every frame written
        /// until WriteSubtitle replaces them or CloseFile clears them.
        /// </summary>
        private object[] titleObjects = null;

        /// <summary>
        /// These managed and unmanaged buffers are reused by CreateFrameHeader for every frame; the
        /// unmanaged one is freed in Dispose.
        /// </summary>
        private byte[] frameHeader = null;
        private IntPtr frameHeaderPtr = IntPtr.Zero;

        private byte[] frameBuffer = null;

        /// <summary>
        /// Counts only frame bytes (frame header, subtitle data and content), not the file header
        /// or the frame index written at close.
        /// </summary>
        public override long CurrentFileSize
        {
            get { return fileParams.AudioFramesTotalLength + fileParams.VideoFramesTotalLength; }
        }
        /// <summary>
        /// These forward to fileParams, which exists only after OpenFile; before that, reads return
        /// MinValue and writes are ignored.
        /// </summary>
        public override DateTime FirstAudioFrameTime
        {
            get { return fileParams != null ? fileParams.FirstAudioFrameTime : DateTime.MinValue; }
            protected set { if (fileParams != null) fileParams.FirstAudioFrameTime = value; }
        }
        public override DateTime LastAudioFrameTime
        {
            get { return fileParams != null ? fileParams.LastAudioFrameTime : DateTime.MinValue; }
            protected set { if (fileParams != null) fileParams.LastAudioFrameTime = value; }
        }
        public override DateTime FirstVideoFrameTime
        {
            get { return fileParams != null ? fileParams.FirstVideoFrameTime : DateTime.MinValue; }
            protected set { if (fileParams != null) fileParams.FirstVideoFrameTime = value; }
        }
        public override DateTime LastVideoFrameTime
        {
            get { return fileParams != null ? fileParams.LastVideoFrameTime : DateTime.MinValue; }
            protected set { if (fileParams != null) fileParams.LastVideoFrameTime = value; }
        }

        public DraviniaFileWriter(ConString deviceConString = null, ILog log = null) : base()
        {
            // A clone is stored rather than the caller's instance. If no log is given, a logger
            // named for this class is used.
            this.deviceConString = (ConString)deviceConString?.Clone();
            this.log = log ?? LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public DraviniaFileWriter(string fileName, ConString deviceConString = null, ILog log = null) : this(deviceConString, log)
        {
            OpenFile(fileName);
        }

        /// <summary>
        /// Only one audio stream is accepted: a second call finds Count 1 and throws, so the stream
        /// number is always 0. The base call runs first. Any failure other than a thread abort is
        /// wrapped in AddAudioStreamException, with -1 for the fields of a null waveFormat.
        /// </summary>
        public override int AddAudioStream(WaveFormatEx waveFormat, byte[] codecSpecificParams = null)
        {
            lock (writerSyncObject)
            {
                try
                {
                    base.AddAudioStream(waveFormat, codecSpecificParams);

                    if (0 < audioStreamsInfo.Count)
                    {
                        throw new CheckAudioStreamIdException(FileName, audioStreamsInfo.Count);
                    }

                    // The format name is stored as UTF-16 text padded or truncated to
                    // DRAVINIA_STREAM_FORMAT_LENGTH bytes. With 10 bytes, names longer than 5
                    // characters are cut.
                    byte[] streamFormatBytes = Encoding.Unicode.GetBytes(waveFormat.wFormatTag.ToStreamFormat().ToString());
                    Array.Resize(ref streamFormatBytes, DraviniaRecordConstant.DRAVINIA_STREAM_FORMAT_LENGTH);

                    DRAVINIA_STREAM_HEAD_STORE streamInfo = new DRAVINIA_STREAM_HEAD_STORE()
                    {
                        stream_number = (short)audioStreamsInfo.Count,
                        is_video = false,
                        format = streamFormatBytes,
                        audio_bits_per_sample = waveFormat.wBitsPerSample,
                        audio_channels = waveFormat.nChannels,
                        audio_samples_per_sec = waveFormat.nSamplesPerSec
                    };

                    audioStreamsInfo.Add(streamInfo);

                    // A logging failure is swallowed so that it cannot fail the stream setup.
                    if (log.IsDebugEnabled)
                    {
                        try
                        {
                            log.DebugFormat(LogMessages.Log_AddAudioStream, FileName, streamInfo.stream_number, waveFormat.wFormatTag, waveFormat.nChannels, waveFormat.wBitsPerSample, waveFormat.nSamplesPerSec);
                        }
                        catch
                        {
                        }
                    }

                    return streamInfo.stream_number;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new AddAudioStreamException(FileName, waveFormat?.nChannels ?? -1, waveFormat?.wBitsPerSample ?? -1, waveFormat?.nSamplesPerSec ?? -1, ex);
                }
            }
        }

        /// <summary>
        /// Only one subtitle stream, with id 0, is allowed, and the flag is set before the base
        /// call. An AddSubtitleStreamException passes through unwrapped; anything else is wrapped
        /// in one.
        /// </summary>
        public override int AddSubtitleStream()
        {
            lock (writerSyncObject)
            {
                try
                {
                    if (isSubtitleStreamOpen)
                    {
                        throw new CheckSubtitleStreamIdException(FileName, 0);
                    }

                    isSubtitleStreamOpen = true;

                    return base.AddSubtitleStream();
                }
                catch (AddSubtitleStreamException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new AddSubtitleStreamException(FileName, ex);
                }
            }
        }

        /// <summary>
        /// Only one video stream is allowed. Its descriptor leaves stream_number at 0, the same as
        /// the audio stream, so frames tell the two kinds apart by frame_type. A frameRate of 0 is
        /// stored as it is.
        /// </summary>
        public override void AddVideoStream(int width, int height, int compression, int frameRate = 0)
        {
            lock (writerSyncObject)
            {
                try
                {
                    base.AddVideoStream(width, height, compression, frameRate);

                    // The check comes after base.AddVideoStream, so the base call runs even on a
                    // repeated add.
                    if (videoStreamInfo != null)
                    {
                        throw new VideoStreamAlreadyAddedException(FileName);
                    }

                    byte[] streamFormatBytes = Encoding.Unicode.GetBytes(compression.ToStreamFormat().ToString());
                    Array.Resize(ref streamFormatBytes, DraviniaRecordConstant.DRAVINIA_STREAM_FORMAT_LENGTH);

                    videoStreamInfo = new DRAVINIA_STREAM_HEAD_STORE()
                    {
                        is_video = true,
                        fps = frameRate,
                        format = streamFormatBytes,
                        video_width = width,
                        video_height = height
                    };
                    if (log.IsDebugEnabled)
                    {
                        try
                        {
                            log.DebugFormat(LogMessages.Log_AddVideoStream, FileName, width, height, compression, frameRate);
                        }
                        catch
                        {
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new AddVideoStreamException(FileName, width, height, compression, frameRate, ex);
                }
            }
        }

        /// <summary>
        /// The end part of the header is written only if frames were written, so a file with no
        /// frames gets no header at all. Errors are published through ExceptionManager instead of
        /// thrown, and stream and subtitle state is cleared after the base close.
        /// </summary>
        public override void CloseFile()
        {
            try
            {
                if (startedWriting)
                {
                    lock (writerSyncObject)
                    {
                        CheckOpen();

                        // This must run before the Seek: it appends the frame index at the current
                        // end of the file and records that position in the end part.
                        byte[] fileHeaderEndBytes = CreateFileHeaderEnd();

                        // The end part of the header sits right after the begin part, at offset
                        // sizeof(DRAVINIA_FILE_HEAD_STORE_BEG).
                        fileStream.Seek(Marshal.SizeOf(typeof(DRAVINIA_FILE_HEAD_STORE_BEG)), SeekOrigin.Begin);
                        fileStream.Write(fileHeaderEndBytes, 0, fileHeaderEndBytes.Length);

                        // With startedWriting false, the next frame written after a new OpenFile
                        // writes a fresh file header.
                        startedWriting = isSubtitleStreamOpen = false;
                    }
                }

                // base.CloseFile runs after the end part is written, because that write needs the
                // stream to be open.
                base.CloseFile();

                videoStreamInfo = null;
                audioStreamsInfo.Clear();
                titleObjects = null;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                try
                {
                    ExceptionManager.Publish(new FileSavingException(FileName, ex));
                }
                catch
                {
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    try
                    {
                        log.DebugFormat(LogMessages.Log_CloseFile, FileName);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the format from the stored descriptor: the UTF-16 name has its NUL padding
        /// removed and is parsed back into a StreamFormat. A name cut short by the byte limit fails
        /// Enum.Parse, which surfaces as GetAudioStreamFormatException.
        /// </summary>
        public override WaveFormatEx GetAudioStreamFormat(int streamId = 0)
        {
            try
            {
                CheckAudioStream(streamId);

                return new WaveFormatEx
                {
                    wFormatTag = ((StreamFormat)Enum.Parse(typeof(StreamFormat), Encoding.Unicode.GetString(audioStreamsInfo[streamId].format).Replace("\0", ""))).ToAudioFormatTag(),
                    nChannels = (short)audioStreamsInfo[streamId].audio_channels,
                    wBitsPerSample = (short)audioStreamsInfo[streamId].audio_bits_per_sample,
                    nSamplesPerSec = audioStreamsInfo[streamId].audio_samples_per_sec
                };
            }
            catch (Exception ex)
            {
                throw new GetAudioStreamFormatException(FileName, streamId, ex);
            }
        }

        public override FileParams GetFileParams()
        {
            return fileParams;
        }

        /// <summary>
        /// Each opened file gets fresh statistics; stream declarations are not reset here but in
        /// CloseFile.
        /// </summary>
        public override void OpenFile(string fileName)
        {
            try
            {
                base.OpenFile(fileName);

                fileParams = new DraviniaFileParams();

                if (log?.IsDebugEnabled ?? false)
                {
                    try
                    {
                        log.DebugFormat(LogMessages.Log_OpenFile, fileName);
                    }
                    catch
                    {
                    }
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new FileOpeningException(FileName, ex);
            }
        }

        /// <summary>
        /// frameTime is required: with the default null, frameTime.Value throws and the call fails
        /// with WriteAudioFrameException. A zero frameLength is accepted and writes a frame with no
        /// content.
        /// </summary>
        public override bool WriteAudioFrame(IntPtr framePtr, int frameLength, int streamId = 0, long timestamp = 0, DateTime? frameTime = new DateTime?())
        {
            try
            {
                if (framePtr == IntPtr.Zero)
                {
                    throw new ArgumentNullException(nameof(framePtr));
                }

                if (frameLength < 0)
                {
                    throw new ArgumentInvalidException(nameof(frameLength));
                }

                CheckAudioStream(streamId);

                WriteFrame(FrameType.Audio, frameTime.Value, framePtr, frameLength, (short)streamId);
            }
            catch (Exception ex)
            {
                throw new WriteAudioFrameException(FileName, streamId, ex);
            }

            return true;
        }

        /// <summary>
        /// startIndex and frameLength are not range-checked here; FileStream.Write rejects a range
        /// that runs past the end of frameData.
        /// </summary>
        public override bool WriteAudioFrame(byte[] frameData, int frameLength, int startIndex = 0, int streamId = 0, long timestamp = 0, DateTime? frameTime = new DateTime?())
        {
            try
            {
                if (frameData == null)
                {
                    throw new ArgumentNullException(nameof(frameData));
                }

                if (frameLength < 0)
                {
                    throw new ArgumentInvalidException(nameof(frameLength));
                }

                CheckAudioStream(streamId);

                WriteFrame(FrameType.Audio, frameTime.Value, frameData, frameLength, startIndex, (short)streamId);
            }
            catch (Exception ex)
            {
                throw new WriteAudioFrameException(FileName, streamId, ex);
            }

            return true;
        }

        /// <summary>
        /// The objects are copied into an array at once and are then attached to every later frame,
        /// not only the next one. A null subtitleData fails in the List constructor and is wrapped.
        /// </summary>
        public override bool WriteSubtitle(IEnumerable<object> subtitleData, int streamId = 0)
        {
            try
            {
                CheckSubtitleStream(streamId);

                titleObjects = new List<object>(subtitleData).ToArray();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WriteTitleDataException(FileName, ex);
            }

            return true;
        }

        /// <summary>
        /// isKeyFrame picks VideoI or VideoP, and VideoI restarts the GOP count in
        /// DraviniaFileParams. As with audio, frameTime must have a value.
        /// </summary>
        public override bool WriteVideoFrame(IntPtr framePtr, int frameLength, bool isKeyFrame = true, long timestamp = 0, DateTime? frameTime = new DateTime?())
        {
            try
            {
                if (framePtr == IntPtr.Zero)
                {
                    throw new ArgumentNullException(nameof(framePtr));
                }

                if (frameLength < 0)
                {
                    throw new ArgumentInvalidException(nameof(frameLength));
                }

                CheckVideoStream();

                WriteFrame(isKeyFrame ? FrameType.VideoI : FrameType.VideoP, frameTime.Value, framePtr, frameLength);
            }
            catch (Exception ex)
            {
                throw new WriteVideoFrameException(FileName, ex);
            }

            return true;
        }

        public override bool WriteVideoFrame(byte[] frameData, int frameLength, int startIndex = 0, bool isKeyFrame = true, long timestamp = 0, DateTime? frameTime = new DateTime?())
        {
            try
            {
                if (frameData == null)
                {
                    throw new ArgumentNullException(nameof(frameData));
                }

                if (frameLength < 0)
                {
                    throw new ArgumentInvalidException(nameof(frameLength));
                }

                CheckVideoStream();

                WriteFrame(isKeyFrame ? FrameType.VideoI : FrameType.VideoP, frameTime.Value, frameData, frameLength, startIndex);
            }
            catch (Exception ex)
            {
                throw new WriteVideoFrameException(FileName, ex);
            }

            return true;
        }

        /// <summary>
        /// Valid ids are 0 to Count-1: with one stream only 0 passes, and with none every id fails.
        /// </summary>
        private void CheckAudioStream(int streamId)
        {
            if (audioStreamsInfo.Count - 1 < streamId || streamId < 0)
            {
                throw new CheckAudioStreamException(FileName, streamId);
            }
        }

        /// <summary>
        /// Only id 0 passes, and only after AddSubtitleStream.
        /// </summary>
        private void CheckSubtitleStream(int streamId)
        {
            if (0 < streamId || streamId < 0 || !isSubtitleStreamOpen)
            {
                throw new CheckSubtitleStreamException(FileName, streamId);
            }
        }

        private void CheckVideoStream()
        {
            if (videoStreamInfo == null)
            {
                throw new CheckVideoStreamException(FileName);
            }
        }

        /// <summary>
        /// Streams are listed video first and then audio, so with both present the video descriptor
        /// is slot 0 and audio is slot 1.
        /// </summary>
        private byte[] CreateFileHeader()
        {
            if (videoStreamInfo == null && audioStreamsInfo.Count == 0)
            {
                throw new NoWriteableFileStreamOpenException(FileName);
            }

            List<DRAVINIA_STREAM_HEAD_STORE> streams = new List<DRAVINIA_STREAM_HEAD_STORE>();

            if (videoStreamInfo != null)
            {
                streams.Add((DRAVINIA_STREAM_HEAD_STORE)videoStreamInfo);
            }

            if (0 < audioStreamsInfo.Count)
            {
                streams.AddRange(audioStreamsInfo);
            }

            DRAVINIA_FILE_HEAD_STORE fileHead = new DRAVINIA_FILE_HEAD_STORE(true);

            if (deviceConString != null)
            {
                // IPAddress.Parse throws on text that is not an address; an IPv4 address gives 4
                // bytes and IPv6 gives 16. Convert.ToByte throws for a channel outside 0..255.
                fileHead.beg_head.ip = IPAddress.Parse(deviceConString.ip).GetAddressBytes();
                fileHead.beg_head.channel = Convert.ToByte(deviceConString.channel);
                fileHead.beg_head.device_name = Encoding.Unicode.GetBytes("");
                Array.Resize(ref fileHead.beg_head.device_name, DraviniaRecordConstant.DRAVINIA_DEVICE_NAME_LENGTH);
            }

            fileHead.beg_head.streams = streams.ToArray();
            // The header always holds DRAVINIA_MAX_STREAM_NUM stream slots; unused slots are
            // default structs. More streams than that are left unresized.
            if (fileHead.beg_head.streams.Length < DraviniaRecordConstant.DRAVINIA_MAX_STREAM_NUM)
            {
                Array.Resize(ref fileHead.beg_head.streams, DraviniaRecordConstant.DRAVINIA_MAX_STREAM_NUM);
            }

            byte[] fileHeaderBytes = null;
            IntPtr headerPtr = IntPtr.Zero;

            // The struct is marshalled into unmanaged memory and copied back out as bytes; the
            // finally frees that memory even when marshalling throws.
            try
            {
                int length = Marshal.SizeOf(fileHead);
                headerPtr = Marshal.AllocHGlobal(length);
                Marshal.StructureToPtr(fileHead, headerPtr, true);

                fileHeaderBytes = new byte[length];
                Marshal.Copy(headerPtr, fileHeaderBytes, 0, length);
            }
            finally
            {
                if (headerPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(headerPtr);
                }
            }

            return fileHeaderBytes;
        }

        /// <summary>
        /// Called only from CloseFile. The frame index is written only when it is non-empty;
        /// otherwise frame_index_position and frame_index_length stay 0. Times are stored as
        /// DateTime.ToBinary values, so a kind with no frames stores MinValue.ToBinary().
        /// </summary>
        private byte[] CreateFileHeaderEnd()
        {
            DRAVINIA_FILE_HEAD_STORE_END fileHeadEnd = new DRAVINIA_FILE_HEAD_STORE_END()
            {
                last_video_frame_timestamp = fileParams.LastVideoFrameTime.ToBinary(),
                last_audio_frame_timestamp = fileParams.LastAudioFrameTime.ToBinary(),
                videoFramesTotalCount = fileParams.VideoFramesTotalCount,
                audioFramesTotalCount = fileParams.AudioFramesTotalCount,
                intraFramesTotalCount = fileParams.IntraFramesTotalCount,
                gopGroupSize = fileParams.GopGroupSize
            };

            if (fileParams.FrameIndexCount > 0)
            {
                byte[] frameIndex = fileParams.GetFrameIndexBuffer();
                if (0 < frameIndex?.Length)
                {
                    fileHeadEnd.frame_index_position = fileStream.Position;
                    fileHeadEnd.frame_index_length = frameIndex.Length;
                    fileStream.Write(frameIndex, 0, frameIndex.Length);
                }
            }

            var length = Marshal.SizeOf(fileHeadEnd);
            IntPtr headerPtr = IntPtr.Zero;
            byte[] fileHeaderEndBytes = null;

            try
            {
                headerPtr = Marshal.AllocHGlobal(length);
                Marshal.StructureToPtr(fileHeadEnd, headerPtr, true);

                fileHeaderEndBytes = new byte[length];
                Marshal.Copy(headerPtr, fileHeaderEndBytes, 0, length);
            }
            finally
            {
                if (headerPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(headerPtr);
                }
            }

            return fileHeaderEndBytes;
        }

        /// <summary>
        /// Returns the shared frameHeader buffer, which is overwritten on each call, so the caller
        /// must write it before the next frame; WriteFrame does this under the lock. The unmanaged
        /// block is allocated once, because the marshalled size of the struct is fixed.
        /// </summary>
        private byte[] CreateFrameHeader(FrameType frameType, int contentLength, int streamId, DateTime frameTime, int titleDataLength)
        {
            var frameHead = new DRAVINIA_FRAME_HEAD_STORE()
            {
                timestamp = frameTime.ToBinary(),
                frame_type = (short)frameType,
                content_legth = contentLength,
                stream_num = (short)streamId,
                title_data_length = titleDataLength,
                reserve = new byte[DraviniaRecordConstant.DRAVINIA_FRAME_HEAD_STORE_RESERVE_LENGTH]
            };

            int length = Marshal.SizeOf(frameHead);

            if (frameHeaderPtr == IntPtr.Zero)
            {
                frameHeaderPtr = Marshal.AllocHGlobal(length);
            }

            Marshal.StructureToPtr(frameHead, frameHeaderPtr, true);

            // The buffer is replaced only if it is shorter; for a fixed-size struct this happens
            // only on the first call.
            if ((frameHeader?.Length ?? -1) < length)
            {
                frameHeader = new byte[length];
            }
            Marshal.Copy(frameHeaderPtr, frameHeader, 0, length);

            return frameHeader;
        }

        /// <summary>
        /// Each non-null object is serialized with BinaryFormatter, back to back, into one byte
        /// array. Null entries are skipped, so an empty or all-null array gives zero bytes. On
        /// failure the error is published and null is returned, so the frame is written without
        /// subtitle data.
        /// </summary>
        private byte[] CreateTitleData(object[] titleObjects)
        {
            byte[] titleData = null;

            try
            {
                if (titleObjects != null)
                {
                    using (var mem = new MemoryStream())
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        for (int i = 0; i < titleObjects.Length; i++)
                        {
                            if (titleObjects[i] != null)
                            {
                                bf.Serialize(mem, titleObjects[i]);
                            }
                        }
                        titleData = mem.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new WriteTitleDataException(FileName, ex));
            }

            return titleData;
        }

        /// <summary>
        /// Called once per file, from WriteFrame under the lock. The whole header, including a
        /// default end part, goes out before the first frame, so CloseFile can later overwrite just
        /// the end part in place.
        /// </summary>
        private void StartWriting()
        {
            if (videoStreamInfo == null && audioStreamsInfo.Count == 0)
            {
                throw new NoWriteableFileStreamOpenException(FileName);
            }

            CheckOpen();

            startedWriting = true;

            byte[] fileHeaderBytes = CreateFileHeader();

            fileStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
        }

        private void WriteFrame(FrameType frameType, DateTime frameTime, IntPtr contentPtr, int contentLength, int streamId = 0)
        {
            // The buffer only grows and is reused for every pointer-based frame, so it is filled
            // and written under the writer lock.
            lock (writerSyncObject)
            {
                // For example, frames of 1000 and then 500 bytes keep a 1000-byte buffer, of which
                // only the first 500 bytes are copied and written.
                if ((frameBuffer?.Length ?? -1) < contentLength)
                {
                    frameBuffer = new byte[contentLength];
                }

                Marshal.Copy(contentPtr, frameBuffer, 0, contentLength);

                // The byte-array overload takes the lock again; Monitor locks are re-entrant, so
                // this does not block.
                WriteFrame(frameType, frameTime, frameBuffer, contentLength, 0, streamId);
            }
        }

        private void WriteFrame(FrameType frameType, DateTime frameTime, byte[] content, int contentLength, int contentOffset, int streamId = 0)
        {
            CheckOpen();

            CheckNotClosed();

            // Subtitle data is rebuilt from titleObjects for every frame, so its length can differ
            // from frame to frame.
            byte[] titleDataBytes = titleObjects == null ? null : CreateTitleData(titleObjects);
            int titleDataLength = titleDataBytes?.Length ?? 0;

            // File header, frame header, position, writes and statistics stay under one lock so
            // the file header is written once and the shared header buffer and the index offset
            // match the frame written.
            lock (writerSyncObject)
            {
                // The first frame of a file, from any stream, triggers the file header, so all
                // streams must be added before it.
                if (!startedWriting)
                {
                    StartWriting();
                }

                byte[] frameHeaderBytes = CreateFrameHeader(frameType, contentLength, streamId, frameTime, titleDataLength);

                // The index records where the frame header starts, before any of the frame's bytes
                // are written.
                long position = fileStream.Position;

                fileStream.Write(frameHeaderBytes, 0, frameHeaderBytes.Length);
                // frameLength totals the frame header, subtitle data and content; this sum feeds
                // CurrentFileSize through the statistics.
                int frameLength = frameHeaderBytes.Length;

                if (titleDataBytes != null)
                {
                    fileStream.Write(titleDataBytes, 0, titleDataBytes.Length);
                    frameLength += titleDataBytes.Length;
                }

                fileStream.Write(content, contentOffset, contentLength);
                frameLength += contentLength;

                // Flush pushes the frame out of the FileStream buffer after every frame.
                fileStream.Flush();

                // The statistics receive the same streamId as the frame header, which is 0 for
                // video.
                fileParams.AddFrameToStatistic(frameType, frameLength, frameTime, position, streamId);
            }
        }

        /// <summary>
        /// base.Dispose runs first, and then the unmanaged frame header block from
        /// CreateFrameHeader is freed; a failure there is ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (frameHeaderPtr != IntPtr.Zero)
            {
                try
                {
                    Marshal.FreeHGlobal(frameHeaderPtr);
                }
                catch
                {
                }
            }
        }
    }
}
