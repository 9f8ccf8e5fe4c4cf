/*
 * Holds the state of one archive record while it is recorded: the AVI file being written, a second
 * file prepared in the background, the reverse-audio parameters and the timer. Before the current
 * file's time runs out, the writer calls PrepareNextVideoFileAsync and then SwitchToNextVideoFile.
 * The switch swaps in the prepared file and, on a pool thread, pads the old file's reverse-audio
 * stream with silence and closes it. GotSnapshotHandler attaches call snapshots to the record.
 * CleanUp discards a prepared file that was never used and removes the record when its first file
 * does not exist.
 */
using System;
using System.IO;
using System.Timers;
using Peldatro.Camera;
using Peldatro.Intercom.Components;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.ApplicationEnviroment;
using System.Threading;
using Peldatro.AVIWrapper;

namespace Peldatro.Intercom.Recording
{
	class RecordContext : IDisposable
	{
		/// <summary>
		/// Set by the pool thread in PrepareNextVideoFileAsync, and taken and cleared by
		/// SwitchToNextVideoFile. It stays null when nothing is prepared or preparation failed.
		/// </summary>
		private WrittenFile _nextFile;
		
		/// <summary>
		/// current video file to be written
		/// </summary>
		public WrittenFile File { get; set; }

		/// <summary>
		/// Validity flag. Valid after call to PrepareNextVideoFileAsync. Reset when next file is swapped in.
		/// </summary>
		public bool IsPreparingNextFile { get; private set; }

		public BaseRecord Record { get; set; }
		public System.Timers.Timer Timer { get; set; }
		public int OptionalAudioStreamIndex { get; set; }
		public bool IsRecordingReverseAudio { get; set; }
		public int AudioBitsPerSample { get; set; }
		public int ReverseAudioBitsPerSample { get; set; }
		public int AudioSamplesPerSec { get; set; }
		public bool RecordTimeElapsed { get; set; }

		public RecordContext(BaseRecord record, System.Timers.Timer timer)
		{
			Record = record;
			Timer = timer;
			// -1 means no optional audio stream has been created yet.
			OptionalAudioStreamIndex = -1;
			IsRecordingReverseAudio = false;
		}

		/// <summary>
		/// For snapshot records, the first snapshot becomes the call snapshot and later ones are
		/// added as children. For video records, one snapshot is written and the current video file
		/// is registered as a child.
		/// </summary>
		public void GotSnapshotHandler(Components.Intercom sender, System.Drawing.Bitmap snapshot)
		{
			if (Record is SnapshotRecord)
			{
				SnapshotRecord record = Record as SnapshotRecord;
				if (string.IsNullOrEmpty(Record.FirstFileFullName))
				{
					record.WriteCallSnapshot(snapshot);
				}
				else if (record.SnapshotCurNum <= record.SnapshotTotalCount)
				{
					record.AddNextChild(snapshot);
				}

				// Checked after writing, so the handler detaches itself once the current number
				// passes the total.
				if (record.SnapshotCurNum > record.SnapshotTotalCount)
				{
					sender.GotSnapshot -= GotSnapshotHandler;
				}
			}
			else if (Record is VideoRecord)
			{
				// Detaching first means a video record handles only one snapshot.
				sender.GotSnapshot -= GotSnapshotHandler;
				Record.WriteCallSnapshot(snapshot);
				Record.AddNextChild(File.FullFileName);
			}
		}

