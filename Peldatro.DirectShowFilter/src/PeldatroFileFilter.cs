/*
 * Serves frames from .mp6 and .264 files to DirectShow output pins. A caller opens a file with
 * ReadFile, negotiates formats and buffers through GetVideoMediaType, GetAudioMediaType and the
 * Decide*BufferSize methods, then repeatedly passes media samples to FillVideoBuffer and
 * FillAudioBuffer, which copy the next frame from the current FileSourceStream. Three stream slots
 * are kept: curStream is played, nextStream is pre-opened by a 250 ms timer from the playlist set
 * by SetPlayFiles, and prevStream is disposed by that timer after FillVideoBuffer swaps files at
 * end of file. A second, one-second timer estimates real frame rates from the growth of the
 * position lists. lockStream, taken before each stream's own lock, guards frame reads and the
 * ReadFile and Dispose replacement of curStream, while caught failures are stored in
 * lastErrorMessage and reported as S_FALSE or E_FAIL.
 */
using System;
using System.Timers;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using DirectShowLib;
using Peldatro.DirectShowFilter;
using Peldatro.DirectShowFilterInterfaces;

public class PeldatroFileFilter : IFileSourceProperty, IPeldatroFileSourceSettings, IDisposable
{
    /// <summary>
    /// HRESULT values handed back to the DirectShow side; S_FALSE serves here as a soft failure or
    /// end-of-data signal rather than an exception.
    /// </summary>
    private const int NOERROR = 0;
    private const int S_FALSE = 1;
    /// <summary>
    /// Success-range code that FillVideoBuffer returns when it has just switched curStream to the
    /// pre-opened next file; the endOfStream latch treats it like NOERROR.
    /// </summary>
    private const int NOERROR_NEW_FILE = 16;
    private const int E_FAIL = unchecked((int)0x80004005);
    private const int E_POINTER = unchecked((int)0x80004003);
    private const int E_NOTIMPL = unchecked((int)0x80004001);
    /// <summary>
    /// Allocator requests for both pins ask for a single buffer with byte alignment.
    /// </summary>
    private const int OUT_BUFFER_ALIGN = 1;
    private const int OUT_BUFFERS_COUNT = 1;

    /// <summary>
    /// Audio sample spacing in 100 ns ticks, set by GetAudioMediaType as 10,000,000 divided by the
    /// stream's audio frame rate; at 25 frames per second that is 400,000.
    /// </summary>
    public long audioFrameInterval;
    /// <summary>
    /// FOURCC or file video type last written into the bitmap header by GetVideoMediaType.
    /// </summary>
    public uint compression;

    private System.Guid mp6Subtype = new System.Guid("9B689B78-2026-4090-AF73-1C49F91C4C7E");
    /// <summary>
    /// Default of 50 * 10,000,000 / 1000 = 500,000 ticks (50 ms) until GetVideoMediaType recomputes
    /// it from the file's duration.
    /// </summary>
    public long videoFrameInterval = 50 * TimeSpan.TicksPerSecond / 1000;
    private FilterState filterState;
    /// <summary>
    /// Latches once FillVideoBuffer returns anything other than NOERROR or NOERROR_NEW_FILE; only
    /// SetPositions clears it, and FillAudioBuffer reports S_FALSE while it is set.
    /// </summary>
    private bool endOfStream;
    /// <summary>
    /// Playlist with its start and end callbacks; SetPlayFiles replaces it as a whole.
    /// </summary>
    private PlaybackFileList playbackFiles = new PlaybackFileList(1);
    /// <summary>
    /// curStream is played, nextStream is opened ahead of time by streamTimer_Elapsed, and
    /// prevStream holds the stream just replaced until that timer disposes it.
    /// </summary>
    private FileSourceStream curStream;
    private FileSourceStream prevStream;
    private FileSourceStream nextStream;
  
    /// <summary>
    /// The one-second timer feeds the real frame rate estimates; the 250 ms timer drives start
    /// acknowledgements, disposal of the previous stream and pre-opening of the next file.
    /// </summary>
    private System.Timers.Timer frameRateTimer = new System.Timers.Timer(1000);
    private System.Timers.Timer streamTimer = new System.Timers.Timer(250);
    /// <summary>
    /// Position list counts seen at the last frame rate tick, so each tick can take the difference.
    /// </summary>
    private int beforeVideoFrameCount;
    private int beforeAudioFrameCount;
    public int realVideoFrameRate;
    public int realAudioFrameRate;
    /// <summary>
    /// Time supplied through SetClockingMark; when the playlist requires start acknowledgement, a
    /// pre-opened file becomes current only once its timeTag is not later than this mark.
    /// </summary>
    private DateTime clockingMark = DateTime.MinValue;
    /// <summary>
    /// Copied into each opened stream; when set, video samples carry the frame header ahead of the
    /// payload and the video media type uses mp6Subtype. GetVideoMediaType sets it to true.
    /// </summary>
    private bool isNativeVideoDecoderUse;
    /// <summary>
    /// Selects mp6Subtype with the file's own audio format tag in GetAudioMediaType; when false a
    /// G726 type is declared instead.
    /// </summary>
    private bool isNativeAudioDecoderUse = true;
    private DirectShowLib.WaveFormatEx waveFormatEx = new WaveFormatEx();
    /// <summary>
    /// Message of the most recent caught exception; successful calls do not clear it.
    /// </summary>
    public string lastErrorMessage = "";


