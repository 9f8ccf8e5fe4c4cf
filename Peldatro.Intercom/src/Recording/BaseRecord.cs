/*
 * Models one archived intercom call or user recording as a snapshot JPEG (FirstFileFullName) plus
 * optional child files (ChildFilePaths). Each record has a begin time, a source, a status and an
 * attribute. File names are built from the archive path, the begin date, the source's settings
 * name, time strings and a one-letter attribute suffix. A record's snapshot is written with
 * WriteCallSnapshot. WriteMetadata later re-encodes it with camera and comment metadata under the
 * attribute-bearing name. GetCallSnapshot reads it back, and GetThumbnail uses it for a cached
 * thumbnail. Setting Status raises StatusChanged and attaches or detaches the source's handler
 * around that notification.
 */
using System;
using System.Collections.Generic;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using System.Windows.Forms;
using System.IO;
using Peldatro.Intercom.Components;
using System.Drawing;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Forms;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Threading;
using Peldatro.ApplicationEnviroment;
using System.Linq;
using Peldatro.BSeries;

namespace Peldatro.Intercom.Recording
{
    /// <summary>
    /// Содержит информацию о ранее записаном на диск вызове:
    ///     Дата и время начала записи
    ///     Дата и время окончания записи
    ///     Информация об источнике
    ///     Флаг успешного (или не очень) завершения записи
    ///     Путь к директории, содержащей записанные файлы
    ///     Полный путь к первому созданному файлу
    ///     
    /// Также обеспечивает операции очистки архива и запись вызова/видео пользователем
    /// </summary>
    public abstract class BaseRecord
    {
        /// <summary>
        /// Raised from the Status setter through OnRecordStatusChanged, with each handler called
        /// separately so one failing handler does not stop the rest.
        /// </summary>
        public event RecordStatusChangedHandler StatusChanged;
        /// <summary>
        /// Raised only when GetThumbnail has just loaded a non-null thumbnail.
        /// </summary>
        public event EventHandler ThumbnailUpdated;

        // Базовый символ - разделитель псевдографических имен файлов
        protected string delimiterString = "_";
        /// <summary>
        /// Size requested by GetThumbnail; 139 by 100 matches the 1.39 default ratio below.
        /// </summary>
        private static Size thumbnailSize = new Size(139, 100);
        // Рекомендованый параметр ширины к высоте для предварительного просмотра
        protected static float defaultResolutionRatio = 1.39f;

        /// <summary>
        /// Derived record types decide what child data is and how it extends ChildFilePaths.
        /// </summary>
        public abstract void AddNextChild(object data);
        public abstract List<FrameStream> GetFrameStreams();

        /// <summary>
        /// Backing field for Thumbnail; the monitor guards only assignment and reading of the
        /// reference, not use of the bitmap itself.
        /// </summary>
        private Bitmap _thumbnail;
        private object _thumbnailLock = new object();
        public Bitmap Thumbnail
        {
            get
            {
                bool gotSync = false;

                try
                {
                    Monitor.Enter(_thumbnailLock, ref gotSync);

                    return _thumbnail;
                }
                finally
                {
                    if (gotSync)
                        Monitor.Exit(_thumbnailLock);
                }
            }
            protected set
            {
                bool gotSync = false;

                try
                {
                    Monitor.Enter(_thumbnailLock, ref gotSync);

                    _thumbnail = value;
                }
                finally
                {
                    if (gotSync)
                        Monitor.Exit(_thumbnailLock);
                }
            }
        }
        /// <summary>
        /// Set by GetThumbnail to whether the last load produced a bitmap.
        /// </summary>
        public bool HasThumbnail { get; protected set; }


        /// <summary>
        /// Path of the snapshot JPEG; reassigned by WriteCallSnapshot and WriteMetadata and read by
        /// deletion, size, Validate and GetCallSnapshot.
        /// </summary>
        public string FirstFileFullName { get; set; }

