/*
 * Models a call record whose first file is a JPEG snapshot and whose children are AVI files played
 * back to back. The total length is computed lazily by opening every child file and summing the
 * durations, then cached in _totalDurationMs. EndDate, TotalDuration and DisplayEndDate all read
 * that cache. Validate turns a finished record without positive duration into a SnapshotRecord.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.SharpAviExtension.FrameStreamAVI;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Settings;
using Peldatro.Intercom.Forms;

namespace Peldatro.Intercom.Recording
{
    public class VideoRecord : BaseRecord
    {
        #region Поля
        /// <summary>
        /// Максимальная продолжительность видеофайла(секунды)
        /// </summary>
        public static int MaxFileDuration = 300;
        
        /// <summary>
        /// Максимальная продолжительность видеопотока(секунды)
        /// </summary>
        public static int MaxRecordDuration = 599;

        /// <summary>
        /// Serialises EstimateRealDuration so concurrent property reads do not open the same files
        /// at once.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Zero means not yet computed, so a record whose files sum to zero is re-estimated on
        /// every access.
        /// </summary>
        private long _totalDurationMs;

        #endregion

        #region Проперти
        
        public override DateTime EndDate
        {
            get
            {
                if (_totalDurationMs == 0)
                    EstimateRealDuration();
                
                return BeginDate.AddMilliseconds(_totalDurationMs);
            }
        }

        public TimeSpan TotalDuration
        {
            get
            {
                if (_totalDurationMs == 0)
                    EstimateRealDuration();
                
                return TimeSpan.FromMilliseconds(_totalDurationMs);
            }
        }

        public override DateTime DisplayEndDate
        {
            get
            {
                if (_totalDurationMs == 0)
                    EstimateRealDuration();
                
                return DisplayBeginDate.AddMilliseconds(_totalDurationMs);
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Создание записи с тревоги
        /// </summary>
        /// <param name="startDate">Время активации тревожного входа</param>
        /// <param name="source">Домофон, с которого поступает запись</param>
        /// <param name="callSnapshotPath">Путь к файлу первого(основного) снимка</param>
        /// <param name="attribute">Причина записи</param>
        /// <param name="childSnapshotPaths">Пути к файлам доп. снимков</param>
        public VideoRecord(DateTime startDate,
                              Components.Intercom source,
                              string callSnapshotPath,
                              RecordAttributes attribute,
                              List<string> childSnapshotPaths)
            : base(startDate, source, callSnapshotPath)
        {
            Attribute = attribute;
            ChildFilePaths = childSnapshotPaths;
        }

        /// <summary>
        /// Создание видеозаписи с домофона в бинарном режиме
        /// </summary>
        /// <param name="creationTime">Время начала записи</param>
        /// <param name="source">Домофон, с которого поступают данные</param>
        public VideoRecord(DateTime creationTime, Components.Intercom source)
            : base(creationTime, source)
        {
        }

        #endregion

        /// <summary>
        /// Процедура, вычисляющая "реальную" длину записи(_totalDurationMs)
        /// </summary>
        private void EstimateRealDuration()
        {
            // Every file is opened only to read its duration and is disposed afterwards. Files that
            // are missing are dropped by GetFrameStreams.
            lock (_syncRoot)
            {
                try
                {
                    long totalDurationMs = 0;
                    // GetFrameStreams returns the streams already open.
                    List<FrameStream> frameStreams = GetFrameStreams();
                    try
                    {
                        foreach (FrameStream item in frameStreams)
                        {
                            totalDurationMs += item.Duration;
                        }
                    }
                    finally
                    {
                        foreach (FrameStream item in frameStreams)
                        {
                            item.Dispose();
                        }
                    }
                    _totalDurationMs = totalDurationMs;
                }
                catch (Exception ex)
                {
                    // Wrapping keeps the cache unchanged, so the next property read tries again.
                    throw new Exception(string.Format(ErrorMessages.VRecEstimateRealDurationError, ToString()), ex);
                }
            }
        }

        #region Метода записи

        /// <summary>
        /// Получить имя файла, в который(которые) будет(будут) записаны данные видеопотока
        /// </summary>
        /// <returns>Имя файла</returns>
        public override string GetFirstFileName()
        {
            try
            {
                return base.GetFirstFileName() + ".jpg";
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ErrorMessages.GetRecordNameError, GetType().Name, Source), e);
            }
        }

        /// <summary>
        /// Получить имя файла, в который будут записаны данные дочернего видеопотока
        /// </summary>
        /// <returns>Имя файла</returns>
        public override string GetNextChildFileName()
        {
            string fileName;
            try
            {
                // Numbered from the current child count. With two children listed, the next name
                // ends in "3.avi".
                fileName = base.GetNextChildFileName() + delimiterString + (ChildFilePaths.Count + 1).ToString() + ".avi";
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ErrorMessages.GetRecordNameError, GetType().Name, Source), e);
            }

            return fileName;
        }

        public override void AddNextChild(object fullFileName)
        {
            // The argument is the full path of an already written file. A duplicate, or a path
            // equal to the first file, is ignored.
            string attachedSnapshotPath = fullFileName as string;

            if (!ChildFilePaths.Contains(attachedSnapshotPath) && FirstFileFullName != attachedSnapshotPath)
            {
                ChildFilePaths.Add(attachedSnapshotPath);
            }
        }
        #endregion

        #region Метода получения объекта чтения
        /// <summary>
        /// Each existing child becomes an open FrameStreamAVI starting where the previous one
        /// ended. Example: durations of 300,000 and 120,000 ms start the second stream 300 s after
        /// DisplayBeginDate. The caller must dispose the returned streams.
        /// </summary>
        public override List<FrameStream> GetFrameStreams()
        {
            List<FrameStream> frameStreams = new List<FrameStream>();
            
            DateTime currentTime = DisplayBeginDate;
            
            for (int i = 0; i < ChildFilePaths.Count; i++)
            {
                if (!File.Exists(ChildFilePaths[i]))
                {
                    // Missing files are removed from ChildFilePaths itself, and i is stepped back
                    // so the entry that shifts into this slot is not skipped.
                    ChildFilePaths.Remove(ChildFilePaths[i]);
                    i--;
                    continue;
                }
                FrameStreamAVI currentFrameStream = new FrameStreamAVI(ChildFilePaths[i], currentTime);
                frameStreams.Add(currentFrameStream);
                currentFrameStream.Open();
                currentTime = currentTime.AddMilliseconds(currentFrameStream.Duration);
            }
            
            return frameStreams;
        }
        #endregion

        #region Валидация записи

        public override BaseRecord Validate()
        {
            if (Status != RecordStatus.WriteFinished)
                return this;

            // A failed base check ends validation; a positive duration keeps the video record.
            if (base.Validate() == null)
                return null;

            try
            {
                if (TotalDuration.TotalSeconds > 0)
                    return this;
            }
            catch { }

            // The fallback keeps the begin date, source, first file, attribute and status, and
            // drops all children.
            return new SnapshotRecord(BeginDate, Source, FirstFileFullName, Attribute, new List<string>()){ Status = Status };
        }

        #endregion
    }
}
