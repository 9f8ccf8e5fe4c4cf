/*
 * Writes frames into a RecordContext's files through an IAMRecorder. Writing happens directly on
 * the caller's thread, or, when the prebuffer size is positive, through a frame buffer drained by
 * a background thread. StartRecording opens the first file and its reverse-audio stream, and must
 * run before frames are written. WriteFrame checks file duration to trigger preparing or switching
 * files, then buffers or writes the frame. StopRecording ends the writer thread, pads reverse
 * audio with silence and closes the file. Sample counts of main and reverse audio are kept so that
 * silence can fill the gap whenever reverse audio starts or recording stops. Per-write timing
 * counters exist only while debug logging is enabled.
 */
using System;
using Peldatro.Camera;
using Peldatro.VideoCamRecord.FrameBuffer;
using Peldatro.VideoCamRecord.ReusableFramePool;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.CameraStream;
using VideoSource;
using System.Threading;

namespace Peldatro.Intercom.Recording
{
	class RecorderContext : IDisposable
	{
		private ILog _log;
		private IAMRecorder _recorder;
		private IFrameBuffer _frameBuffer;
		/// <summary>
		/// Zero means no frame buffer and direct writing.
		/// </summary>
		private TimeSpan _prebufferSize = new TimeSpan();
		/// <summary>
		/// Read by the writer thread loop and the write methods; cleared by StopRecording.
		/// </summary>
		private bool _isRecording;
		/// <summary>
		/// True only after silence has padded the reverse stream up to the main audio; compared
		/// with the context's requested state.
		/// </summary>
		private bool _isRecordingReverseAudio;
		/// <summary>
		/// While padding runs, WriteOptionalAudioFrame drops frames and nested padding calls return
		/// at once.
		/// </summary>
		private bool _isWritingSilence;
		private Thread _backgroundWriterThread;
		private PerfCounter<TimeSpan> _writeVideoFrameCounter;
		private PerfCounter<TimeSpan> _writeAudioFrameCounter;
		private PerfCounter<TimeSpan> _writeReverseAudioFrameCounter;
		/// <summary>
		/// DateTime.MaxValue means no frame has been written since StartRecording.
		/// </summary>
		private DateTime _firstWrittenFrameTime;
		/// <summary>
		/// Main and reverse audio samples written since StartRecording; their difference is the
		/// silence to pad.
		/// </summary>
		private int _audioFrameSampleCount;
		private int _reverseAudioFrameSampleCount;

		public RecorderContext(IAMRecorder recorder, TimeSpan prebufferSize, ILog log = null)
		{
			_recorder = recorder;
			_prebufferSize = prebufferSize;
			_log = log;
			// Only a positive prebuffer creates the frame buffer, and with it the background
			// writer.
			if (prebufferSize.TotalSeconds > 0)
			{
				var frameFactory = new FrameFactory();
				IReusableFramePool pool = new ReusableFramePoolCollection(frameFactory);
				_frameBuffer = new ReusableFrameBuffer(recorder, pool);
				_frameBuffer.AddPredbuferSizes(recorder, prebufferSize);
			}
		}

		public void StartRecording(RecordContext recordCtx, AudioVideoStreamParameters reverseAudioStreamParam)
		{
			// Counts restart with each recording, so padding matches only this recording's audio.
			_audioFrameSampleCount = _reverseAudioFrameSampleCount = 0;

			// create new file in the archive and setup optional reverse audio stream
			recordCtx.File = _recorder.OpenFile(
                    recordCtx.Record.GetNextChildFileName(),
                    ContainerFormat.Avi
				);
			recordCtx.OptionalAudioStreamIndex = _recorder.CreateOptionalAudioStream(recordCtx.File, reverseAudioStreamParam);
			
			// performance counter initialization
			if (_log != null && _log.IsDebugEnabled)
			{
				// Counters exist only if debug was enabled at start. The later AddMeasurement and
				// ToString calls sit in empty catch blocks, so a null counter is skipped silently.
				try
				{
					_writeVideoFrameCounter = new PerfCounter<TimeSpan>(LogMessages.RManWriteVideoFramePerfCounter);
					_writeAudioFrameCounter = new PerfCounter<TimeSpan>(LogMessages.RManWriteAudioFramePerfCounter);
					_writeReverseAudioFrameCounter = new PerfCounter<TimeSpan>(LogMessages.RManWriteReverseAudioFramePerfCounter);
				}
				catch	// may be write conflict
				{
				}
			}

			// enable recording control flags
			_firstWrittenFrameTime = DateTime.MaxValue;
			_isRecording = true;
			// Reverse audio starts off and is switched on only after padding.
			_isRecordingReverseAudio = false;

			if (_frameBuffer != null)	// write optimized by pre-buffering
			{
				_backgroundWriterThread = new Thread(backgroundWriterMethod);
				_backgroundWriterThread.Name = string.Format(LogMessages.RManBufVideoRecordingThreadName, recordCtx.Record.Source);
				_backgroundWriterThread.Start(recordCtx);
			}
		}

