/*
 * Buffers encoded video and audio frames that a producer pushes in through SendFrame, and hands
 * them to DirectShow output pins when those pins call FillVideoBuffer and FillAudioBuffer.
 * SetStreamParams should come first, since it sets the frame interval, the silence byte and fresh
 * queues; the media type and buffer size methods then describe the formats and size the
 * allocators. Video is queued as whole frames and delivery starts at an I-frame, while audio is
 * treated as a byte stream cut into fixed portions with sample-based timestamps. Run, Stop and
 * Pause drive a stop signal that cuts short the waits in the fill methods, and two one-second
 * timers turn the running counters into rates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using DirectShowLib;
using System.Timers;
using Peldatro.DirectShowFilterInterfaces;

public class PeldatroFrameFilter:IFrameSourceSetting,IDisposable
{
	#region Private Variables
	#region Filter Globals

	private FilterState filterState = FilterState.Stopped;
	/// <summary>
	/// SetStreamParams replaces this with 10,000,000 / frameRate, so 25 fps gives 400,000 (40 ms).
	/// </summary>
	private long videoFrameInterval = 10 * 50000L; //in   100  nanosec frame are send every 50 millisec (20 fps)
	/// <summary>
	/// Duration of one audio portion in 100 ns units. It stays 0 until GetAudioMediaType or the
	/// first audio frame in SendFrame computes it.
	/// </summary>
	private long audioFrameInterval = 0;
	private int width = 640;
	private int height = 480;
	/// <summary>
	/// FOURCC set in the constructor, used only when streamParameters.videoCompression is 0.
	/// </summary>
	private int compression = 0;
	public int VideoQueueCurSize
	{
		get { return videoFrameQueue.Count; }
	}
	public int AudioQueueCurSize
	{
		get { return audioQueue.Count; }
	}
	/// <summary>
	/// Set once an I-frame has actually been copied into a sample; until then FillVideoBuffer sends
	/// non-I frames as empty samples. Only OnVideoThreadCreate clears it.
	/// </summary>
	public bool isFirstIntraFrameSended;
	/// <summary>
	/// While false, FillVideoBuffer discards frames until it reaches an I-frame. SendFrame clears
	/// it after trimming the queue, so delivery restarts at an I-frame.
	/// </summary>
	private bool isFirstFrameSended;
	/// <summary>
	/// Bytes still held in audioQueue, not a frame count. A total of exactly 1, as left by the
	/// one-byte frame Pause queues, lets FillAudioBuffer deliver without waiting for a full
	/// portion.
	/// </summary>
	public int audioQueueLength;
	private int frameRate = 25;
	/// <summary>
	/// Largest number of bytes put into one audio sample; SendFrame replaces it with the first
	/// frame's size when audioFrameInterval is still 0.
	/// </summary>
	private int audioDecoderPortionSize = 1000;
	VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
	/// <summary>
	/// Holds Frame objects; SendFrame keeps at most 10 in it, and SetStreamParams replaces it with
	/// one whose capacity is the frame rate.
	/// </summary>
	Queue videoFrameQueue = new Queue(50);
	WaveFormatEx waveFormatEx = new WaveFormatEx();
	Queue<Frame> audioQueue = new Queue<Frame>(10);
	public long videoFrameProcessingTotalCount;
	public long videoFrameReceptTotalCount;
	public long frameICount, framePCount, frameBCount, frameSCount;
	private long videoFrameTotalSize = 0;
	public int videoFrameAvgSize;
	/// <summary>
	/// Sentinels so the first frame's size replaces both bounds through Math.Min and Math.Max.
	/// </summary>
	public int videoFrameMaxSize = int.MinValue;
	public int videoFrameMinSize = int.MaxValue;
	public long videoFrameDroppedCount;
	public long audioFrameProcessingTotalCount;
	public long audioFrameReceptTotalCount;
	public int audioFrameSize;
	public long audioFrameDroppedCount;
	public int queueMaxSize = int.MinValue;
	/// <summary>
	/// Audio samples delivered since the last Stop; timestamps in FillAudioBuffer are computed from
	/// it.
	/// </summary>
	private long countAudioSamples = 0;
	/// <summary>
	/// Counter values at the previous timer tick, so each tick can take the difference.
	/// </summary>
	private long beforeVideoFrameProcessingCount = 0;
	private long beforeVideoFrameReceptCount = 0;
	public int videoFrameProcessingRate = 0;
	public int videoFrameReceptRate = 0;

	private long beforeAudioFrameProcessingCount = 0;
	private long beforeAudioFrameReceptCount = 0;
	public int audioFrameProcessingRate = 0;
	public int audioFrameReceptRate = 0;
	public AudioVideoStreamParameters streamParameters;
	/// <summary>
	/// Both timers fire every 1000 ms and stay disabled until Run or the first frame enables them.
	/// </summary>
	System.Timers.Timer videoFrameRateTimer = new System.Timers.Timer(1000);
	System.Timers.Timer audioFrameRateTimer = new System.Timers.Timer(1000);
	/// <summary>
	/// Set by Stop so the polling loops in the fill methods end at once; Run and Pause reset it.
	/// </summary>
	ManualResetEvent stopSignal = new ManualResetEvent(false);
	/// <summary>
	/// One-byte filler sent when no audio is ready; SetStreamParams swaps it for the mu-law or
	/// A-law silence value.
	/// </summary>
	byte[] silenceContent = new byte[] { Convert.ToByte(0xff) };
	#endregion Filter Globals
	#region Allocated Marshalling Memory Pointers
	/// <summary>
	/// Filled by the media type methods and passed on as formatPtr; each call allocates a new
	/// block.
	/// </summary>
	IntPtr ptrVideoFormat = IntPtr.Zero;
	IntPtr ptrAudioFormat = IntPtr.Zero;
	#endregion
	#endregion Private Variables
	#region Constructors
	/// <summary>
	/// Timers are hooked here but left disabled, so rates are only computed once Run or the first
	/// queued frame starts them.
	/// </summary>
	public PeldatroFrameFilter()
	{
		compression = Functions.mmioStringToFOURCC("XVID", 0);
		if (videoFrameRateTimer != null)
		{
			videoFrameRateTimer.Enabled = false;
			videoFrameRateTimer.Elapsed += new ElapsedEventHandler(videoFrameRateTimer_Elapsed);
		}
		if (audioFrameRateTimer != null)
		{
			audioFrameRateTimer.Enabled = false;
			audioFrameRateTimer.Elapsed += new ElapsedEventHandler(audioFrameRateTimer_Elapsed);
		}
	}
	#endregion Constructors
	#region Manipulation Functions
	/// <summary>
	/// Resetting the stop signal lets the fill methods wait again for up to one frame or portion
	/// interval.
	/// </summary>
	public void Run(ref long tStart)
	{
		if (videoFrameRateTimer != null)
			videoFrameRateTimer.Start();
		if (audioFrameRateTimer != null)
			audioFrameRateTimer.Start();
		this.filterState = FilterState.Running;
		stopSignal.Reset();
	}
	public void Stop()
	{
		// The signal is set before anything else so a fill method blocked in its polling loop
		// returns promptly.
		stopSignal.Set();
		this.filterState = FilterState.Stopped;
		// Stream time starts again at 0 on the next run, and so do the audio sample times.
		this.countAudioSamples = 0;
		if (videoFrameRateTimer != null)
			videoFrameRateTimer.Stop();
		if (audioFrameRateTimer != null)
			audioFrameRateTimer.Stop();
	}
	/// <summary>
	/// An empty audio queue gets one silence frame with a byte count of 1, which FillAudioBuffer
	/// delivers right away instead of waiting for a full portion.
	/// </summary>
	public void Pause()
	{
		this.filterState = FilterState.Paused;
		stopSignal.Reset();
		lock (this.audioQueue)
		if (audioQueue.Count == 0)
		{
			audioQueue.Enqueue(new Frame(silenceContent, "A"));
			this.audioQueueLength = 1;
		}
	}
	public int GetVideoMediaType(IntPtr mediaTypePtr)
	{
		BitmapInfoHeader bih = new BitmapInfoHeader();
		bih.Size = Marshal.SizeOf(bih);
		bih.Planes = 1;
		// Stream parameters win when they carry a compression code; otherwise the 640x480, 8-bit,
		// XVID defaults apply.
		if(streamParameters.videoCompression!=0)
		{
			bih.Height = streamParameters.videoHeight;
			bih.Width = streamParameters.videoWidth;
			bih.BitCount = (short)streamParameters.videoBitCount;
			bih.Compression = streamParameters.videoCompression;
		}
		else
		{
			bih.Height = height;
			bih.Width = width;
			bih.BitCount = 8;
			bih.Compression = compression;
		}
		// For the defaults this is 640 * 480 * (8 / 8) * 2 = 614,400; a BitCount below 8 makes the
		// integer division 0 and ImageSize 0.
		bih.ImageSize = bih.Width * bih.Height * (bih.BitCount / 8) * 2;

		videoInfoHeader.BmiHeader = bih;
		videoInfoHeader.AvgTimePerFrame = videoFrameInterval;

		// The caller's media type is read, its existing format block released by FreeAMMediaType,
		// and then overwritten, so the write below can pass false for deleting old contents.
		AMMediaType mt = (AMMediaType)Marshal.PtrToStructure(mediaTypePtr, typeof(AMMediaType));
		DsUtils.FreeAMMediaType(mt);

		mt.majorType = MediaType.Video;
		// Both cases of the H264 FOURCC map to the H264 subtype; every other code is announced as
		// YV12.
		if (bih.Compression == Functions.mmioStringToFOURCC("H264", 0) || bih.Compression == Functions.mmioStringToFOURCC("h264", 0))
			mt.subType = MediaSubType.H264;
		else
			mt.subType = MediaSubType.YV12;
		mt.formatType = FormatType.VideoInfo;
		mt.temporalCompression = false;
		mt.fixedSizeSamples = false;
		mt.sampleSize = 1;
		mt.formatSize = Marshal.SizeOf(videoInfoHeader);
		ptrVideoFormat = Marshal.AllocCoTaskMem(mt.formatSize);
		mt.formatPtr = ptrVideoFormat;
		Marshal.StructureToPtr(videoInfoHeader, ptrVideoFormat, false);
		Marshal.StructureToPtr(mt, mediaTypePtr, false);
		return 0;
	}
	/// <summary>
	/// Returns 1 when no audio format tag was supplied, so no audio type is offered.
	/// </summary>
	public int GetAudioMediaType(IntPtr mediaTypePtr)
	{
		if (streamParameters.audioFormatTag != 0)
		{
			waveFormatEx.wFormatTag = (short)streamParameters.audioFormatTag;
			waveFormatEx.nChannels = (short)streamParameters.audioChannels;
			waveFormatEx.nSamplesPerSec = streamParameters.audioSamplesPerSec;
			waveFormatEx.wBitsPerSample = (short)streamParameters.audioBitsPerSample;
		}
		else
			return 1;//not supported
		// For example, 8-bit mono gives a block of 1 byte and 16-bit stereo gives 4;
		// nAvgBytesPerSec for 8000 Hz 8-bit mono is 8000.
		waveFormatEx.nBlockAlign = (short)(Math.Ceiling((double)waveFormatEx.wBitsPerSample / 8) * waveFormatEx.nChannels);
		waveFormatEx.nAvgBytesPerSec = (waveFormatEx.nSamplesPerSec * waveFormatEx.wBitsPerSample / 8) * waveFormatEx.nChannels;
		AMMediaType mt = (AMMediaType)Marshal.PtrToStructure(mediaTypePtr, typeof(AMMediaType));
		if (mt == null)
			return 1;
		DsUtils.FreeAMMediaType(mt);
		mt.majorType = MediaType.Audio;
		// Tags other than A-law and G.726 are announced as mu-law.
		if (waveFormatEx.wFormatTag == DirectShowConstants.AUDIO_ALAW_FORMATTAG)
			mt.subType = DirectShowConstants.KSDATAFORMAT_SUBTYPE_ALAW;
		else if (waveFormatEx.wFormatTag == DirectShowConstants.AUDIO_G726_FORMATTAG)
			mt.subType = DirectShowConstants.AUDIO_CODEC_G726;
		else
			mt.subType = DirectShowConstants.KSDATAFORMAT_SUBTYPE_ULAW;
		mt.formatType = FormatType.WaveEx;
		mt.fixedSizeSamples = true;
		mt.temporalCompression = false;
		mt.sampleSize = waveFormatEx.nBlockAlign;
		mt.formatSize = Marshal.SizeOf(waveFormatEx);
		ptrAudioFormat = Marshal.AllocCoTaskMem(mt.formatSize);
		mt.formatPtr = ptrAudioFormat;
		Marshal.StructureToPtr(waveFormatEx, ptrAudioFormat, false);
		Marshal.StructureToPtr(mt, mediaTypePtr, false);
		// Only whole-byte sample sizes set the interval here; for others SendFrame derives it from
		// the first frame. With 8000 Hz 8-bit and a portion of 1000, count_audio is 8 and the
		// interval 1,250,000 (125 ms). A byte rate below the portion size makes count_audio 0, and
		// the division then throws.
		if (((waveFormatEx.wBitsPerSample / 8) * 8) == waveFormatEx.wBitsPerSample)
		{
			int count_audio = waveFormatEx.nSamplesPerSec * waveFormatEx.wBitsPerSample / 8 / audioDecoderPortionSize;
			audioFrameInterval = 10000000 / count_audio;
		}
		return 0;
	}
	/// <summary>
	/// Requests 10 buffers of width * height * 8 bytes from the default dimensions, 640 * 480 * 8 =
	/// 2,457,600, whatever the stream parameters say.
	/// </summary>
	public int DecideVideoBufferSize(IntPtr ptrAlloc, IntPtr ptrProperties)
	{
		IMemAllocator alloc = (IMemAllocator)Marshal.GetObjectForIUnknown(ptrAlloc);
		AllocatorProperties properties = (AllocatorProperties)Marshal.PtrToStructure(ptrProperties, typeof(AllocatorProperties));
		properties.cbAlign = 1;
		properties.cBuffers = 10;
		properties.cbBuffer = width * height * 8;
		AllocatorProperties properties_actual = new AllocatorProperties();
		alloc.SetProperties(properties, properties_actual);
		// Releases the runtime wrapper obtained from GetObjectForIUnknown; the caller keeps its
		// own reference.
		Marshal.ReleaseComObject(alloc);
		// This fails with E_FAIL when the allocator granted a buffer smaller than the one
		// requested.
		if (properties_actual.cbBuffer < properties.cbBuffer)
		{
			//Can't use the specified properties
			return unchecked((int)0x80004005L);
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// One 2048-byte buffer is requested; FillAudioBuffer caps each portion at the sample size, so
	/// a portion of 1000 fits.
	/// </summary>
	public int DecideAudioBufferSize(IntPtr ptrAlloc, IntPtr ptrProperties)
	{
		IMemAllocator alloc = (IMemAllocator)Marshal.GetObjectForIUnknown(ptrAlloc);
		AllocatorProperties properties = (AllocatorProperties)Marshal.PtrToStructure(ptrProperties, typeof(AllocatorProperties));
		properties.cbAlign = 1;
		properties.cBuffers = 1;
		properties.cbBuffer = 2048;
		AllocatorProperties properties_actual = new AllocatorProperties();
		alloc.SetProperties(properties, properties_actual);
		Marshal.ReleaseComObject(alloc);
		if (properties_actual.cbBuffer < properties.cbBuffer)
		{
			//Can't use the specified properties
			return unchecked((int)0x80004005L);
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// Always returns 0: a pointer that cannot be wrapped, an empty queue or an exception all end
	/// in no sample or an empty one rather than an error code.
	/// </summary>
	public int FillVideoBuffer(IntPtr mediaSamplePtr)
	{
		IMediaSample mediaSample = null;
		try
		{
			mediaSample = (IMediaSample)Marshal.GetObjectForIUnknown(mediaSamplePtr);
			if (mediaSample == null)
				return 0;
		}
		catch { return 0; }
		try
		{
			// Polls in 25 ms steps until a frame arrives, Stop is called or one frame interval
			// passes; at 25 fps that is 40 ms, so at most two steps.
			if (this.videoFrameQueue.Count == 0)
			{
				System.DateTime startTime = DateTime.Now;
				while (!stopSignal.WaitOne(25, false))
				{
					if (this.videoFrameQueue.Count > 0)
						break;
					TimeSpan ts = DateTime.Now - startTime;
					if (ts.TotalMilliseconds > (double)(videoFrameInterval / 10000))
						break;
				}
			}
			Frame sampleBitmap = null;
			lock (this.videoFrameQueue)
			{
				while (this.videoFrameQueue.Count > 0)
				{
					if (videoFrameRateTimer != null && !videoFrameRateTimer.Enabled)
						videoFrameRateTimer.Enabled = true;
					sampleBitmap = (Frame)this.videoFrameQueue.Dequeue();
					videoFrameProcessingTotalCount++;
					if (sampleBitmap.type == "I")
						frameICount++;
					else if (sampleBitmap.type == "P")
						framePCount++;
					else if (sampleBitmap.type == "B")
						frameBCount++;
					else if (sampleBitmap.type == "S")
						frameSCount++;
					videoFrameTotalSize += sampleBitmap.content.Length;
					this.videoFrameAvgSize = Convert.ToInt32(videoFrameTotalSize / videoFrameProcessingTotalCount);
					videoFrameMinSize = Math.Min(videoFrameMinSize, sampleBitmap.content.Length);
					videoFrameMaxSize = Math.Max(videoFrameMaxSize, sampleBitmap.content.Length);
					if (isFirstFrameSended)
						break;
					if (sampleBitmap.type == "I")
						break;
					videoFrameDroppedCount++;
					sampleBitmap = null;
				}
			}
			if (sampleBitmap == null)
				mediaSample.SetActualDataLength(0);
			else
			{
				isFirstFrameSended = true;
				// A non-I frame is sent empty until an I-frame has been copied, for instance when
				// the first I-frame did not fit the sample.
				if (isFirstIntraFrameSended || sampleBitmap.type == "I")
				{
					IntPtr sampleData = IntPtr.Zero;
					mediaSample.GetPointer(out sampleData);
					int sampleSize = mediaSample.GetSize();
					// A frame larger than the sample buffer is not split; the sample goes out
					// empty and the frame is lost.
					if (sampleData != IntPtr.Zero && sampleBitmap.content.Length <= sampleSize)
					{
						Marshal.Copy(sampleBitmap.content, 0, sampleData, sampleBitmap.content.Length);
						mediaSample.SetActualDataLength(sampleBitmap.content.Length);
						isFirstIntraFrameSended = true;
					}
					else
						mediaSample.SetActualDataLength(0);
				}
				else
					mediaSample.SetActualDataLength(0);
			}
		}
		catch (System.Exception ex)
		{
			string msg = ex.Message;
			msg = msg + "!";
			// Empty data
			mediaSample.SetActualDataLength(0);
		}
		try
		{
			// Releases only the wrapper taken at the start; any release failure is ignored.
			Marshal.ReleaseComObject(mediaSample);
		}
		catch { }
		return 0;
	}
	public int FillAudioBuffer(IntPtr mediaSamplePtr)
	{
		IMediaSample mediaSample = null;
		try
		{
			mediaSample = (IMediaSample)Marshal.GetObjectForIUnknown(mediaSamplePtr);
			if (mediaSample == null)
				return 0;
		}
		catch { return 0; }
		try
		{
			// Waits in 25 ms steps until a full portion is queued, Stop is called or one portion
			// interval passes; with audioFrameInterval still 0 the limit is 0 ms, so only one step
			// is taken.
			if (this.audioQueueLength < this.audioDecoderPortionSize && this.audioQueueLength != 1)
			{
				System.DateTime startTime = DateTime.Now;
				while (!stopSignal.WaitOne(25, false))
				{
					if (this.audioQueueLength >= this.audioDecoderPortionSize)
						break;
					TimeSpan ts = DateTime.Now - startTime;
					if (ts.TotalMilliseconds > (double)(audioFrameInterval / 10000))
						break;
				}
			}
			IntPtr sampleData = IntPtr.Zero;
			mediaSample.GetPointer(out sampleData);
			if (sampleData != IntPtr.Zero)
			{
				int audio_cur_size = 0;
				// The portion is capped by the sample buffer, so 1000 against a 2048-byte buffer
				// stays 1000.
				int portionSize = Math.Min(audioDecoderPortionSize, mediaSample.GetSize());
				// Bytes are copied only when a full portion, or exactly the single Pause byte, is
				// queued; otherwise audio_cur_size stays 0 and silence is sent.
				if (audioQueueLength >= audioDecoderPortionSize || audioQueueLength == 1)
				{
					if (!(audioFrameRateTimer != null && audioFrameRateTimer.Enabled))
					{
						if (audioFrameRateTimer != null)
							audioFrameRateTimer.Enabled = true;
					}
					lock (this.audioQueue)
					while (true)
					{
						// An empty queue also resets audio_cur_size, so the sample is then sent as
						// the silence byte.
						if (audioQueueLength <= 0 || audioQueue.Count == 0)
						{
							audio_cur_size = 0;
							break;
						}
						Frame sampleBitmap = this.audioQueue.Peek();
						int count_copy = Math.Min(sampleBitmap.length, portionSize - audio_cur_size);
						if (count_copy <= 0)
							break;
						Marshal.Copy(sampleBitmap.content, 0, new IntPtr(sampleData.ToInt64() + audio_cur_size), count_copy);
						audio_cur_size += count_copy;
						// A partly used frame keeps its place at the head: its remaining bytes
						// move to the front of its array and its length shrinks. With a portion of
						// 1000 and frames of 600 and 600, the first is dequeued and the second
						// keeps 200 bytes.
						if (sampleBitmap.length > count_copy)
						{
							Array.Copy(sampleBitmap.content, count_copy, sampleBitmap.content, 0, sampleBitmap.length - count_copy);
							sampleBitmap.length -= count_copy;
							audioQueueLength -= count_copy;
						}
						else
						{
							lock (this.audioQueue)
							{
								Frame q = this.audioQueue.Dequeue();
								this.audioQueueLength -= q.length;
							}
						}
						// Stops once the portion is full, or after a single byte, which is what
						// the one-byte Pause frame yields.
						if (!(audio_cur_size < portionSize && audio_cur_size != 1))
							break;
					}
				}
				if (audio_cur_size > 0)
				{
					mediaSample.SetActualDataLength(audio_cur_size);
					this.audioFrameProcessingTotalCount++;
					// Start time is the samples delivered before this portion. At 8000 Hz 8-bit,
					// 1000 bytes run from 0 to 1000 * 10,000,000 / 8000 = 1,250,000.
					DsLong countDsLong = new DsLong(this.countAudioSamples * 10000000 / waveFormatEx.nSamplesPerSec);
					// The count advances in samples rather than bytes, and times are derived from it
					// in 100-nanosecond units. For example, 1000 bytes at 16 bits advance the count by 500.
					this.countAudioSamples += audio_cur_size * 8 / waveFormatEx.wBitsPerSample;
					mediaSample.SetTime(countDsLong, new DsLong(this.countAudioSamples * 10000000 / waveFormatEx.nSamplesPerSec));
					mediaSample.SetSyncPoint(true);
				}
				else
				{
					// Silence carries no timestamp and leaves the audio counters untouched.
					Marshal.Copy(silenceContent, 0, sampleData, silenceContent.Length);
					mediaSample.SetActualDataLength(silenceContent.Length);
				}
			}
			else
				mediaSample.SetActualDataLength(0);
		}
		catch (System.Exception ex)
		{
			string msg = ex.Message;
			msg = msg + "!";
			// Empty data
			mediaSample.SetActualDataLength(0);
		}
		try
		{
			Marshal.ReleaseComObject(mediaSample);
		}
		catch { }
		return 0;
	}
	/// <summary>
	/// Clears both first-frame flags so the next stream again starts at an I-frame, then zeroes the
	/// statistics and min/max sentinels.
	/// </summary>
	public int OnVideoThreadCreate()
	{
		this.isFirstIntraFrameSended = this.isFirstFrameSended = false;
		// Basic informative values
		videoFrameProcessingTotalCount = frameICount = framePCount = frameBCount = frameSCount = videoFrameTotalSize = audioFrameProcessingTotalCount = videoFrameReceptTotalCount = audioFrameReceptTotalCount = 0;
		this.videoFrameAvgSize = 0;
		videoFrameMaxSize = int.MinValue;
		videoFrameMinSize = int.MaxValue;
		queueMaxSize = int.MinValue;
		beforeVideoFrameProcessingCount = beforeAudioFrameProcessingCount = beforeVideoFrameReceptCount = beforeAudioFrameReceptCount = 0;
		videoFrameProcessingRate = audioFrameProcessingRate = 0;
		videoFrameDroppedCount = 0;
		audioFrameDroppedCount = 0;
		return 0;
	}
	public int SetStreamParams(IntPtr ptrParams, int frameRate)
	{
		int retval = 0;
		try
		{
			// Throws inside the try on an unreadable pointer, so the method then returns 1.
			streamParameters = (AudioVideoStreamParameters)Marshal.PtrToStructure(ptrParams, typeof(AudioVideoStreamParameters));
			// The floor of 1 keeps the interval division from dividing by zero; 25 fps gives
			// 400,000.
			this.frameRate = Math.Max(streamParameters.videoFrameRate, 1);
			this.videoFrameInterval = 10000000 / this.frameRate;
			// Formats other than mu-law and A-law keep the previous silence byte.
			if (streamParameters.audioFormatTag == DirectShowConstants.AUDIO_ULAW_FORMATTAG)
				this.silenceContent = new byte[] {DirectShowConstants.silence_ULAW };
			else if (streamParameters.audioFormatTag == DirectShowConstants.AUDIO_ALAW_FORMATTAG)
				this.silenceContent = new byte[] {DirectShowConstants.silence_ALAW };
			// A new queue object replaces the old one, dropping any frames still queued.
			this.videoFrameQueue = new Queue(this.frameRate);
			lock (this.videoFrameQueue)
				this.videoFrameQueue.Clear();
			lock (this.audioQueue)
			{
				this.audioQueue.Clear();
				this.audioQueueLength = 0;
			}
		}
		catch { retval = 1; }
		return retval;
	}
	/// <summary>
	/// Watchdog state: processed and dropped counts seen at the last drop, and how many drops in a
	/// row found no progress in FillVideoBuffer.
	/// </summary>
	long control_videoFrameProcessingTotalCount;
	long control_videoFrameDroppedCount;
	long control_videoFrameControlIteration;
	/// <summary>
	/// Returns 0 for empty frames, for frame types other than I, P, B, S and A, and for handled
	/// errors; returns 1 only when the native bytes cannot be copied.
	/// </summary>
	public int SendFrame(IntPtr framePtr, int frameSize, char frameType)
	{
		if (frameSize == 0)
			return 0;
		byte[] frameBytes = new byte[frameSize];
		try { Marshal.Copy(framePtr, frameBytes, 0, frameSize); }
		catch { return 1; }
		try
		{
			if (frameType == 'I' || frameType == 'P' || frameType == 'B' || frameType == 'S')
			{
				#region Video part
				Frame vf;
				lock (this.videoFrameQueue)
				{
					// A full queue of 10 loses its oldest frame and then every frame up to the
					// next I-frame, so it again starts at a decodable frame. From I P P P P I P P
					// P P plus a new P, five frames are dropped.
					if (this.videoFrameQueue.Count + 1 > 10)
					{
						videoFrameQueue.Dequeue();
						videoFrameDroppedCount++;
						while (this.videoFrameQueue.Count > 0)
						{
							vf = (Frame)videoFrameQueue.Peek();
							if (vf.type == "I") break;
							videoFrameQueue.Dequeue();
							videoFrameDroppedCount++;
						}
						isFirstFrameSended = false;
					}
					videoFrameQueue.Enqueue(new Frame(frameBytes, frameType.ToString()));
					videoFrameReceptTotalCount++;
					if (videoFrameRateTimer != null && !videoFrameRateTimer.Enabled)
						videoFrameRateTimer.Enabled = true;
				}
				queueMaxSize = Math.Max(queueMaxSize, videoFrameQueue.Count);

				// Each new drop checks whether FillVideoBuffer processed anything since the
				// previous drop; the sixteenth drop in a row without progress throws so the caller
				// learns that downstream has stopped pulling frames.
				if (control_videoFrameDroppedCount < videoFrameDroppedCount)
				{
					control_videoFrameDroppedCount = videoFrameDroppedCount;
					if (control_videoFrameProcessingTotalCount == videoFrameProcessingTotalCount)
					{
						control_videoFrameControlIteration++;
						if (control_videoFrameControlIteration > 15)
						{
							control_videoFrameControlIteration = 0;
							throw new NextFilterParaliticIleusException();
						}
					}
					else
					{
						control_videoFrameProcessingTotalCount = videoFrameProcessingTotalCount;
						control_videoFrameControlIteration = 0;
					}
				}
				#endregion
			}
			else if (frameType == 'A' && this.waveFormatEx.wBitsPerSample > 0)
			{
				#region Audio part
				Frame af;
				// The first frame sets the portion size. For 4-bit audio at 8000 Hz and 160-byte
				// frames, 8000 * 4 / 8 / 160 = 25, giving an interval of 400,000.
				if (audioFrameInterval == 0)
				{
					audioDecoderPortionSize = frameSize;
					int count_audio = waveFormatEx.nSamplesPerSec * waveFormatEx.wBitsPerSample / 8 / audioDecoderPortionSize;
					audioFrameInterval = 10000000 / count_audio;
				}
				lock (this.audioQueue)
				{
					// The queue is capped near one second of bytes, 8000 for 8000 Hz 8-bit, by
					// dropping one head frame per call; a frame above the cap on an empty queue
					// makes Dequeue throw and is not queued.
					if (this.audioQueueLength + frameSize > waveFormatEx.nSamplesPerSec * waveFormatEx.wBitsPerSample / 8)
					{
						//Free Memory
						af = (Frame)audioQueue.Dequeue();
						audioQueueLength -= af.length;
						audioFrameDroppedCount++;
					}
					audioQueue.Enqueue(new Frame(frameBytes, frameType.ToString()));
					audioQueueLength += frameBytes.Length;
					audioFrameReceptTotalCount++;
					audioFrameSize = frameSize;
					if (audioFrameRateTimer != null && !audioFrameRateTimer.Enabled)
						audioFrameRateTimer.Enabled = true;
				}
				#endregion
			}
		}
		catch (NextFilterParaliticIleusException ex)
		{
			// Only this exception reaches the caller; every other exception is swallowed and 0
			// returned.
			throw ex;
		}
		catch (System.Exception ex)
		{
			string msg = ex.Message;
			msg = msg + "!";
		}
		return 0;
	}
	/// <summary>
	/// Empties both queues and resets the byte count so FillAudioBuffer does not wait on bytes that
	/// are gone.
	/// </summary>
	public int ClearBuffer()
	{
		lock (this.videoFrameQueue)
			this.videoFrameQueue.Clear();
		lock (this.audioQueue)
		{
			audioQueue.Clear();
			audioQueueLength = 0;
		}
		return 0;
	}
	/// <summary>
	/// Returns 0 without any other work.
	/// </summary>
	public int Shutdown()
	{
		return 0;
	}
	/// <summary>
	/// Each call allocates a new normal handle that keeps this object alive for native code holding
	/// the pointer.
	/// </summary>
	public IntPtr GetSelfRef()
	{
		GCHandle handl = GCHandle.Alloc(this);
		return GCHandle.ToIntPtr(handl);
	}
	/// <summary>
	/// Quality messages are read but refused with E_NOTIMPL.
	/// </summary>
	public int Notify(IntPtr ptrSender, IntPtr ptrQuality)
	{
		Quality quality = (Quality)Marshal.PtrToStructure(ptrQuality, typeof(Quality));
		return unchecked((int)0x80004001L); // E_NOTIMPL
	}
	#endregion Manipulation Functions
	#region Helper Functions
	/// <summary>
	/// Runs on a timer thread once a second. The first tick, or any tick with the rate at 0, takes
	/// the raw count; later ticks average it with the old rate, so 20 and then 30 frames give 25.
	/// </summary>
	private void audioFrameRateTimer_Elapsed(object sender, ElapsedEventArgs e)
	{
			try
			{
				long framesSinceLastTick = (this.audioFrameProcessingTotalCount - this.beforeAudioFrameProcessingCount);
				this.audioFrameProcessingRate = (int)(this.audioFrameProcessingRate == 0 ? framesSinceLastTick : (this.audioFrameProcessingRate + framesSinceLastTick) / 2);
				this.beforeAudioFrameProcessingCount = this.audioFrameProcessingTotalCount;

				framesSinceLastTick = (this.audioFrameReceptTotalCount - this.beforeAudioFrameReceptCount);
				this.audioFrameReceptRate = (int)(this.audioFrameReceptRate == 0 ? framesSinceLastTick : (this.audioFrameReceptRate + framesSinceLastTick) / 2);
				this.beforeAudioFrameReceptCount = this.audioFrameReceptTotalCount;
			}
			catch (System.Exception ex)
			{
				string msg = ex.Message;
				msg = msg + "!";
			}
	}
	private void videoFrameRateTimer_Elapsed(object sender, ElapsedEventArgs e)
	{
			try
			{
				long framesSinceLastTick = (this.videoFrameProcessingTotalCount - this.beforeVideoFrameProcessingCount);
				this.videoFrameProcessingRate = (int)(this.videoFrameProcessingRate == 0 ? framesSinceLastTick : (this.videoFrameProcessingRate + framesSinceLastTick) / 2);
				this.beforeVideoFrameProcessingCount = this.videoFrameProcessingTotalCount;

				framesSinceLastTick = (this.videoFrameReceptTotalCount - this.beforeVideoFrameReceptCount);
				this.videoFrameReceptRate = (int)(this.videoFrameReceptRate == 0 ? framesSinceLastTick : (this.videoFrameReceptRate + framesSinceLastTick) / 2);
				this.beforeVideoFrameReceptCount = this.videoFrameReceptTotalCount;
			}
			catch (System.Exception ex)
			{
				string msg = ex.Message;
				msg = msg + "!";
			}
	}
	/// <summary>
	/// Timer fields are set to null, and every timer use elsewhere checks for null, so later calls
	/// leave the timers alone; both queues are then emptied.
	/// </summary>
	public void Dispose()
	{
		if (videoFrameRateTimer != null)
		{
			videoFrameRateTimer.Stop();
			videoFrameRateTimer.Elapsed -= new ElapsedEventHandler(videoFrameRateTimer_Elapsed);
			videoFrameRateTimer = null;
		}
		if (audioFrameRateTimer != null)
		{
			audioFrameRateTimer.Stop();
			audioFrameRateTimer.Elapsed -= new ElapsedEventHandler(audioFrameRateTimer_Elapsed);
			audioFrameRateTimer = null;
		}
		try
		{
			if (videoFrameQueue.Count > 0)
				lock (this.videoFrameQueue)
					this.videoFrameQueue.Clear();
			if (audioQueue.Count > 0)
				lock (this.audioQueue)
				{
					this.audioQueue.Clear();
					this.audioQueueLength = 0;
				}
		}
		catch { }
	}
	#endregion Helper Functions
}