        /// <summary>
        /// Child file paths in write order; EndDate takes the last entry as the newest file.
        /// </summary>
        private List<string> _childFilePaths = new List<string>();
        private object _childFilePathsLock = new object();
        public List<String> ChildFilePaths
        {
            get
            {
                bool gotSync = false;

                try
                {
                    Monitor.Enter(_childFilePathsLock, ref gotSync);

                    return _childFilePaths;
                }
                finally
                {
                    if (gotSync)
                        Monitor.Exit(_childFilePathsLock);
                }
            }
            set
            {
                bool gotSync = false;

                try
                {
                    Monitor.Enter(_childFilePathsLock, ref gotSync);

                    _childFilePaths = value;
                }
                finally
                {
                    if (gotSync)
                        Monitor.Exit(_childFilePathsLock);
                }
            }
        }

        public DateTime BeginDate { get; protected set; }
        /// <summary>
        /// With no children this is BeginDate plus one second, e.g. 10:00:00 gives 10:00:01;
        /// otherwise it is the last child file's last write time, so each read touches the file
        /// system.
        /// </summary>
        public virtual DateTime EndDate
        {
            get
            {
                if (ChildFilePaths == null || ChildFilePaths.Count == 0)
                    return BeginDate.AddSeconds(1); // если нет дочерних файлов, что вряд ли, поскольку тогда поиск стоит приостановить

                FileInfo finfo = new FileInfo(ChildFilePaths.Last());
                return finfo.LastWriteTime;
            }
        }
        /// <summary>
        /// Virtual so derived records can show a different span; by default it is the stored begin
        /// and end.
        /// </summary>
        public virtual DateTime DisplayBeginDate
        {
            get
            {
                return BeginDate;
            }
        }
        public virtual DateTime DisplayEndDate
        {
            get
            {
                return EndDate;
            }
        }

        public Components.Intercom Source { get; protected set; }

        private RecordStatus _status;
        /// <summary>
        /// Repeated assignment of the same value returns early, so handlers hear only real
        /// transitions. On WriteStarted the source handler is removed and re-added so it is never
        /// subscribed twice, and it is attached before the event fires so the source sees the
        /// start. On Deleted or WriteFinished it is detached only after the event, so the source
        /// still receives that final status.
        /// </summary>
        public RecordStatus Status
        {
            get
            {
                return this._status;
            }
            set
            {
                // Only state changes to StatusChanged handlers.
                if (this._status == value)
                    return;

                this._status = value;

                if (Source != null && Source.Settings != null && this._status == RecordStatus.WriteStarted)
                {
                    StatusChanged -= Source.OnRecordStatusChanged;
                    StatusChanged += Source.OnRecordStatusChanged;
                }

                OnRecordStatusChanged();

                if (Source != null && Source.Settings != null && (this._status == RecordStatus.Deleted || this._status == RecordStatus.WriteFinished))
                {
                    StatusChanged -= Source.OnRecordStatusChanged;
                }
            }
        }

        /// <summary>
        /// Encoded into file names by AttributesToString and into JPEG comments by WriteMetadata.
        /// </summary>
        public RecordAttributes Attribute { get; set; }

        /// <summary>
        /// Коэффициент для расчета размера превью из соотношения width/height,
        /// по умолчанию 1.39
        /// </summary>
        public float ResolutionRatio { get; protected set; }

        /// <summary>
        /// Only records being written or fully written can be previewed; Deleted and other states
        /// cannot.
        /// </summary>
        public bool IsValidForPreviewing
        {
            get
            {
                bool IsValid = Status == RecordStatus.WriteStarted || Status == RecordStatus.WriteFinished;

                return IsValid;
            }
        }

        /// <summary>
        /// Status is set on the field, not the property, so constructing a finished record raises
        /// no event. BeginDate is truncated to whole seconds, e.g. 12:30:45.678 becomes 12:30:45,
        /// keeping it consistent with second-based file names and with the date comparers.
        /// </summary>
        public BaseRecord(DateTime startDate, Components.Intercom inter, String filePath)
        {
            this._status = RecordStatus.WriteFinished;
            this.Source = inter;
            this.BeginDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, startDate.Second);
            this.FirstFileFullName = filePath;