		/// <summary>
		/// Creates and initializes next video file to be written after current one is finished.
		/// </summary>
		public void PrepareNextVideoFileAsync(IAMRecorder recorder)
		{
			// Set before queueing, so the writer's next duration check does not queue a second
			// preparation. It stays true after a failed preparation until a successful switch
			// clears it.
			IsPreparingNextFile = true;
			ThreadPool.QueueUserWorkItem(
				(obj) =>
				{
					// Setting culture for the thread 
					Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
					// Placeholder used in the error message when the record or its source is null.
					string sourceAsString = "(not defined)";
					
					try
					{
						if (Record != null && Record.Source != null)
						{
							sourceAsString = Record.Source.ToString();
						}

						// create new file in archive
						WrittenFile nextFile = recorder.OpenFile(
							Record.GetNextChildFileName(),
                            ContainerFormat.Avi
						);

						// create optional channel in AVI file
						AudioVideoStreamParameters apm = new AudioVideoStreamParameters
						{
							audioBitsPerSample = ReverseAudioBitsPerSample,
							audioChannels = 1, //monral channel
							audioFormatTag = AudioFormatTag.WAVE_FORMAT_PCM,// PhCM
							audioSamplesPerSec = AudioSamplesPerSec
						};
						// _nextFile is assigned only after the optional stream exists, so a switch
						// never picks up a half-prepared file.
						OptionalAudioStreamIndex = recorder.CreateOptionalAudioStream(nextFile, apm);
						_nextFile = nextFile;
					}
					catch(Exception exc)
					{
						ExceptionManager.Publish(
							new Exception(
								string.Format(
									ErrorMessages.RecCtxPrepareNextVideoFileError,
									sourceAsString
								),
								exc
							)
						);
					}
				},
				null
			);
		}

		/// <summary>
		/// close current video file and make _nextFile as current
		/// </summary>
		public void SwitchToNextVideoFile(IAMRecorder recorder)
		{
			// With no prepared file this does nothing, and frames keep going into the current
			// file.
			if (_nextFile != null)
			{
				WrittenFile currentFile = File;
				File = _nextFile;
				_nextFile = null;
				// Resetting OpenTime makes the writer's duration check measure from the switch,
				// not from preparation.
				File.OpenTime = DateTime.Now;

				Record.AddNextChild(File.FullFileName);
                // Clearing the flag lets the next preparation cycle start.
                IsPreparingNextFile = false;

				ThreadPool.QueueUserWorkItem(
					(obj) =>
					{
						// Setting culture for the thread 
						Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
						string sourceAsString = "(not defined)";
						
						try
						{
							if (Record != null && Record.Source != null)
							{
								sourceAsString = Record.Source.ToString();
							}

							AudioStream videoASt = (currentFile.fileParams as AviFileParams).audioStream;
							AudioStream revASt = currentFile[OptionalAudioStreamIndex];

							// Gap between the main and reverse audio streams. For example, 16000
							// main samples and 12000 reverse samples give 4000 samples of silence;
							// at 16 bits that is 8000 zero bytes. Ceiling makes 12-bit samples
							// take 2 bytes.
							int silenceSampleCount = videoASt.CountSamples - ((revASt == null) ? 0 : revASt.CountSamples);
							if (silenceSampleCount > 0)
							{
                                double bytesPerSample = Math.Ceiling(ReverseAudioBitsPerSample / 8d);
                                int silenceDataSize = (int)(silenceSampleCount * bytesPerSample);
                                recorder.WriteOptionalAudioFrame(currentFile, OptionalAudioStreamIndex, new byte[silenceDataSize]);
							}
                            
                            // Closing after padding, on a pool thread, lets the writer continue
                            // into the new file without waiting.
                            recorder.CloseFile(currentFile);
						}
						catch(Exception exc)
						{
							ExceptionManager.Publish(
								new Exception(
									string.Format(
										ErrorMessages.RecCtxSwitchToNextVideoFileError,
										sourceAsString
									),
									exc
								)
							);
						}
					},
					null
				);
			}
		}

		public void CleanUp(IAMRecorder recorder)
		{
			if(_nextFile != null)
			{
				recorder.CloseFile(_nextFile);
				System.IO.File.Delete(_nextFile.FullFileName);
			}

			// The record is removed from the archive when its first file is absent on disk.
			if (!System.IO.File.Exists(Record.FirstFileFullName))
			{
				Record.DeleteFromArchive();
			}
		}

		public void Dispose()
		{
			// The timer passed to the constructor is disposed here and then cleared.
			Timer.Dispose();
			Timer = null;
		}
	}
}
