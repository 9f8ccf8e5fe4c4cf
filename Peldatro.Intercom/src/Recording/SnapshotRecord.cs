/*
 * Models a call record made of JPEG snapshots: one first (call) snapshot plus child snapshots.
 * _snapshotCurNum counts the snapshots written so far. WriteCallSnapshot and AddNextChild advance
 * it, and GetNextChildFileName uses it to number the next file. Playback goes through
 * IntercomFrameStreamSnapshot, and each child shows for DisplayIntervalMs.
 */
using System.Collections.Generic;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using System.Drawing;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Settings;
using Peldatro.Intercom.Forms;
using System;


namespace Peldatro.Intercom.Recording
{
    public class SnapshotRecord : BaseRecord
    {
        #region Поля

        /// <summary>
        /// Интервал (в мс) смены изображений при просмотре карточки вызова с несколькими снимками.
        /// </summary>
        public static int DisplayIntervalMs = 1000;

        /// <summary>
        /// Zero-based count of snapshots written, covering the call snapshot and the children.
        /// </summary>
        private int _snapshotCurNum;

        #endregion

        #region Проперти

        /// <summary>
        /// One-based form of the counter.
        /// </summary>
        public int SnapshotCurNum
        {
            get
            {
                return _snapshotCurNum + 1;
            }
        }

        public int SnapshotCountPerCall
        {
            get;
            private set;
        }

        public int SnapshotTotalCount
        {
            get;
            set;
        }

        /// <summary>
        /// Конец записи при воспроизведении.
        /// </summary>
        public override DateTime DisplayEndDate
        {
            get
            {
                // Example: with 3 child paths the display end is 3 × 1000 + 10 = 3010 ms after
                // BeginDate; the first snapshot is not counted.
                return BeginDate.AddMilliseconds(DisplayIntervalMs * ChildFilePaths.Count + 10);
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
        public SnapshotRecord(DateTime startDate,
                              Components.Intercom source,
                              string callSnapshotPath,
                              RecordAttributes attribute,
                              List<string> childSnapshotPaths)
            : base(startDate, source, callSnapshotPath)
        {
            Attribute = attribute;
            ChildFilePaths = childSnapshotPaths;
            // The extra one counts the first (call) snapshot alongside the children.
            SnapshotTotalCount = childSnapshotPaths.Count + 1;
        }

        /// <summary>
        /// Создание снимка с домофона в бинарном режиме
        /// </summary>
        /// <param name="creationTime">Время получения снимка</param>
        /// <param name="source">Домофон, с которого поступают данные</param>
        public SnapshotRecord(DateTime creationTime, Components.Intercom source)
            : base(creationTime, source)
        {
            // Defaults (one snapshot) apply unless the configured call-log action is a snapshot
            // setting.
            CallLogSnapshotSettings setting = new CallLogSnapshotSettings();
            if (MainSettingsForm.Instance.AppSettings.CallLogActionSettings is CallLogSnapshotSettings)
            {
                setting = MainSettingsForm.Instance.AppSettings.CallLogActionSettings as CallLogSnapshotSettings;
            }

            SnapshotTotalCount = SnapshotCountPerCall = setting.SnapshotNum;
        }

        #endregion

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
                // The suffix is the next one-based number. After the call snapshot is written
                // (counter 1), the first child ends in "2.jpg".
                fileName =
                    base.GetNextChildFileName() + delimiterString + (_snapshotCurNum + 1).ToString() + ".jpg";
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ErrorMessages.GetRecordNameError, GetType().Name, Source), e);
            }

            return fileName;
        }



        public override void WriteCallSnapshot(Bitmap snapshot)
        {
            base.WriteCallSnapshot(snapshot);
            _snapshotCurNum++;
        }
       
        public override void AddNextChild(object snapshot)
        {
            string attachedSnapshotPath = GetNextChildFileName();

            // The snapshot is written before its path is recorded. A path equal to the first file
            // or already listed is not added twice, but the counter still advances.
            WriteSnapshot(snapshot as Bitmap, attachedSnapshotPath);

            if (!ChildFilePaths.Contains(attachedSnapshotPath) && FirstFileFullName != attachedSnapshotPath)
            {
                ChildFilePaths.Add(attachedSnapshotPath);
            }

            _snapshotCurNum++;
        }

        #endregion

        #region Метода получения объекта чтения

        public override List<FrameStream> GetFrameStreams()
        {
            FrameStream snapshotFrameStream = new IntercomFrameStreamSnapshot(this);
            return new List<FrameStream>() { snapshotFrameStream };
        }

        public List<string> GetSnapshotFiles()
        {
            // The first file always comes first, followed by the children in stored order.
            var files = new List<string>(ChildFilePaths.Count + 1);
            files.Add(FirstFileFullName);
            files.AddRange(ChildFilePaths);
            return files;
        }
        #endregion

        #region Валидация записи

        public override BaseRecord Validate()
        {
            // Records still being written pass unchanged; only finished ones go through the base
            // check.
            if (Status != RecordStatus.WriteFinished)
                return this;
            else
                return base.Validate();
        }

        #endregion
    }
}
