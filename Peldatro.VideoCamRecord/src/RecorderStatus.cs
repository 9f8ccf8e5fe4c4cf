/*
 * Copies the record type of a TaskRecorder and the status values of its recorder into properties
 * that are set only in the constructor.
 */
using System;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Снимок состояния записывающей задачи на момент создания.
    /// </summary>
    public class RecorderStatus
    {
        public VideoSource.RecordType RecordType { get; private set; }
        public RecorderState State { get; private set; }
        public bool IOErrorOccured { get; private set; }
        public bool SkipOccured { get; private set; }
        public bool HasNotSpaceForArchive { get; private set; }
        public int CountNotClosedRecording { get; private set; }
        public DateTime LastWrittenFrameTime { get; private set; }

        public RecorderStatus(TaskRecorder taskRecorder)
        {
            // A null taskRecorder is rejected with ArgumentNullException before any property is
            // read.
            if (taskRecorder == null)
                throw new ArgumentNullException("taskRecorder");

            // The recorder is read once into a local, so every status value below comes from the
            // same recorder object.
            IRecorder recorder = taskRecorder.Recorder;
            RecordType = taskRecorder.RecordType;
            State = recorder.State;
            IOErrorOccured = recorder.IOErrorOccured;
            SkipOccured = recorder.SkipOccured;
            HasNotSpaceForArchive = recorder.HasNotSpaceForArchive;
            CountNotClosedRecording = recorder.CountNotClosedRecording;
            LastWrittenFrameTime = recorder.LastWrittenFrameTime;
        }
    }
}