    /// <summary>
    /// Returns an empty string when no file is open.
    /// </summary>
    public string FullName
    {
        get
        {
            if (curStream != null && curStream.fileInfo != null)
            {
                return curStream.fileInfo.FullName;
            }
            return "";
        }
    }

    /// <summary>
    /// This and the following counters read curStream directly, so they require a file to have been
    /// opened with ReadFile.
    /// </summary>
    public double VideoFrameRate
    {
        get
        {
            return curStream.VideoFrameRate;
        }
    }

    public double AudioFrameRate
    {
        get
        {
            return curStream.AudioFrameRate;
        }
    }

    public int TotalVideoFrameCount
    {
        get
        {
            return curStream.videoFramesPositions.Count;
        }
    }

    public int IVideoFrameCount
    {
        get
        {
            return curStream.IVideoFramesPositions.Count;
        }
    }

    public int TotalAudioFrameCount
    {
        get
        {
            return curStream.audioFramesPositions.Count;
        }
    }

    public int VideoFrameWidth
    {
        get
        {
            return curStream.VideoFrameWidth;
        }
    }

    public int VideoFrameHeight
    {
        get
        {
            return curStream.VideoFrameHeight;
        }
    }

    public PeldatroFileFilter()
    {
        // Both timers start disabled; Run starts streamTimer and the first filled sample starts
        // frameRateTimer.
        if (frameRateTimer != null)
        {
            frameRateTimer.Enabled = false;
            frameRateTimer.AutoReset = true;
            frameRateTimer.Elapsed += new ElapsedEventHandler(frameRateTimer_Elapsed);
        }

        if (streamTimer != null)
        {
            streamTimer.AutoReset = true;
            streamTimer.Enabled = false;
            streamTimer.Elapsed += new ElapsedEventHandler(streamTimer_Elapsed);
        }
    }

    /// <summary>
    /// The old stream is disposed under lockStream before the replacement is opened; on failure
    /// curStream is left null and false is returned.
    /// </summary>
    public bool ReadFile(string fileName)
    {
        lock (lockStream)
        {
            if (curStream != null)
            {
                curStream.Dispose();
                curStream = null;
            }
            curStream = OpenFile(fileName);
        }

        return (curStream != null);
    }

