/*
 * Describes one recording as a serializable object. The directory and file name are worked out
 * again from the full path on every read. Extra audio tracks get sequential numbers starting at
 * zero, and the indexer uses these numbers to look them up.
 */
using Peldatro.AVIWrapper;
using Peldatro.Dravinia;
using Peldatro.FFmpegWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Peldatro.RecordFileStreamBase.TimeStampStatistic;

namespace Peldatro.Camera;

/// <summary>
/// Файл записи
/// </summary>
[Serializable]
public class WrittenFile : IWrittenFile
{
	/// <summary>
	/// Путь, по которому будет открыт файл записи.
	/// Для AVI - имя файла с расширением
	/// </summary>
	public string FullFileName { get; set; } = "";

	/// <summary>
	/// Папка, в которой создан файл
	/// </summary>
	public string dirPath
	{
		// An empty path gives an empty directory, because FileInfo would reject an empty string;
		// for example, C:\rec\a.avi gives C:\rec.
		get => FullFileName == "" ? "" : new FileInfo(FullFileName).DirectoryName;
	}

	/// <summary>
	/// Название файла
	/// </summary>
	public string fileName
	{
		// Uses the same empty-path guard; for C:\rec\a.avi the result is a.avi.
		get => FullFileName == "" ? "" : new FileInfo(FullFileName).Name;
	}

	/// <summary>
	/// Record file start time
	/// </summary>
	public DateTime OpenTime { get; set; } = DateTime.Now;

	/// <summary>
	/// Record file close time
	/// </summary>
	public DateTime CloseTime { get; set; }

	/// <summary>
	/// Index that the file was created
	/// </summary>
	public object file;

	/// <summary>
	/// Record identification structure
	/// </summary>
	public object fileParams;

	/// <summary>
	/// Record file type
	/// </summary>
	public ContainerFormat containerFormat = ContainerFormat.Avi;

	/// <summary>
	/// Признак перезаписанного файла
	/// </summary>
	public bool IsOverwritten { get; set; }

	/// <summary>
	/// Optional audio streams dictionary
	/// </summary>
	private SortedDictionary<int, AVIWrapper.AudioStream> optionalAudioStreams = new();

	/// <summary>
	/// Статистика по таймстампам файла записи.
	/// </summary>
	public ITimeStampStatistic TimeStampStatistic;

	/// <summary>
	/// Get optional audio stream
	/// </summary>
	public AVIWrapper.AudioStream this[int audioStreamItem]
	{
		get
		{
			// Streams are only added under the next free number, so the keys are always 0 to
			// Count-1, and an index at or past Count returns null instead of throwing.
			if (audioStreamItem >= optionalAudioStreams.Keys.Count) return null;
			return optionalAudioStreams[audioStreamItem];
		}
	}

	/// <summary>
	/// Add optional audio stream to record file
	/// </summary>
	/// <param name="audioStream"></param>
	/// <returns>New audio stream index</returns>
	public int AddOptionalAudioStream(AVIWrapper.AudioStream audioStream)
	{
		// The current count is the next free key: with streams at 0 and 1, the new stream gets 2,
		// and 2 is returned to the caller.
		var key = optionalAudioStreams.Keys.Count;
		optionalAudioStreams[key] = audioStream;
		return key;
	}
}