		private void backgroundWriterMethod(object param)
		{
			RecordContext recordCtx = (RecordContext)param;
			// Polls the buffer until StopRecording clears _isRecording, sleeping 40 ms whenever it
			// is empty.
			while (_isRecording)
			{
				BaseFrame frame = _frameBuffer.GetNextFrameForRecorder(_recorder);
				if (frame == null)
				{
					Thread.Sleep(40);
					continue;
				}
				// With a 5 s prebuffer and the first written frame at 10:00:00, a frame at
				// 10:00:05 or later triggers padding, provided reverse audio is requested and not
				// yet active.
				if ((frame.FrameTime - _firstWrittenFrameTime) >= _prebufferSize &&
					!_isRecordingReverseAudio && 
					recordCtx.IsRecordingReverseAudio)
				{
					WriteSilenceToReverseAudioStream(recordCtx);
					_isRecordingReverseAudio = true;
				}
				WriteFrameWithStat(recordCtx, frame);
			}
		}

		public void StopRecording(RecordContext recordCtx)
		{
			// The writer thread is stopped first so no frame is written during padding. Padding
			// happens before closing so both audio streams end at the same sample count.
			StopRecording();
			WriteSilenceToReverseAudioStream(recordCtx);
			_recorder.CloseFile(recordCtx.File);

			// performance counter results reporting
			if (_log != null && _log.IsDebugEnabled)
			{
				try
				{
					// The counter text serves as the format string, with the source as its
					// argument.
					_log.DebugFormat(_writeVideoFrameCounter.ToString(), recordCtx.Record.Source);
					_log.DebugFormat(_writeAudioFrameCounter.ToString(), recordCtx.Record.Source);
					_log.DebugFormat(_writeReverseAudioFrameCounter.ToString(), recordCtx.Record.Source);
				}
				catch	// may be reading conflict
				{
				}
			}
			_writeVideoFrameCounter = null;
			_writeAudioFrameCounter = null;
			_writeReverseAudioFrameCounter = null;
		}

		private void StopRecording()
		{
			_isRecording = false;
			if (_frameBuffer != null)	// write optimized by pre-buffering
			{
				const int delayBeforeCancelMS = 200;
				// The first wait is 200 ms. A thread that has not ended by then is reported and then
				// waited for before the buffer is released.
				if (_backgroundWriterThread != null && !_backgroundWriterThread.Join(delayBeforeCancelMS))
				{
					ExceptionManager.Publish(
						new Exception(
							string.Format(
								ErrorMessages.RManWaitForThreadExitError,
								_backgroundWriterThread.Name,
								delayBeforeCancelMS
							)
						)
					);
					_backgroundWriterThread.Join();
				}
				_backgroundWriterThread = null;
				// Called only after the writer thread has ended.
				_frameBuffer.RecorderIsStoped(_recorder);
			}
		}

		public void WriteFrame(RecordContext recCtx, object frameData)
		{
			if (_isRecording && recCtx != null)
			{
				// Dropping the flag when the context turns reverse audio off makes a later turn-on
				// pad again.
				if (_isRecordingReverseAudio && !recCtx.IsRecordingReverseAudio)
				{
					_isRecordingReverseAudio = false;
				}

				// For example, with MaxFileDuration 600 s and a file opened 597 s ago, 3 s are
				// left, so preparation starts. Once preparing, the switch branch fires at 0 s or
				// less, and does nothing until the prepared file exists.
				double timeLeft = VideoRecord.MaxFileDuration - DateTime.Now.Subtract(recCtx.File.OpenTime).TotalSeconds;
				if (timeLeft < 5 && !recCtx.IsPreparingNextFile)
				{
					recCtx.PrepareNextVideoFileAsync(_recorder);
				}
				else if (timeLeft <= 0)
				{
					recCtx.SwitchToNextVideoFile(_recorder);
				}
			}

			if (_frameBuffer != null)	// write optimized by pre-buffering
			{
				// Frames are buffered even while not recording or with a null context, so the
				// buffer also fills between recordings.
				_frameBuffer.AddFrame( (BaseFrame)frameData );
			}
			else	// write directly 
			{
				if (_isRecording && recCtx != null)
				{
					// Direct mode pads the reverse stream before marking it active, as the writer
					// thread does.
					if (!_isRecordingReverseAudio && recCtx.IsRecordingReverseAudio)
					{
						WriteSilenceToReverseAudioStream(recCtx);
						_isRecordingReverseAudio = true;
					}
					WriteFrameWithStat(recCtx, (BaseFrame)frameData);
				}
			}
		}