            this.ResolutionRatio = GetResolutionRatio(inter);
        }
        /// <summary>
        /// Leaves Status at the enum's default and FirstFileFullName null until WriteCallSnapshot
        /// assigns it.
        /// </summary>
        public BaseRecord(DateTime startDate, Components.Intercom inter)
        {
            this.Source = inter;
            this.BeginDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, startDate.Second);

            this.ResolutionRatio = GetResolutionRatio(inter);
        }
        /// <summary>
        /// Only the three listed camera models take the ratio from the current profile's
        /// resolution, e.g. 1920 by 1080 gives about 1.78. Any other model, a missing camera or
        /// model, or an empty resolution falls back to 1.39.
        /// </summary>
        private float GetResolutionRatio(Components.Intercom inter)
        {
            float ratio = defaultResolutionRatio;
            if (inter != null && inter.Camera != null && inter.Camera.CamModel != null)
            {
                BSeriesProfile profile = inter.Camera.Profiles.Current as BSeriesProfile;
                if (profile != null && !profile.ProfileOptions.Resolution.IsEmpty)
                {
                    switch (inter.Camera.CamModel)
                    {
                        case "DS05M(P)":
                        case "DS06":
                        case "S06P":
                            ratio = (float)profile.ProfileOptions.ResolutionWidth / (float)profile.ProfileOptions.ResolutionHeight;
                            break;
                        default:
                            ratio = defaultResolutionRatio;
                            break;
                    }
                }
            }

            return ratio;
        }

        /// <summary>
        /// Status is set first, which notifies and detaches the source and makes WriteSnapshot
        /// ignore later writes. Missing files are skipped, and the record's directory is left in
        /// place.
        /// </summary>
        public virtual void DeleteFromArchive()
        {
            this.Status = RecordStatus.Deleted;

            foreach (string file in this.ChildFilePaths)
            {
                if (File.Exists(file))
                    File.Delete(file);
            }
            if (File.Exists(this.FirstFileFullName))
                File.Delete(this.FirstFileFullName);
        }
        /// <summary>
        /// Sum of the byte lengths of the child files and the snapshot file that currently exist;
        /// missing files count as zero.
        /// </summary>
        public virtual long GetSizeInArchive()
        {
            long size = 0;

            foreach (string file in ChildFilePaths)
            {
                if (File.Exists(file))
                {
                    FileInfo fInfo = new FileInfo(file);
                    size += fInfo.Length;
                }
            }
            if (File.Exists(this.FirstFileFullName))
            {
                FileInfo fInfo = new FileInfo(this.FirstFileFullName);
                size += fInfo.Length;
            }
            return size;
        }
        /// <summary>
        /// The colon removal is applied only to the time-and-attribute part, because the directory
        /// part may legitimately contain a drive colon. No extension is appended. Because the name
        /// depends on Attribute, changing it later makes this differ from FirstFileFullName, which
        /// WriteMetadata then renames to.
        /// </summary>
        public virtual string GetFirstFileName()
        {
            string dir = GetRecordDirectory();

            string time = ArchiveRecordManager.GetTimeString(BeginDate);

            return dir + (time + delimiterString + AttributesToString()).Replace(":", "");
        }
        /// <summary>
        /// Child names combine the current time and the begin time, so two children created within
        /// the same time-string resolution get the same name.
        /// </summary>
        public virtual string GetNextChildFileName()
        {
            string dir = GetRecordDirectory();

            string time = ArchiveRecordManager.GetTimeString(BeginDate);
            string secTime = ArchiveRecordManager.GetTimeString(DateTime.Now);

            return dir + secTime + delimiterString + "(" + time + ")";
        }
        /// <summary>
        /// Builds archive root, date folder, then source name, with a trailing separator so callers
        /// can append a file name by plain concatenation. It creates the folder as a side effect
        /// and requires Source and its Settings to be set.
        /// </summary>
        public virtual string GetRecordDirectory()
        {
            string date = ArchiveRecordManager.GetDateString(BeginDate);
            string path = Path.Combine(MainSettingsForm.Instance.AppSettings.CallLogArchivePath, date, Source.Settings.Name) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }

        /// <summary>
        /// Inverse of AttributesFromString; None and any other value map to an empty suffix.
        /// </summary>
        protected string AttributesToString()
        {
            switch (Attribute)
            {
                case RecordAttributes.AnsweredCall:
                    return "a";
                case RecordAttributes.MissedCall:
                    return "m";
                case RecordAttributes.ByUser:
                    return "u";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Any unrecognised text, including an empty suffix, yields None.
        /// </summary>
        protected void AttributesFromString(string attrStr)
        {
            switch (attrStr)
            {
                case "a":
                    Attribute = RecordAttributes.AnsweredCall;
                    break;
                case "m":
                    Attribute = RecordAttributes.MissedCall;
                    break;
                case "u":
                    Attribute = RecordAttributes.ByUser;
                    break;
                default:
                    Attribute = RecordAttributes.None;
                    break;
            }
        }

        /// <summary>
        /// The name is recomputed from BeginDate and Attribute, so Attribute should be set
        /// beforehand for the suffix to appear.
        /// </summary>
        public virtual void WriteCallSnapshot(Bitmap snapshot)
        {
            this.FirstFileFullName = this.GetFirstFileName();
            WriteSnapshot(snapshot, this.FirstFileFullName);
        }
        /// <summary>
        /// The image is encoded to JPEG in memory first so the exact byte count is known for
        /// EnsureFreeBytes before the disk is touched. An existing file is overwritten. A Deleted
        /// record, a null bitmap or an empty name return without writing. Any failure, including
        /// the disk-space exception thrown here, is rethrown wrapped with the source address.
        /// </summary>
        protected void WriteSnapshot(Bitmap snapshot, string fileName)
        {
            if (this.Status == RecordStatus.Deleted || snapshot == null || String.IsNullOrEmpty(fileName))
                return;

            try
            {
                MemoryStream contiguousnessMemoryStream = new MemoryStream();
                snapshot.Save(contiguousnessMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);

                if (!ArchiveRecordManager.EnsureFreeBytes(contiguousnessMemoryStream.Length))
                {
                    contiguousnessMemoryStream.Close();
                    contiguousnessMemoryStream.Dispose();

                    throw new Exception(ErrorMessages.BRecNotEnoughDiskSpace);
                }

                using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    contiguousnessMemoryStream.WriteTo(fileStream);
                    contiguousnessMemoryStream.Close();
                    fileStream.Close();

                    contiguousnessMemoryStream.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ErrorMessages.BRecWriteSnapshotError, Source.Settings.IPorURL), ex);
            }
        }

        /// <summary>
        /// The camera model is read from the JPEG metadata that WriteMetadata stores, defaulting to
        /// DS03M. For the three listed models ResolutionRatio is updated from the actual image.
        /// When a size is given, width and height are scaled independently, so the result has the
        /// requested size rather than the original aspect. For example, 640 by 480 scaled to 139 by
        /// 100 uses factors 139/640 and 100/480. Errors are published and give null.
        /// </summary>
        public virtual Bitmap GetCallSnapshot(Size? size = null)
        {
            Bitmap snapshot;

            try
            {
                if (string.IsNullOrEmpty(FirstFileFullName))
                    return null;
                if (!File.Exists(FirstFileFullName))
                    return null;

                string camModel = "";

                using (FileStream fstream = new FileStream(
                    FirstFileFullName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(
                        fstream,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.None);

                    BitmapMetadata metadata = (BitmapMetadata)decoder.Frames[0].Metadata;

                    // if no model in metadata, assume the default model
                    if (metadata.CameraModel != null)
                        camModel = metadata.CameraModel;
                    else
                        camModel = "DS03M";
                    fstream.Close();
                }

                // GDI+ keeps the file open while a bitmap loaded by path lives; the scaled branch
                // disposes it, the unscaled branch hands it to the caller.
                snapshot = new Bitmap(FirstFileFullName);

                // resolution ratio for getting widht by height and transform
                switch (camModel)
                {
                    case "DS05M(P)":
                    case "DS06":
                    case "S06P":
                        this.ResolutionRatio = (float)snapshot.Width / (float)snapshot.Height;
                        break;
                }

                if (size.HasValue)
                {
                    double fitFactor = (double)size.Value.Width / (double)snapshot.Width;
                    double fitFactor2 = (double)size.Value.Height / (double)snapshot.Height;

                    Size fitSize = new Size((int)(snapshot.Width * fitFactor), (int)(snapshot.Height * fitFactor2));

                    Bitmap fitSnapshot = new Bitmap(snapshot, fitSize);
                    snapshot.Dispose();

                    return fitSnapshot;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.BRecGetCallSnapshotError, this.FirstFileFullName), ex));
                return null;
            }

            return snapshot;
        }
        /// <summary>
        /// The cached thumbnail is reused unless it is missing or disposed. In either case it is
        /// reloaded at thumbnailSize from the snapshot file.
        /// </summary>
        public virtual Bitmap GetThumbnail()
        {
            // A disposed bitmap reads as DontCare under .NET; Mono's libgdiplus throws instead.
            var format = System.Drawing.Imaging.PixelFormat.DontCare;
            try { if (this.Thumbnail != null) format = this.Thumbnail.PixelFormat; } catch (ArgumentException) { }
            if (format == System.Drawing.Imaging.PixelFormat.DontCare)
            {
                Thumbnail = GetCallSnapshot(thumbnailSize);
                HasThumbnail = Thumbnail != null;
                if (HasThumbnail)
                    OnThumbnailUpdated();

                return this.Thumbnail;
            }

            return this.Thumbnail;
        }
        /// <summary>
        /// Two records are equal when begin time, end time and source match. Because EndDate reads
        /// child files from disk, any exception there makes the result false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (!(obj is BaseRecord))
                return false;

            try
            {
                BaseRecord record = obj as BaseRecord;

                return (this.BeginDate == record.BeginDate &&
                        this.EndDate == record.EndDate &&
                        this.Source == record.Source);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Re-encodes the snapshot JPEG with application, manufacturer, camera model and attribute
        /// comment, saving it under the current GetFirstFileName. When old and new names coincide,
        /// the file is first moved aside, e.g. name.jpg to name_tmp.jpg, because it cannot be
        /// decoded and overwritten at once. Missing or empty names and a missing file return
        /// without change.
        /// </summary>
        public virtual void WriteMetadata()
        {
            string fileName = FirstFileFullName;
            string newFileName = GetFirstFileName();

            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(newFileName))
                return;
            if (!File.Exists(fileName))
                return;

            if (fileName == newFileName)
            {
                // Создаем tmp файл если новое и старое имя совпадают

                string dir = Path.GetDirectoryName(fileName);
                string name = Path.GetFileNameWithoutExtension(fileName);
                string ext = Path.GetExtension(fileName);

                String tmpFile = Path.Combine(dir, name + "_tmp" + ext);
                File.Move(fileName, tmpFile);

                // И использование его как входящего для новой интерпретации нового jpeg'а.
                fileName = tmpFile;
            }

            FileStream fileStreamIn = null;
            FileStream fileStreamOut = null;
            bool written = false;
            try
            {
                fileStreamIn = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

                BitmapDecoder decoder = BitmapDecoder.Create(
                    fileStreamIn,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.None);

                BitmapFrame frame = BitmapFrame.Create(decoder.Frames[0]);

                fileStreamOut = new FileStream(newFileName, FileMode.Create);
                JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
                jpgEncoder.Frames.Add(frame);

                BitmapMetadata metadata = (BitmapMetadata)frame.Metadata;

                // Создаем .metadata
                metadata.ApplicationName = "Peldatro Intercom";
                metadata.CameraManufacturer = "Peldatro";
                // The stored model is what GetCallSnapshot later reads to choose its ratio.
                metadata.CameraModel = Source == null ? "undefined" : (Source.Camera == null ? "undefined" : Source.Camera.CamModel);

                // For None no comment is written.
                switch (Attribute)
                {
                    case RecordAttributes.AnsweredCall:
                        metadata.Comment = Messages.AnsweredCall;
                        break;
                    case RecordAttributes.MissedCall:
                        metadata.Comment = Messages.MissedCall;
                        break;
                    case RecordAttributes.ByUser:
                        metadata.Comment = (this is SnapshotRecord) ? Messages.UserSnapshot : Messages.UserVideo;
                        break;
                }
                jpgEncoder.Save(fileStreamOut);
                written = true;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.BRecWriteRecordMetadataError, this.ToString()) + " " + String.Format(ErrorMessages.BRecSetJpegMetadataError, newFileName), ex));

                // If encoding fails, the streams are closed first so neither file is locked. Then
                // the partial output is removed and the input is simply renamed to the new name.
                try
                {
                    CloseStreams(fileStreamIn, fileStreamOut);
                    File.Delete(newFileName);
                    File.Move(fileName, newFileName); // пробуем хотя бы переименовывание в корректное
                    written = true;
                }
                catch (Exception exx)
                {
                    ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.BRecWriteRecordMetadataError, this.ToString()) + " " + String.Format(ErrorMessages.BRecRenameFileError, fileName, newFileName), exx));
                }
            }
            finally
            {
                // The input, whether the temporary copy or the old-named file, is deleted here
                // only once the new file has been written or renamed into place.
                // FirstFileFullName takes the new name then, otherwise it keeps the input file.
                CloseStreams(fileStreamIn, fileStreamOut);
                if (written && File.Exists(fileName))
                    File.Delete(fileName); // Удаляем использованного входящим tmp файла

                this.FirstFileFullName = written ? newFileName : fileName;
            }
        }
        /// <summary>
        /// Setting the parameters to null affects only these local copies, so the finally block in
        /// WriteMetadata may close the same streams a second time. FileStream tolerates being
        /// closed again.
        /// </summary>
        private void CloseStreams(FileStream inStream, FileStream outStream)
        {
            try
            {
                if (inStream != null)
                {
                    inStream.Close();
                    inStream.Dispose();
                    inStream = null;
                }
                if (outStream != null)
                {
                    outStream.Close();
                    outStream.Dispose();
                    outStream = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.BRecCloseStreamsError, ToString()), ex));
            }
        }

        /// <summary>
        /// Returns null when the snapshot file is gone, letting callers drop stale records.
        /// </summary>
        public virtual BaseRecord Validate()
        {
            if (!File.Exists(FirstFileFullName))
                return null;

            return this;
        }

        /// <summary>
        /// Attribute text, begin date in the application culture and source name; this text appears
        /// in the error messages published elsewhere in this class.
        /// </summary>
        public override string ToString()
        {
            string recordAttributes = "";
            switch (Attribute)
            {
                case RecordAttributes.AnsweredCall:
                    recordAttributes = Messages.AnsweredCall;
                    break;
                case RecordAttributes.MissedCall:
                    recordAttributes = Messages.MissedCall;
                    break;
                case RecordAttributes.ByUser:
                    recordAttributes = (this is SnapshotRecord) ? Messages.UserSnapshot : Messages.UserVideo;
                    break;
            }

            String intercomName = "(undefined source)";

            if (Source != null && Source.Settings != null)
                intercomName = Source.Settings.Name;

            return recordAttributes + " " + BeginDate.ToString(Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture) + " - " + intercomName;
        }

        /// <summary>
        /// The calling thread's culture and UI culture are switched to the application culture
        /// before handlers run. The change stays on that thread afterwards.
        /// </summary>
        private void OnRecordStatusChanged()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture
            = System.Threading.Thread.CurrentThread.CurrentCulture
            = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            if (StatusChanged != null)
            {
                foreach (RecordStatusChangedHandler handler in StatusChanged.GetInvocationList())
                {
                    try
                    {
                        handler.Invoke(this);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(
                            String.Format(ErrorMessages.BRecStatusChangedHandlerError, this.ToString(), this.Status),
                            ex));
                    }
                }
            }
        }
        /// <summary>
        /// Failures are published with the status-changed error message, since no separate
        /// thumbnail message is used.
        /// </summary>
        private void OnThumbnailUpdated()
        {
            if (ThumbnailUpdated != null)
            {
                foreach (EventHandler handler in ThumbnailUpdated.GetInvocationList())
                {
                    try
                    {
                        handler.Invoke(this, EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(
                            String.Format(ErrorMessages.BRecStatusChangedHandlerError, this.ToString(), this.Status),
                            ex));
                    }
                }
            }
        }
    }
}
