/*
 * Presents a recorded series of still snapshots as a timeline stream. The constructor passes the
 * record's snapshot files to the base class and copies the first file name, device name and start
 * and display-end times. Open then maps each file name to an evenly spaced timestamp and derives
 * the stream position and duration from that map.
 */
using System;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom
{
    /// <summary>
    /// Класс отображения снимков на таймлайне.
    /// </summary>
    public class IntercomFrameStreamSnapshot : FrameStreamSnapshot
    {
        public IntercomFrameStreamSnapshot(SnapshotRecord record)
            : base(record.GetSnapshotFiles())
        {
            FileFullName = record.FirstFileFullName;
            deviceName = record.Source.Settings.Name;
            firstFrameTime = record.BeginDate;
            lastFrameTime = record.DisplayEndDate;
        }

        private string _fileName = "";
        public override string FileName
        {
            get
            {
                return _fileName;
            }
            protected set
            {
                _fileName = value;
            }
        }

        private string _fileFullName = "";
        public override string FileFullName
        {
            get
            {
                return _fileFullName;
            }
            protected set
            {
                _fileFullName = value;
            }
        }


        /// <summary>
        /// Открывает поток чтения данных.
        /// </summary>
        public override void Open()
        {
            // Checked before taking the lock so that repeat calls return at once; disposal is
            // checked inside the lock so the map is not built for a disposed stream.
            if (isOpen)
                return;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;
                // Составляем фиктовный массив смещений.
                if (snapshotFileNames != null)
                {
                    double interval = SnapshotRecord.DisplayIntervalMs;
                    for (int i = 0; i < snapshotFileNames.Count; i++)
                    {
                        // The times are synthetic: snapshot i sits i display intervals after the
                        // first frame, so with a 500 ms interval the third file (i = 2) is keyed
                        // at start plus 1000 ms.
                        DateTime dt = firstFrameTime.AddMilliseconds(interval * i);
                        snapshotFiles.Add(dt, snapshotFileNames[i]);
                    }
                    if (snapshotFiles.Count > 0)
                    {
                        // Positions are DateTime.ToBinary values rather than byte offsets, and the
                        // duration counts whole milliseconds from the first frame to the last,
                        // with the fraction dropped by the cast.
                        streamPosition = firstFramePosition = firstFrameTime.ToBinary();
                        // Рассчитываем длительность всей записи.
                        duration = (long)(lastFrameTime - firstFrameTime).TotalMilliseconds;
                    }
                }
                // Устанавливаем флаг.
                isOpen = true;
            }
        }
    }
}