		private void WriteFrameWithStat(RecordContext recCtx, BaseFrame frame)
		{
			if (_firstWrittenFrameTime == DateTime.MaxValue)
			{
				_firstWrittenFrameTime = frame.FrameTime;
			}

			DateTime startWriting = DateTime.Now;
			_recorder.WriteFrame(recCtx.File, frame);
			// A 640-byte audio frame at 16 bits adds 320 samples. Audio is counted only once the
			// file's IntraFrameProcessed is set.
			if (frame.IsAudio && ((Peldatro.RecordFileStreamBase.FileParams)recCtx.File.fileParams).IntraFrameProcessed)
			{
				_audioFrameSampleCount += frame.Length * 8 / recCtx.AudioBitsPerSample;
			}
			
			if (_log != null && _log.IsDebugEnabled)
			{
				try
				{
					if (frame.IsVideo)
					{
						_writeVideoFrameCounter.AddMeasurement(new PerfCounterItemTimeSpan(DateTime.Now - startWriting));
					}
					else
					{
						_writeAudioFrameCounter.AddMeasurement(new PerfCounterItemTimeSpan(DateTime.Now - startWriting));
					}
				}
				catch	// may be reading conflict
				{
				}
			}
		}

		public void WriteOptionalAudioFrame(RecordContext recCtx, object frameData)
		{
			// Drops reverse audio when not recording, when reverse audio is not yet active, or
			// while padding runs.
			if (!_isRecording || !_isRecordingReverseAudio || _isWritingSilence)
			{
				return;
			}
			
			int bytesCount = 0;
			// Other frame types count as 0 bytes but are still passed to the recorder.
			if (frameData is CapturedAudioFrame)
			{
				bytesCount = ((CapturedAudioFrame)frameData).AudioData.Length;
			}
			else if (frameData is byte[])
			{
				bytesCount = ((byte[])frameData).Length;
			}

			DateTime startWriting = DateTime.Now;
			_recorder.WriteOptionalAudioFrame(recCtx.File, recCtx.OptionalAudioStreamIndex, frameData);
			// For example, 320 bytes at 16 bits add 160 samples.
			_reverseAudioFrameSampleCount += bytesCount * 8 / recCtx.ReverseAudioBitsPerSample;

			if (_log != null && _log.IsDebugEnabled)
			{
				try
				{
					_writeReverseAudioFrameCounter.AddMeasurement(new PerfCounterItemTimeSpan(DateTime.Now - startWriting));
				}
				catch	// may be reading conflict
				{
				}
			}
		}

		private void WriteSilenceToReverseAudioStream(RecordContext recordCtx)
		{
			if(_isWritingSilence)
			{
				return;
			}

			_isWritingSilence = true;
			string sourceAsString = "(not defined)";

			try
			{
				if (recordCtx != null &&
					recordCtx.Record != null &&
					recordCtx.Record.Source != null)
				{
					sourceAsString = recordCtx.Record.Source.ToString();
				}

				// For example, 8000 main and 6000 reverse samples at 16 bits give 4000 bytes: six
				// 640-byte chunks (3840) and a 160-byte rest.
				int silenceSampleCount = _audioFrameSampleCount - _reverseAudioFrameSampleCount;
				if(silenceSampleCount > 0)
				{
					double bytesPerSample = Math.Ceiling(recordCtx.ReverseAudioBitsPerSample / 8d);
					int silenceDataSize = (int)(silenceSampleCount * bytesPerSample);
					int current = 0;
					int chunk = 640; // data size to write per iteration
					while (current + chunk <= silenceDataSize)
					{
						_recorder.WriteOptionalAudioFrame(recordCtx.File, recordCtx.OptionalAudioStreamIndex, new byte[chunk]);
						current += chunk;
					}
					if (current < silenceDataSize)	// rest of data
					{
						_recorder.WriteOptionalAudioFrame(recordCtx.File, recordCtx.OptionalAudioStreamIndex, new byte[silenceDataSize - current]);
					}
					// Brings the reverse count level with the main count, so a second call pads
					// nothing.
					_reverseAudioFrameSampleCount += silenceSampleCount;
				}
			}
			catch (Exception exc)
			{
				// The source is added to the message and the error is rethrown; finally still
				// clears the guard.
				throw new Exception(string.Format(ErrorMessages.RManWriteSilenceError, sourceAsString), exc);
			}
			finally
			{
				_isWritingSilence = false;
			}
		}

		public void CleanUp(RecordContext recordCtx)
		{
			recordCtx.CleanUp(_recorder);
			// Disposing the context also disposes its timer.
			recordCtx.Dispose();
		}

		public void Dispose()
		{
			// Stops the writer thread but does not pad or close the file; recorder and buffer
			// failures are ignored.
			if (_isRecording)
			{
				StopRecording();
			}

			if (_recorder != null)
			{
				try
				{
					_recorder.Dispose();
					_recorder = null;
				}
				catch
				{
				}
			}

			if (_frameBuffer != null)
			{
				try
				{
					_frameBuffer.RemoveAllFrames();
					_frameBuffer = null;
				}
				catch
				{
				}
			}
		}
	}
}
