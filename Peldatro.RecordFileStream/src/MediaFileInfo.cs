using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;

using Peldatro.RecordFileStream;

using System.Data;
using System.Reflection;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Класс представляет собой описание записанного видеофайла.
    /// </summary>
    public class RecordFileInfo : IEquatable<RecordFileInfo>
    {
        /// <summary>
        /// Тип записи.
        /// </summary>
        public RecordType RecordType { get; }

        /// <summary>
        /// Полный путь к файлу.
        /// </summary>
        public string Name { get; } = "";

        /// <summary>
        /// Время начала записи.
        /// </summary>
        public DateTime Timetag { get; } = DateTime.MinValue;

        /// <summary>
        /// Время окончания записи.
        /// </summary>
        public DateTime CloseTimetag { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RecordFileInfo"/>.
        /// </summary>
        /// <param name="name">Полный путь к файлу.</param>
        /// <param name="timetag">Время начала записи.</param>
        /// <param name="closeTimetag">Время окончания записи.</param>
        /// <param name="recordType">Тип записи.</param>
        public RecordFileInfo(string name, DateTime timetag, DateTime closeTimetag, RecordType recordType = RecordType.Permanent)
        {
            Name = name;
            Timetag = timetag;
            CloseTimetag = closeTimetag;

            RecordType = recordType;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RecordFileInfo"/>.
        /// </summary>
        /// <param name="dataRow">Строка, содержащая время начала, окончания записи и полный путь к файлу.</param>
        public RecordFileInfo(DataRow dataRow)
        {
            // A missing or DBNull column becomes an empty string here, so Path.Combine always
            // receives two non-null strings.
            this.Name = Path.Combine(ConvertColumnValueToString(dataRow, "destination"),
                ConvertColumnValueToString(dataRow, "filename"));
            this.Timetag = ConvertColumnValueToDateTime(dataRow, "timetag");
            this.CloseTimetag = ConvertColumnValueToDateTime(dataRow, "close_timetag");

            var motionDetectionValue = ConvertColumnValueToString(dataRow, "motiondetection");
            // RecordType is set only when the text parses as an integer that is a defined enum
            // value. Any other value leaves the auto-property at its default value, not the OSD
            // default of the other constructor.
            if (!string.IsNullOrWhiteSpace(motionDetectionValue) && int.TryParse(motionDetectionValue, out int motionDetection) && 
                Enum.IsDefined(typeof(RecordType), motionDetection) && 
                Enum.TryParse(motionDetectionValue, out RecordType recordType))
            {
                this.RecordType = recordType;
            }
        }

#region Протейшие утилиты

        protected static DateTime ConvertColumnValueToDateTime(DataRow row, string columnName)
        {
            // An absent column and a DBNull value are treated alike: the caller gets
            // DateTime.MinValue. Elsewhere, MinValue in CloseTimetag means that no close time is
            // set.
            if (row.Table.Columns.Contains(columnName) && (row[columnName] != DBNull.Value))
            {
                return Convert.ToDateTime(row[columnName]);
            }

            return DateTime.MinValue;
        }

        protected static string ConvertColumnValueToString(DataRow row, string columnName)
        {
            if (row.Table.Columns.Contains(columnName) && (row[columnName] != DBNull.Value))
            {
                return Convert.ToString(row[columnName]);
            }

            return "";
        }
#endregion

#region IEquatable

        public static bool operator ==(RecordFileInfo left, RecordFileInfo right)
        {
            // When either side is null, object.Equals gives true only if both are null, so no
            // member of a null reference is touched.
            if (object.Equals(left, null) || object.Equals(right, null))
            {
                return object.Equals(left, right);
            }

            // Equality takes in CloseTimetag, which is settable. An instance whose close time
            // changes while stored in a hash set or dictionary keys no longer matches its old
            // hash.
            return (left.Name == right.Name) &&
                (left.Timetag == right.Timetag) &&
                (left.CloseTimetag == right.CloseTimetag) &&
                (left.RecordType == right.RecordType);
        }

        public static bool operator !=(RecordFileInfo left, RecordFileInfo right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // The same four fields as the == operator are combined, so equal objects produce equal
            // hashes.
            return (Name?.GetHashCode() ?? 0) ^ Timetag.GetHashCode() ^ CloseTimetag.GetHashCode() ^ RecordType.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is RecordFileInfo)
            {
                return this == (RecordFileInfo)obj;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public bool Equals(RecordFileInfo other)
        {
            return this == other;
        }
#endregion

        public override string ToString()
        {
            return $"Name={Name}" +
                $", Timetag={Timetag.ToString("yyyy-MM-dd HH:mm:ss")}" +
                $", CloseTimetag={CloseTimetag.ToString("yyyy-MM-dd HH:mm:ss")}" +
                $", RecordType={RecordType}";
        }
    }

    /// <summary>
    /// Класс представляет собой набор описаний видеофайлов.
    /// </summary>
    public class RecordFileList: ICloneable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger
           (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Orders by start time only. Null sorts before any instance, and files with the same
        /// Timetag keep no guaranteed order, because List.Sort is not stable.
        /// </summary>
        private class FileRowComparerASC : IComparer<RecordFileInfo>
        {
            public int Compare(RecordFileInfo x, RecordFileInfo y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    if (y == null)
                    {
                        return 1;
                    }
                    return DateTime.Compare(x.Timetag, y.Timetag);
                }
            }
        }

        /// <summary>
        /// Reverses the order of the start-time comparison, but nulls still sort first, as in the
        /// ascending comparer.
        /// </summary>
        private class FileRowComparerDSC : IComparer<RecordFileInfo>
        {
            public int Compare(RecordFileInfo x, RecordFileInfo y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    if (y == null)
                    {
                        return 1;
                    }
                    return DateTime.Compare(y.Timetag, x.Timetag);
                }
            }
        }

        protected readonly List<RecordFileInfo> files = new List<RecordFileInfo>();
        protected IComparer<RecordFileInfo> comparer = new FileRowComparerASC();

        /// <summary>
        /// Свойство возвращает количество записанных файлов
        /// </summary>
        public int Count => files?.Count ?? 0;

        /// <summary>
        /// Возвращает список описаний файлов видеозаписи
        /// </summary>
        public IEnumerable<RecordFileInfo> RecordFiles
        {
            get
            {
                return files;
            }
        }

        /// <summary>
        /// Возвращает список временных отметок создания файлов для формирования индекса. Результат предварительно сортируется
        /// </summary>
        public IEnumerable<DateTime> FileTimes
        {
            get
            {
                // Sorted ascending here whatever the list order, so callers get increasing times
                // even when IsSortFilesDescending is set.
                return files.Select(f => f.Timetag).OrderBy(t => t);
            }
        }

        /// <summary>
        /// Свойство задает режим получения списка файлов - в порядке возрастания списка времен или в порядке убывания.
        /// </summary>
        private bool isSortFilesDescending;
        public bool IsSortFilesDescending
        {
            get
            {
                return this.isSortFilesDescending;
            }

            set
            {
                this.isSortFilesDescending = value;
                // Only the comparer is replaced; the current list is not re-sorted until the next
                // Add or Fill.
                this.comparer = this.isSortFilesDescending ? 
                    (IComparer<RecordFileInfo>)new FileRowComparerDSC() : new FileRowComparerASC();
            }
        }

        /// <summary>
        /// Нижняя граница архива
        /// </summary>
        public DateTime LowTimeBound
        { get { return Count == 0 ? DateTime.MinValue : files.Min(f => f.Timetag); } }

        /// <summary>
        /// Верхняя граница архива
        /// </summary>
        public DateTime HighTimeBound
        { get { return Count == 0 ? DateTime.MinValue : files.Max(f => f.Timetag); } }

#region Инициализация

        /// <summary>
        /// Инициализирует новый экземпляр класса RecordFileList.
        /// </summary>
        public RecordFileList() 
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса RecordFileList.
        /// </summary>
        /// <param name="table">Таблица из БД со списком файлов</param>
        public RecordFileList(DataTable table)
        {
            this.Fill(table);
        }

        /// <summary>
        /// Добавляет новые результаты из БД в объект
        /// </summary>
        /// <param name="table">Таблица из БД со списком файлов</param>
        public void Add(DataTable table)
        {
            if (table != null)
            {
                Add(table.Rows.Cast<DataRow>().Select(row => new RecordFileInfo(row)));
            }
        }

        /// <summary>
        /// Добавляет новые результаты файловой системы в объект
        /// </summary>
        /// <param name="addedFiles">Перечисление описаний файлов видеозаписи</param>
        public void Add(IEnumerable<RecordFileInfo> addedFiles)
        {
            if (addedFiles != null)
            {
                foreach (RecordFileInfo f in addedFiles)
                {
                    // Files are matched by Name alone. A known file only gets its CloseTimetag
                    // updated; its start time and record type stay as first seen.
                    RecordFileInfo currentFile = files.Find(i => i.Name == f.Name);
                    if (currentFile == null)
                    {
                        files.Add(f);

                        OnFileDescriptionAdd(f);
                    }
                    else if (currentFile.CloseTimetag != f.CloseTimetag)
                    {
                        currentFile.CloseTimetag = f.CloseTimetag;
                        OnFileDescriptionUpdate(f);
                    }
                }

                // The list is sorted once after the whole batch, so the add and update handlers
                // run while the list is still unsorted.
                files.Sort(comparer);
            }
        }

        /// <summary>
        /// Заполняет объект данными из БД
        /// </summary>
        /// <param name="table">Таблица из БД со списком файлов</param>
        public void Fill(DataTable table)
        {
            // Clear runs even when the table is null, so Fill(null) leaves an empty list.
            Clear();
            
            if (table != null)
            {
                Fill(table.Rows.Cast<DataRow>().Select(row => new RecordFileInfo(row)));
            }
        }

        /// <summary>
        /// Заполняет объект переданными описаниями файлов
        /// </summary>
        /// <param name="addedFiles">Перечисление описаний файлов видеозаписи</param>
        public void Fill(IEnumerable<RecordFileInfo> addedFiles)
        {
            // Unlike Add, Fill applies no name check, so duplicate names in the input are kept as
            // separate entries.
            Clear();
            
            if (addedFiles != null)
            {
                foreach (RecordFileInfo f in addedFiles)
                {
                    files.Add(f);

                    OnFileDescriptionAdd(f);
                }

                files.Sort(comparer);
            }
        }

        /// <summary>
        /// Удаляет файл из списка по имени
        /// </summary>
        /// <param name="fileName"></param>
        public void RemoveFile(string fileName)
        {
            // Removes by exact, case-sensitive Name match.
            files.FindAndRemove(f => f.Name == fileName);
        }

#endregion

        /// <summary>
        /// Метод возвращает список для массива интервалов времени, не превышающих заданные границы для имеющихся видеозаписей. 
        /// Используется для отображения на пользовательском интерфейсе.
        /// </summary>
        /// <param name="outerBound">Внешние границы временного периода</param>
        /// <returns></returns>
        public List<TimeSpanBound> GetTimeSpanBounds(TimeSpanBound outerBound)
        {
            // Walks the files in list order. In ascending order it stops at the first file that
            // starts after the upper bound; in descending order such files are skipped. Each overlapping file is clipped to the
            // bounds: a file from 10:00 to 12:00 with bounds 11:00 to 13:00 gives 11:00 to 12:00.
            List<TimeSpanBound> retVal = new List<TimeSpanBound>();
            foreach (var f in files)
            {
                if (f.Timetag > outerBound.highBound)
                {
                    if (this.isSortFilesDescending)
                    {
                        continue;
                    }
                    break;
                }
                
                // A file that ends exactly at lowBound does not overlap and is skipped.
                if (f.CloseTimetag > outerBound.lowBound)
                {
                    retVal.Add(new TimeSpanBound(
                        DateTime.Compare(f.Timetag, outerBound.lowBound) < 0 ? outerBound.lowBound : f.Timetag,
                        DateTime.Compare(f.CloseTimetag, outerBound.highBound) < 0 ? f.CloseTimetag : outerBound.highBound
                        ));
                }
            }

            return retVal;
        }


        /// <summary>
        /// Метод возвращает полное имя файла, содержащего запись для указанного времени, либо ближайшего к нему
        /// </summary>
        /// <param name="desiredTime">Регистрационная отметка времени</param>
        /// <returns></returns>
        public string GetFullFileNameOnTime(DateTime desiredTime, PositionSeekType seekType, out DateTime registrationTime)
        {
            registrationTime = DateTime.MinValue;
            try
            {
                RecordFileInfo searchElement = null;
                // Candidates farther than one day from the requested time are never chosen as the
                // nearest file.
                TimeSpan dt = new TimeSpan(24, 0, 0); //Начальная разница считается равной собственно дню

                int counter = 0;
                foreach (RecordFileInfo f in this.files)
                {
                    DateTime openTime = f.Timetag;

                    // With TIME_BEFORE, files that start after the requested time are ignored.
                    if (seekType == PositionSeekType.Previous && desiredTime < openTime)
                    {
                        continue;
                    }

                    //Время окончания последней записи в файле. В файлах внутреннего накопителя не устанавливается,
                    DateTime closeTime; //поэтому выбирается максимальное значение

                    if (f.CloseTimetag == DateTime.MinValue)
                    {
                        if (!ReferenceEquals(f, this.files[this.files.Count - 1])) //Если последняя запись, значит время - максимальное возможное
                        {
                            continue;
                        }
                        else
                        {
                            closeTime = DateTime.MaxValue;
                        }
                    }
                    else
                    {
                        closeTime = f.CloseTimetag;
                    }

                    // With TIME_AFTER, files that close before the requested time are ignored.
                    if (seekType == PositionSeekType.After && closeTime < desiredTime)
                    {
                        continue;
                    }

                    // A file whose span covers the requested time wins at once, and the remaining
                    // files are not examined.
                    if (openTime <= desiredTime && desiredTime <= closeTime) //Если время входит во временной отрезок записи
                    {
                        registrationTime = openTime;
                        return f.Name;
                    }

                    // For a file that starts later, the gap is measured to its start. For an
                    // earlier file, the gap is measured from its end, and the closest one is
                    // remembered.
                    if (desiredTime < openTime)
                    {
                        if (TimeSpan.Compare(dt, openTime - desiredTime) == 1)
                        {
                            dt = openTime - desiredTime;
                            searchElement = f;
                        }
                    }
                    else if (closeTime == DateTime.MaxValue)
                    {
                        registrationTime = openTime;
                        return f.Name;
                    }
                    else if (TimeSpan.Compare(dt, desiredTime - closeTime) == 1)
                    {
                        dt = desiredTime - closeTime;
                        searchElement = f;
                    }

                    counter++;
                }

                if (searchElement != null)
                {
                    registrationTime = searchElement.Timetag;
                    return searchElement.Name;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw new FileNameByTimeException(desiredTime, ex);
            }
            // An empty string means no file matched within the search window.
            return string.Empty;
        }

        /// <summary>
        /// Метод выдает полное имя файла в заданном каталоге, содержащее указанный текст в имени
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetFullFileNameOnName(string fileName)
        {
            string result = "";
            foreach (RecordFileInfo f in this.files)
            {
                // An exact, case-insensitive match returns at once. Otherwise the last file whose
                // name contains the text is returned, or an empty string if none does.
                if (f.Name.ToLower() == fileName.ToLower())
                {
                    return f.Name;
                }

                if (f.Name.ToLower().Contains(fileName.ToLower()))
                {
                    result = f.Name;
                }
            }

            return result;
        }

        /// <summary>
        /// Метод выдает полное имя следующего файла - следующего после заданного
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="registrationTime"></param>
        /// <returns></returns>
        public string GetNextFileName(string fileName, out DateTime registrationTime)
        {
            registrationTime = DateTime.MinValue;
            bool isFileFound = false;
            foreach (RecordFileInfo f in this.files)
            {
                // Returns the first entry after the given name that has a different name, so
                // duplicate entries of the same file are skipped. An empty string means the file
                // is absent or last.
                if (isFileFound && f.Name != fileName)
                {
                    registrationTime = f.Timetag;
                    return f.Name;
                }
                
                isFileFound = (f.Name == fileName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Метод дает признак того, что файл с заданным именем закрыт или пишется в настоящий момент.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool IsFileComplete(string fileName)
        {
            RecordFileInfo fileInfo = this.files.Find(f => f.Name == fileName);
            // A file counts as complete once its close time is more than 30 seconds in the past.
            // Unknown names give false. A MinValue close time always counts as complete.
            return fileInfo != null ? ((DateTime.Now - fileInfo.CloseTimetag).TotalSeconds > 30.0) : false;
        }

		/// <summary>
		/// Событие, возникающее при обнаружении в файловом буфере записи нового файла
		/// </summary>
		/// <param name="recordFileInfo">Дополнительный параметр</param>
		public delegate void FileDescriptionAddDelegate(object sender, RecordFileInfo recordFileInfo);

		/// <summary>
		/// Событие возникает при добавлении в список нового описании файла
		/// </summary>
		public event FileDescriptionAddDelegate FileDescriptionAddHandler;

		private void OnFileDescriptionAdd(RecordFileInfo recordFileInfo)
		{
			// The delegate is copied to a local, so an unsubscribe on another thread between the
			// null check and the call cannot cause a null reference.
			var handler = this.FileDescriptionAddHandler;
			if (handler != null)
			{
				try
				{
					// Handler exceptions are published and swallowed, so one failing subscriber
					// does not interrupt adding the rest of the batch.
					handler(this, recordFileInfo);
				}
                catch (ThreadAbortException)
                {
                }
				catch (Exception e)
				{
					ExceptionManager.Publish(e);
				}
			}
		}

		/// <summary>
        /// Событие, возникающее при изменении времени окончания записи уже известного файла
        /// </summary>
        /// <param name="recordFileInfo">Дополнительный параметр</param>
        public delegate void FileDescriptionUpdateDelegate(object sender, RecordFileInfo recordFileInfo);

        /// <summary>
        /// Событие возникает при обновлении описания файла в списке
        /// </summary>
        public event FileDescriptionUpdateDelegate FileDescriptionUpdateHandler;

        private void OnFileDescriptionUpdate(RecordFileInfo recordFileInfo)
        {
            var handler = this.FileDescriptionUpdateHandler;
            if (handler != null)
            {
                try
				{
                    handler(this, recordFileInfo);
				}
                catch (ThreadAbortException)
                {
                }
				catch (Exception e)
				{
					ExceptionManager.Publish(e);
				}
			}
		}


		/// <summary>
		/// Метод очищает список накопленных файлов, задает переменным пустое значение и возвращает объект в исходное состояние
		/// </summary>
		public virtual void Clear()
        {
            this.files.Clear();
        }

        /// <summary>
        /// Метод-реализация интерфейса <see cref="ICloneable"/> для клонирования всех данных из объекта.
        /// </summary>
        public object Clone()
        {
            // The clone gets its own list but shares the same RecordFileInfo objects. Event
            // subscribers and the sort mode are not carried over.
            var clone = new RecordFileList();
            clone.files.AddRange(this.files);
            return clone;
        }
    }
}
