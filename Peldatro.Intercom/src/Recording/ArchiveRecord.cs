using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Settings;

namespace Peldatro.Intercom.Recording
{
    /// <summary>
    /// One recording file parsed from its name: HHmmss_a/m/u marks a call (the parent), while
    /// Id_ParentId_Index names belong to a parent's follow-on files.
    /// </summary>
    internal class ArchiveRecord
    {
        public string FilePath { get; private set; }
        public Int32 Id { get; private set; }
        public Int32 ParentId { get; private set; }
        public Int32 Index { get; private set; }
        public RecordAttributes Attribute { get; private set; }

        public ArchiveRecord(string filePath)
        {
            FilePath = filePath;
            Attribute = RecordAttributes.None;

            string fileNameWOExt = Path.GetFileNameWithoutExtension(filePath);

            // Splitting on underscore and both parentheses with empty parts removed lets
            // "124102_1(2)" and "124102_1_2" parse alike.
            string[] bufs = fileNameWOExt.Split(new string[] { "_", "(", ")" }, StringSplitOptions.RemoveEmptyEntries);

            if (bufs.Length == 0)
                throw new ArchiveRecordParseException(filePath, "bufs.Count == 0");

            // Если мы оказались здесь, значит имя файла записи (без расширения файла) НЕ является пустой строкой,
            // можно проверять, не является ли она первой частью имени файла привязанной записи - 124102_a - ИЛИ
            // первой частью имени файла записи в принципе - 124102_1.avi
            Int32 result;
            // A call file's Id is its start time as HHmmss digits, later split into hours, minutes
            // and seconds.
            if (Int32.TryParse(bufs[0], out result))
                Id = result;
            else
                throw new ArchiveRecordParseException(filePath, "Id");

            if (bufs.Length > 1)
            {
                // Имеем 2 ситуации
                // 1) Если это запись вызова, то bufs[1] может быть a, m, u
                // 2) Иначе bufs[1] - это ParentId; если он не разбирается, то файл не является записью

                switch (bufs[1])
                {   
                    // Only these three letters set an attribute; any other non-numeric second part
                    // makes the file unparsable.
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
                        if (Int32.TryParse(bufs[1], out result))
                            ParentId = result;
                        else
                            throw new ArchiveRecordParseException(filePath, "ParentId");
                        break;
                }
            }

            // A third part is the order of a child file within its parent; Index stays 0 when
            // absent.
            if (bufs.Length > 2)
            {
                if (Int32.TryParse(bufs[2], out result))
                    Index = result;
                else
                    throw new ArchiveRecordParseException(filePath, "Index");
            }
        }

        public override string ToString()
        {
            return Path.GetFileName(FilePath) + " Attr=" + Attribute.ToString() + " Id=" + Id.ToString() +
                " ParentId=" + ParentId.ToString() + " Index=" + Index.ToString();
        }

        /// <summary>
        /// Consumes aRecords: each call file with an attribute becomes one record, together with
        /// all files whose ParentId equals its Id; files with no matching parent are dropped.
        /// </summary>
        public static List<BaseRecord> MatchRecords(List<ArchiveRecord> aRecords, DateTime curDate, string interName)
        {
            try
            {
                // Здесь мы решаем, образовывать из файла запись или нет

                List<BaseRecord> records = new List<BaseRecord>();

                //1.1. Просмотрим все записи, и сразу же удалим все отыскиваемые имена
                while (aRecords.Count > 0)
                {
                    ArchiveRecord parent = null;
                    for (int i = 0; i < aRecords.Count; i++)
                    {
                        if (aRecords[i].Attribute != RecordAttributes.None)
                        {
                            parent = aRecords[i];
                            // Removing the parent and then breaking keeps the list walk valid
                            // after the change.
                            aRecords.Remove(parent);
                            break;
                        }
                    }

                    // 1.2. Дальше просмотрим оставшиеся записи и удалим сразу же те, ParentId которых совпадает с Id родителя
                    // Если родительская запись отсутствует, то выходим из цикла
                    if (parent == null)
                        break;

                    List<ArchiveRecord> childs = new List<ArchiveRecord>();

                    for (int i = 0; i < aRecords.Count; i++)
                    {
                        // Files without a second numeric part have ParentId 0, so they attach to a
                        // parent only if its Id is 0 (midnight).
                        if (aRecords[i].ParentId == parent.Id)
                        {
                            ArchiveRecord child = aRecords[i];
                            aRecords.Remove(child);
                            childs.Add(child);
                            // После удаления элемента индекс нужно вернуть назад,
                            // чтобы не пропустить следующий
                            i--;
                        }
                    }

                    List<string> names = new List<string>(childs.Count);
                    // The record is a video if the parent or any child has an .avi extension,
                    // otherwise a snapshot.
                    bool isVideoRecord = Path.GetExtension(parent.FilePath).ToUpper() == ".AVI";
                    if (childs.Count > 0)
                    {
                        // Отсортируем дочерние записи - начнем вывод от меньшего индекса к большему
                        childs.Sort(new ArchiveRecordIndexComparer());

                        foreach (ArchiveRecord child in childs)
                        {
                            names.Add(child.FilePath);
                            if (Path.GetExtension(child.FilePath).ToUpper() == ".AVI")
                                isVideoRecord = true;
                        }
                    }

                    // Example: Id 124102 gives hh 12, mm 41, ss 2; an Id whose parts exceed
                    // 23/59/59 makes the DateTime constructor throw.
                    Int32 hh = (Int32)Math.Floor(parent.Id / 10000.0);
                    Int32 mm = (Int32)Math.Floor((parent.Id - hh * 10000) / 100.0);
                    Int32 ss = parent.Id % 100;

                    DateTime dt = new DateTime(curDate.Year, curDate.Month, curDate.Day, hh, mm, ss);

                    Components.Intercom inter = IntercomManager.Instance.GetByName(interName);
                    
                    // Если такая панель отсутствует - создадим заглушку
                    if (inter == null)
                        inter = new Components.Intercom(new IntercomSettings(-1) { Name = interName });

                    if (isVideoRecord)
                        records.Add(new VideoRecord(dt, inter, parent.FilePath, parent.Attribute, names));
                    else
                        records.Add(new SnapshotRecord(dt, inter, parent.FilePath, parent.Attribute, names));
                }

                return records;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.ArchiveRecordMatchRecordsError, ex);
            }
        }
    }

    /// <summary>
    /// Orders children by ascending Index so their files are listed in recording order.
    /// </summary>
    internal class ArchiveRecordIndexComparer : IComparer<ArchiveRecord>
    {
        public int Compare(ArchiveRecord x, ArchiveRecord y)
        {
            if (x.Index == y.Index)
                return 0;
            if (x.Index > y.Index)
                return 1;
            return -1;
        }
    }
}