    /// <summary>
    /// Returns null for missing files, for extensions other than .mp6 or .264 (compared in lower
    /// case), when OpenStream fails, or when an exception occurs; only the exception case records
    /// lastErrorMessage.
    /// </summary>
    private FileSourceStream OpenFile(string fileName)
    {
        FileSourceStream ss = null;

        try
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists && (fileInfo.Extension.ToLower() == ".mp6" || fileInfo.Extension.ToLower() == ".264"))
            {
                ss = new FileSourceStream(fileInfo);
                if (!ss.OpenStream())
                {
                    ss.Dispose();
                    return null;
                }
                // Decoder choices are copied after a successful open so the new stream matches the
                // filter's current mode.
                ss.isNativeVideoDecoderUse = isNativeVideoDecoderUse;
                ss.isNativeAudioDecoderUse = isNativeAudioDecoderUse;
            }
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return null;
        }

        return ss;
    }

    /// <summary>
    /// tStart is not used; starting streamTimer begins the playlist work done in
    /// streamTimer_Elapsed.
    /// </summary>
    public void Run(ref long tStart)
    {
        if (streamTimer != null)
            streamTimer.Start();

        filterState = FilterState.Running;
    }

    public void Stop()
    {
        filterState = FilterState.Stopped;

        if (streamTimer != null)
            streamTimer.Stop();

        if (frameRateTimer != null)
            frameRateTimer.Stop();

    }

    /// <summary>
    /// Only the state changes; both timers keep running while paused.
    /// </summary>
    public void Pause()
    {
        filterState = FilterState.Paused;
    }

    private object lockStream = new object();

    /// <summary>
    /// Fills one video sample with the next frame and returns NOERROR, NOERROR_NEW_FILE after a
    /// file switch, or S_FALSE at the end or on error; dropFrameCount reports the timestamp gap to
    /// the previous frame.
    /// </summary>
    public int FillVideoBuffer(IntPtr mediaSamplePtr, out int dropFrameCount)
    {
        int ret = NOERROR;
        IMediaSample mediaSample = null;
        dropFrameCount = 0;
        try
        {
            if (curStream == null)
            {
                ret = S_FALSE;
            }
            else
            {
                MP6Frame frame = null;

                long curStreamPos = 0;

                // The global lock is taken before the stream lock, the same order FillAudioBuffer
                // uses, and the position is read inside so it matches the frame just taken.
                lock (lockStream)
                {
                    lock (curStream.stream)
                    {
                        // Each stream starts from its top video frame once, so a stream that has
                        // just become current begins at its start.
                        if (!curStream.isFirstVideoFrameSend)
                        {
                            frame = curStream.GetFrameByType(FrameRequestType.TopVideo);
                              curStream.isFirstVideoFrameSend=true;
                        }
                        else
                            frame = curStream.GetFrameByType(FrameRequestType.NextVideo);
                        
                        curStreamPos = curStream.stream.Position;
                    }
                }
                // The frame rate timer is started lazily by the first sample delivered while the
                // filter is not stopped.
                if (filterState != FilterState.Stopped && frameRateTimer != null && !frameRateTimer.Enabled)
                    frameRateTimer.Start();


                // The sample pointer is wrapped as a runtime callable wrapper here and released in
                // the finally block.
                mediaSample = (IMediaSample)Marshal.GetObjectForIUnknown(mediaSamplePtr);
                if (frame != null)
                {
                    IntPtr ptrSample;
                    ret = mediaSample.GetPointer(out ptrSample);
                    DsError.ThrowExceptionForHR(ret);

                    int sampleSize = mediaSample.GetSize();

                    // Without the native decoder the sample holds only the frame payload.
                    if (!isNativeVideoDecoderUse)
                    {
                        if (frame.content.Length > sampleSize)
                            throw new InvalidDataException("Video frame size exceeds the sample buffer size.");
                        Marshal.Copy(frame.content, 0, ptrSample, frame.content.Length);
                        ret = mediaSample.SetActualDataLength(frame.content.Length);
                    }
                    else
                    {
                        // With the native decoder the marshalled frame header is written first and
                        // the payload directly after it; checking headSize first keeps sampleSize
                        // - headSize from going negative. For example a 32-byte header and a
                        // 1,000-byte payload give a sample length of 1,032.
                        int headSize = Marshal.SizeOf(frame.frameHead);

                        if (headSize > sampleSize || frame.content.Length > sampleSize - headSize)
                            throw new InvalidDataException("Video frame size exceeds the sample buffer size.");
                        Marshal.StructureToPtr(frame.frameHead, ptrSample, false);
                        Marshal.Copy(frame.content, 0, new IntPtr(ptrSample.ToInt64() + headSize), frame.content.Length);
                        ret = mediaSample.SetActualDataLength(headSize + frame.content.Length);
                    }
                    DsError.ThrowExceptionForHR(ret);

                    // A stored timestamp of zero means no previous frame, so no drops are
                    // reported; otherwise the gap minus one is reported, so previous 100 and
                    // current 103 give 2.
                    if (curStream.prevVideoFrameTimestamp > 0)
                        dropFrameCount = (int)(frame.frameHead.nTimestamp - curStream.prevVideoFrameTimestamp) - 1;
                    curStream.prevVideoFrameTimestamp = frame.frameHead.nTimestamp;

                    // The sample is marked as a sync point only when it has data and the frame's
                    // streamFlag equals FRAME_FLAG_VI.
                    ret = mediaSample.SetSyncPoint((mediaSample.GetActualDataLength() > 0 && frame != null) && (frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_VI));
                    DsError.ThrowExceptionForHR(ret);
                }
                else
                {
                    // No frame means the stream is exhausted, so the position is forced to the end
                    // to take the end-of-file path below.
                    curStreamPos = curStream.stream.Length;
                }

                // At end of file the end callback fires once per stream and only after its start
                // was acknowledged; playback then switches to the pre-opened next file, waits for
                // it, or ends.
                if (curStreamPos == curStream.stream.Length)
                {
                    if (playbackFiles.fileEndPlayCallback != null && !curStream.isEndFilePlayMessageSending && curStream.isStartFilePlayMessageSending)
                    {
                        try
                        {
                            playbackFiles.fileEndPlayCallback(curStream.fileInfo.FullName, curStream.timeTag);
                        }
                        catch (Exception ex)
                        {
                            lastErrorMessage = ex.Message;
                        }
                        curStream.isEndFilePlayMessageSending = true;
                    }

                    // With a playlist but no next file opened yet, sleeping one streamTimer
                    // interval (250 ms) gives the timer a chance to open it before this call
                    // decides.
                    if (playbackFiles.Count > 0 && nextStream == null)
                        Thread.Sleep((int)streamTimer.Interval);

                    if (nextStream != null)
                    {
                        // Switching is immediate unless the playlist requires start
                        // acknowledgement, in which case it waits until clockingMark reaches the
                        // next file's timeTag; prevStream keeps the old stream until
                        // streamTimer_Elapsed disposes it.
                        if (!playbackFiles.isStartAcknowledgementRequired || nextStream.timeTag <= clockingMark)
                        {
                            prevStream = curStream;
                            curStream = nextStream;
                            nextStream = null;
                            ret = NOERROR_NEW_FILE;
                        }
                        else
                            ret = NOERROR;
                    }
                    else
                    {
                        // Playback ends with S_FALSE only when there is no playlist or the current
                        // file is its last entry; otherwise NOERROR keeps the pin asking while the
                        // next file is awaited.
                        ret = (playbackFiles.Count == 0 || playbackFiles.isLastFile(curStream.fileInfo.FullName)) ? S_FALSE : NOERROR;
                    }

                    // Waiting cases deliver an empty sample rather than stale data.
                    if (ret == NOERROR)
                        ret = mediaSample.SetActualDataLength(0);
                }
                else
                    ret = NOERROR;
            }
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            ret = S_FALSE;
        }
        finally
        {
            // The wrapper is released on every path, and release errors are swallowed so they
            // cannot change the result.
            if (mediaSample != null)
            {
                try
                {
                    if (Marshal.IsComObject(mediaSample))
                    {
                        Marshal.ReleaseComObject(mediaSample);
                    }
                }
                catch { }
            }
        }

        // Once latched, endOfStream also makes FillAudioBuffer return S_FALSE.
        endOfStream = endOfStream || (ret != NOERROR && ret != NOERROR_NEW_FILE);
        return ret;
    }

    /// <summary>
    /// Delivers the next audio frame into a sample; any rate other than 1.0, a missing stream or a
    /// stream with no audio frames returns S_FALSE at once.
    /// </summary>
    public int FillAudioBuffer(IntPtr mediaSamplePtr, double rate)
    {
        if (rate != 1.0)
        {
            return S_FALSE;
        }
        int ret = NOERROR;

        IMediaSample mediaSample = null;
        try
        {
            if (curStream == null || curStream.audioFramesTotal == 0)
            {
                ret = S_FALSE;
            }
            else
            {
                MP6Frame frame = null;
                lock (lockStream)
                {
                    lock (curStream.stream)
                    {
                        // As with video, each stream starts from its top audio frame on the first
                        // call.
                        if (!curStream.isFirstAudioFrameSend)
                        {
                            frame = curStream.GetFrameByType(FrameRequestType.TopAudio);
                            curStream.isFirstAudioFrameSend = true;
                        }
                        else
                            frame = curStream.GetFrameByType(FrameRequestType.NextAudio);
                    }
                }

                if (frame == null)
                    return S_FALSE;

                if (filterState != FilterState.Stopped && frameRateTimer != null && !frameRateTimer.Enabled)
                    frameRateTimer.Start();

                mediaSample = (IMediaSample)Marshal.GetObjectForIUnknown(mediaSamplePtr);
                if (frame != null)
                {
                    IntPtr ptrSample;
                    ret = mediaSample.GetPointer(out ptrSample);
                    DsError.ThrowExceptionForHR(ret);

                    int sampleSize = mediaSample.GetSize();

                    if (rate == 1.0 || isNativeAudioDecoderUse)
                    {
                        if (frame.content.Length > sampleSize)
                            throw new InvalidDataException("Audio frame size exceeds the sample buffer size.");
                        Marshal.Copy(frame.content, 0, ptrSample, frame.content.Length);
                        ret = mediaSample.SetActualDataLength(frame.content.Length);
                    }
                    else if (rate > 1.0)
                    {
                        int newLength = frame.content.Length / (int)rate;
                        if (newLength > 0)
                        {
                            byte[] newBytes = new byte[newLength];
                            for (int n = 0; n < newLength; n++)
                            {
                                if ((n + 1) * (int)rate - 1 <= frame.content.Length)
                                    newBytes[n] = frame.content[(n + 1) * (int)rate - 1];
                                else
                                {
                                    newLength = n - 1;
                                    break;
                                }
                            }
                            if (newLength > sampleSize)
                                throw new InvalidDataException("Audio frame size exceeds the sample buffer size.");
                            Marshal.Copy(newBytes, 0, ptrSample, newLength);
                            ret = mediaSample.SetActualDataLength(newLength);
                        }
                        else
                            ret = mediaSample.SetActualDataLength(0);
                    }
                    else if (rate < 1.0 && rate > 0)
                    {
                        int repeatCount = (int)(((double)1) / rate);
                        if (repeatCount < 100)
                        {
                            int newLength = frame.content.Length * repeatCount;
                            if (newLength > sampleSize)
                                throw new InvalidDataException("Audio frame size exceeds the sample buffer size.");
                            byte[] newBytes = new byte[newLength];
                            for (int n = 0; n < frame.content.Length; n++)
                                for (int m = 0; m < repeatCount; m++)
                                {
                                    newBytes[n * repeatCount + m] = frame.content[n];
                                }
                            Marshal.Copy(newBytes, 0, ptrSample, newLength);
                            ret = mediaSample.SetActualDataLength(newLength);
                        }

                    }

                    DsError.ThrowExceptionForHR(ret);
                }
                // The frame is still delivered when endOfStream is set, but S_FALSE tells the pin
                // that the video side has ended.
                ret = endOfStream ? S_FALSE : NOERROR;
            }
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            ret = S_FALSE;
        }
        finally
        {
            if (mediaSample != null)
            {
                try
                {
                    if (Marshal.IsComObject(mediaSample))
                    {
                        Marshal.ReleaseComObject(mediaSample);
                    }
                }
                catch { }
            }
        }

        return ret;
    }

    /// <summary>
    /// Rewrites the caller's AMMediaType in place: the old format block is freed, a new
    /// VideoInfoHeader block is allocated with AllocCoTaskMem, and its pointer is written back
    /// inside the structure.
    /// </summary>
    public int GetVideoMediaType(IntPtr ptrMediaType)
    {
        if (curStream == null)
        {
            return E_FAIL;
        }
        DirectShowLib.BitmapInfoHeader bitmapInfoHeader = new BitmapInfoHeader();
        DirectShowLib.VideoInfoHeader header = new VideoInfoHeader();
        DirectShowLib.AMMediaType mediaType = (DirectShowLib.AMMediaType)Marshal.PtrToStructure(ptrMediaType, typeof(DirectShowLib.AMMediaType));

        // Release the format block for a connected pin
        DsUtils.FreeAMMediaType(mediaType);

        // A single plane at 8 bits per pixel is declared for the compressed frames.
        bitmapInfoHeader.Size = Marshal.SizeOf(bitmapInfoHeader);
        bitmapInfoHeader.Planes = 1;
        bitmapInfoHeader.BitCount = 8;
        isNativeVideoDecoderUse = true;

        if (!isNativeVideoDecoderUse)
        {
            RegistryKey isActiveKlcodec = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\KLCodecPack");
            if (isActiveKlcodec != null)
            {
                object oVersion = isActiveKlcodec.GetValue("version");
                isNativeVideoDecoderUse = ((oVersion != null) && Convert.ToInt32(oVersion) > 499);
            }
        }

        if (curStream != null)
            curStream.isNativeVideoDecoderUse = isNativeVideoDecoderUse;

        if (!isNativeVideoDecoderUse)
        {
            compression = (uint)Functions.mmioStringToFOURCC("H264", 0);
        }
        else
        {
            // In native mode the compression field carries the file's own video type instead of
            // the H264 FOURCC.
            compression = curStream.fileHead.majorVideoType;
        }

        // Average frame time is the total duration in ticks divided by the frame count:
        // 100,000,000 ticks (10 s) over 250 frames gives 400,000, and a file with no video frames
        // yields 0.
        videoFrameInterval = (curStream.videoFramesTotal > 0) ? curStream.GetDuration() / curStream.videoFramesTotal : 0;

        bitmapInfoHeader.Width = curStream.VideoFrameWidth;
        bitmapInfoHeader.Height = curStream.VideoFrameHeight;
        bitmapInfoHeader.Compression = (int)compression;
        // With BitCount 8 the factor is 1, so a 704 by 576 frame gives 405,504 bytes.
        bitmapInfoHeader.ImageSize = bitmapInfoHeader.Width * bitmapInfoHeader.Height * (bitmapInfoHeader.BitCount / 8);

        // Copy the header into the structure
        header.BmiHeader = bitmapInfoHeader;
        header.AvgTimePerFrame = videoFrameInterval;

        // Fill in the AMMediaType fields
        mediaType.majorType = MediaType.Video;
        mediaType.formatType = FormatType.VideoInfo;

        if (isNativeVideoDecoderUse)
        {
            mediaType.subType = mp6Subtype;
            bitmapInfoHeader.Compression = -bitmapInfoHeader.Compression;
        }
        else
            mediaType.subType = MediaSubType.H264;

        mediaType.temporalCompression = false;
        mediaType.fixedSizeSamples = false;


        // NOTE: The Win32 SDK documentation claims that a Sample Size of zero
        // (or equal to total compressed data size of frame) is ok... but that
        // does NOT work! Specify 1 instead!
        mediaType.sampleSize = 1;
        // The format block is sized from the VideoInfoHeader, which is copied into unmanaged
        // memory before the media type itself is written back to the caller's pointer.
        mediaType.formatSize = Marshal.SizeOf(header);

        IntPtr ptrFormat = Marshal.AllocCoTaskMem(mediaType.formatSize);

        mediaType.formatPtr = ptrFormat;
        Marshal.StructureToPtr(header, ptrFormat, false);
        Marshal.StructureToPtr(mediaType, ptrMediaType, false);
        return NOERROR;
    }

    /// <summary>
    /// Same in-place rewrite as GetVideoMediaType but with a WaveFormatEx block; it also sets
    /// audioFrameInterval from the current stream's audio frame rate.
    /// </summary>
    public int GetAudioMediaType(IntPtr mediaTypePtr)
    {
        if (curStream == null)
        {
            return E_FAIL;
        }
        // When audio frames exist but none has been indexed yet, the top audio frame is requested
        // once before the extended header fields are read.
        if (curStream.audioFramesPositions.Count == 0 && curStream.audioFramesTotal > 0)
            curStream.GetFrameByType(FrameRequestType.TopAudio);

        // The extended audio header supplies rate and channels when its flag is set; otherwise
        // 8000 Hz mono is assumed.
        if (curStream.extAudioFrameHead.CheckExtFlag())
        {
            waveFormatEx.nSamplesPerSec = curStream.extAudioFrameHead.szFrameInfo.nAudioSamples;
            waveFormatEx.nChannels = (short)curStream.extAudioFrameHead.szFrameInfo.nAudioChannels;
        }
        else
        {
            waveFormatEx.nSamplesPerSec = 8000;
            waveFormatEx.nChannels = 1;
        }

        waveFormatEx.wBitsPerSample = (byte)2;
        // The products and division run left to right in integers: 8000 * 2 / 8 * 1 gives 2,000
        // bytes per second for the fallback format.
        waveFormatEx.nAvgBytesPerSec = waveFormatEx.nSamplesPerSec * waveFormatEx.wBitsPerSample / 8 * waveFormatEx.nChannels;

        DirectShowLib.AMMediaType mediaType = (DirectShowLib.AMMediaType)Marshal.PtrToStructure(mediaTypePtr, typeof(DirectShowLib.AMMediaType));

        // Release the format block for a connected pin
        DsUtils.FreeAMMediaType(mediaType);
        // Fill in the AMMediaType fields
        mediaType.majorType = MediaType.Audio;
        mediaType.formatType = FormatType.WaveEx;


        if (isNativeAudioDecoderUse)
        {
            mediaType.subType = mp6Subtype;
            // The tag comes from the extended header's encode type when present; otherwise the
            // major audio type fills the high byte and the minor type the low byte, so major 1 and
            // minor 2 give 0x0102.
            if (curStream.extAudioFrameHead.CheckExtFlag())
                waveFormatEx.wFormatTag = (short)curStream.extAudioFrameHead.szFrameInfo.nAudioEncodeType;
            else
                waveFormatEx.wFormatTag = (short)((curStream.fileHead.majorAudioType << 8) | curStream.fileHead.minorAudioType);
        }
        else
        {
            waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_G726_FORMATTAG;
            mediaType.subType = DirectShowConstants.AUDIO_CODEC_G726;
        }

        mediaType.fixedSizeSamples = true;
        mediaType.temporalCompression = false;
        mediaType.formatSize = Marshal.SizeOf(waveFormatEx);

        IntPtr ptrFormat = Marshal.AllocCoTaskMem(mediaType.formatSize);

        mediaType.formatPtr = ptrFormat;
        Marshal.StructureToPtr(waveFormatEx, ptrFormat, false);
        Marshal.StructureToPtr(mediaType, mediaTypePtr, false);

        // The result is in 100 ns ticks; curStream was checked for null at the top of the method.
        audioFrameInterval = (long)(10000000.0 / AudioFrameRate);
        return NOERROR;
    }

    /// <summary>
    /// Asks the allocator for one byte-aligned buffer of width * height * 2 bytes (811,008 for 704
    /// by 576) and returns E_FAIL if less is granted or any call throws.
    /// </summary>
    public int DecideVideoBufferSize(IntPtr ptrAlloc, IntPtr ptrProperties)
    {
        int ret = NOERROR;
        IMemAllocator memAllocator = null;
        try
        {
            memAllocator = (IMemAllocator)Marshal.GetObjectForIUnknown(ptrAlloc);

            AllocatorProperties requestAllocatorProperties = (AllocatorProperties)Marshal.PtrToStructure(ptrProperties, typeof(AllocatorProperties));
            requestAllocatorProperties.cbAlign = OUT_BUFFER_ALIGN;
            requestAllocatorProperties.cBuffers = OUT_BUFFERS_COUNT;
            requestAllocatorProperties.cbBuffer = curStream.VideoFrameWidth * curStream.VideoFrameHeight * 2;

            AllocatorProperties actualAllocatorProperties = new AllocatorProperties();
            memAllocator.SetProperties(requestAllocatorProperties, actualAllocatorProperties);
            // SetProperties may grant a different size; a result smaller than requested is treated
            // as a failure.
            if (actualAllocatorProperties.cbBuffer < requestAllocatorProperties.cbBuffer)
                ret = E_FAIL;
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            ret = E_FAIL;
        }
        finally
        {
            if (memAllocator != null)
            {
                Marshal.ReleaseComObject(memAllocator);
            }
        }

        return ret;
    }

    /// <summary>
    /// Same negotiation for audio with a fixed 10,240-byte buffer; exceptions from the cast or
    /// SetProperties reach the caller, as nothing here catches them.
    /// </summary>
    public int DecideAudioBufferSize(IntPtr ptrAlloc, IntPtr ptrProperties)
    {
        int ret = NOERROR;
        IMemAllocator memAllocator = (IMemAllocator)Marshal.GetObjectForIUnknown(ptrAlloc);

        AllocatorProperties requestAllocatorProperties = (AllocatorProperties)Marshal.PtrToStructure(ptrProperties, typeof(AllocatorProperties));
        requestAllocatorProperties.cbAlign = OUT_BUFFER_ALIGN;
        requestAllocatorProperties.cBuffers = OUT_BUFFERS_COUNT;
        requestAllocatorProperties.cbBuffer = 10 * 1024;

        AllocatorProperties actualAllocatorProperties = new AllocatorProperties();
        memAllocator.SetProperties(requestAllocatorProperties, actualAllocatorProperties);
        Marshal.ReleaseComObject(memAllocator);
        if (actualAllocatorProperties.cbBuffer < requestAllocatorProperties.cbBuffer)
            ret = E_FAIL;
        return ret;
    }

    /// <summary>
    /// Quality messages are not handled; E_NOTIMPL is returned for every call.
    /// </summary>
    public int Notify(IntPtr ptrSender, IntPtr ptrQuality)
    {
        Quality quality = (Quality)Marshal.PtrToStructure(ptrQuality, typeof(Quality));
        return E_NOTIMPL;
    }

    /// <summary>
    /// Advertises absolute, forward and backward seeking plus current position, stop position and
    /// duration queries; seeking itself goes through SetPositions.
    /// </summary>
    public int GetCapabilities(ref int pCapabilities)
    {
        pCapabilities = (int)(
                                AMSeekingSeekingCapabilities.CanSeekAbsolute
                              | AMSeekingSeekingCapabilities.CanSeekForwards
                              | AMSeekingSeekingCapabilities.CanSeekBackwards
                              | AMSeekingSeekingCapabilities.CanGetCurrentPos
                              | AMSeekingSeekingCapabilities.CanGetStopPos
                              | AMSeekingSeekingCapabilities.CanGetDuration
                              );
        return NOERROR;
    }

    /// <summary>
    /// Returns E_POINTER when no file is open; an exception while measuring turns into S_FALSE.
    /// </summary>
    public int GetDuration(ref long pDuration)
    {
        int res = (curStream == null) ? E_POINTER : NOERROR;
        if (curStream != null)
        {
            try
            {
                pDuration = curStream.GetDuration();
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
                res = S_FALSE;
            }
        }
        return res;
    }

    /// <summary>
    /// Seeking is delegated to curStream, which supplies its own result code; exceptions become
    /// S_FALSE.
    /// </summary>
    public int SetPositions(ref long pCurrent, int dwCurrentFlags, ref long pStop, int dwStopFlags)
    {
        int res = (curStream == null) ? E_POINTER : NOERROR;
        if (curStream != null)
        {
            try
            {
                res = curStream.SetPositions(ref pCurrent, dwCurrentFlags, ref pStop, dwStopFlags);
                if (endOfStream && pCurrent == 0 && res == NOERROR) // Manual reset endOfStream flag on set position to start. May be used for auto start file playback.
                    endOfStream = false;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
                res = S_FALSE;
            }
        }
        return res;
    }


    /// <summary>
    /// The GCHandle keeps this object reachable until the handle is freed, and its pointer lets
    /// unmanaged code refer back to the filter.
    /// </summary>
    public IntPtr GetSelfRef()
    {
        GCHandle ptr = GCHandle.Alloc(this);
        return GCHandle.ToIntPtr(ptr);
    }

    /// <summary>
    /// The playlist is unmarshalled from the caller's structure and replaces the current one,
    /// callbacks included.
    /// </summary>
    public int SetPlayFiles(IntPtr ptrPlayFiles)
    {
        int ret = NOERROR;
        try
        {
            playbackFiles = (PlaybackFileList)Marshal.PtrToStructure(ptrPlayFiles, typeof(PlaybackFileList));
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            ret = S_FALSE;
        }
        return ret;
    }

    /// <summary>
    /// Stores the mark that gates switching to the next file when start acknowledgement is
    /// required.
    /// </summary>
    public int SetClockingMark(IntPtr ptrClockingMark)
    {
        int ret = NOERROR;
        try
        {
            ClockingMark clkMark = (ClockingMark)Marshal.PtrToStructure(ptrClockingMark, typeof(ClockingMark));
            clockingMark = clkMark.value;
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            ret = S_FALSE;
        }
        return ret;
    }

    /// <summary>
    /// Disposes all three stream slots and stops both timers; curStream is cleared under
    /// lockStream, matching ReadFile.
    /// </summary>
    public void Dispose()
    {
        if (curStream != null)
        {
            lock (lockStream)
            {
                curStream.Dispose();
                curStream = null;
            }
        }

        if (prevStream != null)
        {
            prevStream.Dispose();
            prevStream = null;
        }

        if (nextStream != null)
        {
            nextStream.Dispose();
            nextStream = null;
        }

        if (streamTimer != null)
        {
            streamTimer.Stop();
            streamTimer = null;
        }

        if (frameRateTimer != null)
        {
            frameRateTimer.Stop();
            frameRateTimer = null;
        }
    }

    /// <summary>
    /// Each second the growth of the position lists is averaged with the previous estimate: a
    /// previous 20 and a new 30 give 25, while a zero estimate is replaced by the new count.
    /// </summary>
    void frameRateTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        if (curStream != null)
        {
            int currentFrameRate;
            lock (lockStream)
            {
                currentFrameRate = curStream.videoFramesPositions.Count - beforeVideoFrameCount;
                realVideoFrameRate = (realVideoFrameRate == 0) ? currentFrameRate : (realVideoFrameRate + currentFrameRate) / 2;
                beforeVideoFrameCount = curStream.videoFramesPositions.Count;

                currentFrameRate = curStream.audioFramesPositions.Count - beforeAudioFrameCount;
                realAudioFrameRate = (realAudioFrameRate == 0) ? currentFrameRate : (realAudioFrameRate + currentFrameRate) / 2;
                beforeAudioFrameCount = curStream.audioFramesPositions.Count;
            }
        }
    }

    /// <summary>
    /// Does one job per tick in priority order: acknowledge the start of the current file, else
    /// dispose the previous stream, else pre-open the next playlist file.
    /// </summary>
    void streamTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // Acknoledge file playback start
        if (curStream != null && !curStream.isStartFilePlayMessageSending && playbackFiles.fileStartPlayCallback != null)
        {
            // The timer is stopped while the callback runs so ticks do not overlap, and restarted
            // afterwards.
            System.Timers.Timer t = (System.Timers.Timer)sender;
            t.Stop();

            try
            {
                playbackFiles.fileStartPlayCallback(curStream.fileInfo.FullName, curStream.timeTag);
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
            }
            // The flag is set even when the callback threw, so each stream is acknowledged only
            // once.
            if (curStream != null)
                curStream.isStartFilePlayMessageSending = true;


            t.Start();
        }
        else if (prevStream != null)
        {
            // Reached on a tick with no start acknowledgement pending, after FillVideoBuffer has
            // moved the old stream here.
            prevStream.Dispose();
            prevStream = null;
        }
            //Open next file
        else if (curStream != null && curStream.fileInfo != null && playbackFiles.Count > 0 && nextStream == null)
        {
            System.Timers.Timer t = (System.Timers.Timer)sender;
            t.Stop();

            DateTime nextFileTime = DateTime.MinValue;
            string nextFile = string.Empty;

            lock (lockStream)
            {
                // The next file is looked up under lockStream so ReadFile or Dispose cannot
                // replace curStream during the lookup.
                nextFile = playbackFiles.GetNextFile(curStream.fileInfo.FullName, out nextFileTime);
            }

            if (nextFile != string.Empty)
            {
                // A file that cannot be opened is removed from the playlist so a later tick tries
                // the following entry; an opened stream gets the playlist time used by the
                // clocking-mark check.
                nextStream = OpenFile(nextFile);
                if (nextStream == null)
                    playbackFiles.DeleteFile(nextFile);
                else
                    nextStream.timeTag = nextFileTime;

                // The timer is restarted only when a next file name was found; with none, it stays
                // stopped.
                t.Start();
            }
        }
    }

}
