/*
 * Holds a camera recording schedule as one list of ScheduleElement entries per weekday plus an
 * Everyday list, with three flags that decide how many entries a day may hold. PerDay picks that
 * capacity from NSeriesMode and newModel, and the left properties subtract the entries already
 * present to report the remaining room. Helper methods pad the days, copy Everyday or Monday onto
 * the other days, or clear lists, and IsUseEveryday wraps the Monday copy for N-series mode.
 * ToString writes a semicolon-separated text that the string constructor parses back. Clone, ==,
 * Equals and GetHashCode give copy and value semantics over the lists.
 */
using System;
using System.Collections.Generic;

using VideoSource;

namespace Peldatro.Camera
{
    public class CamSchedule : ICloneable
    {
        /// <summary>
        /// Selects the N-series rules. When true, capacities are 1 or 5, Everyday entries count
        /// against every day, and IsUseEveryday takes effect. When false, capacities are 2 or 10.
        /// </summary>
        private bool nSeriesMode;
        private bool enabled;
        /// <summary>
        /// только для серии N
        /// - если <see cref="NSeriesMode">NSeriesMode</see> = false, то будет игнорироваться;
        /// - если <see cref="NSeriesMode">NSeriesMode</see> = true, то true - в сутки 5 записей, false - 1 запись.
        /// </summary>
        private bool newModel;

        /// <summary>
        /// если true, то работает серия N (в сутки 1 или 5 записей (в зависимости от свойства <see cref="NewModel">NewModel</see>)
        /// если false, то как обычно работают Compact, Compact2, (в сутки 10 или 2 записей)
        /// </summary>
        public bool NSeriesMode
        {
            get { return nSeriesMode; }
            set { nSeriesMode = value; }
        }
        
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// только для серии N
        /// - если <see cref="NSeriesMode">NSeriesMode</see> = false, то будет игнорироваться;
        /// - если <see cref="NSeriesMode">NSeriesMode</see> = true, то true - в сутки 5 записей, false - 1 запись.
        /// </summary>
        public bool NewModel
        {
            get { return newModel; }
            set { newModel = value; }
        }
        
        /// <summary>
        /// Сколько записей в сутки
        /// </summary>
        public int PerDay
        {
            // Example: NSeriesMode false with newModel true returns MAX_IN_DAY_NEW_MODEL, 10.
            // NSeriesMode true with newModel false returns MAX_IN_DAY_N_SERIES1, 1.
            get
            {
                if (NSeriesMode)
                {
                    if (newModel)
                        return MAX_IN_DAY_N_SERIES2;
                    return MAX_IN_DAY_N_SERIES1;
                }
                else
                {
                    if (newModel)
                        return MAX_IN_DAY_NEW_MODEL;
                    return MAX_IN_DAY_OLD_MODEL;
                }
            }
        }
        
        /// <summary>
        /// Использовать для всех дней равнозначные дни
        /// </summary>
        public bool IsUseEveryday
        {
            // Outside N-series mode this always reads false, whatever the lists hold. In N-series
            // mode it reads true when Tuesday through Sunday match Monday entry for entry,
            // including when all seven are empty.
            get
            {
                if (nSeriesMode)
                {
                    // если присутствует везде одинаковые понедельники вернуть true, иначе false;
                    if (CheckAllWithMonday())
                        return true;
                    else
                        return false;
                }
                return false;
            }

            // Ignored outside N-series mode. Setting true replaces Tuesday through Sunday with
            // clones of Monday, and setting false empties them, so entries held by those six days
            // are lost either way. Everyday is not touched.
            set
            {
                if (nSeriesMode)
                {
                    if (value)
                    {
                        // все ли дни сгруппировать по понедельнику
                        FillAllDaysByMonday();
                    }
                    else
                    {
                        // отделить все дни от понедельника
                        ClearAllDaysExceptMonday();
                    }
                }
            }
        }
        
        /// <summary>
        /// Проверяет, совпадают ли все дни недели с понедельником.
        /// </summary>
        /// <returns></returns>
        private bool CheckAllWithMonday()
        {
            // Counts are checked first so the indexed loop never reads past the end of a shorter
            // list. Entries are then compared position by position with ScheduleElement's ==
            // operator, so the same entries in a different order count as different. Everyday is
            // not examined.
            if (Monday.Count == Tuesday.Count && Monday.Count == Wednesday.Count && Monday.Count == Thursday.Count
                && Monday.Count == Friday.Count && Monday.Count == Saturday.Count && Monday.Count == Sunday.Count)
            {
                for (int i = 0; i < Monday.Count; i++)
                    if (!(Monday[i] == Tuesday[i] && Monday[i] == Wednesday[i] && Monday[i] == Thursday[i]
                        && Monday[i] == Friday[i] && Monday[i] == Saturday[i] && Monday[i] == Sunday[i]))
                        return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Свободных ячеек записей для Понедельника.
        /// </summary>
        public int leftMonday
        {
            // In N-series mode the Everyday entries take room on every day, so they are subtracted
            // as well. Example: N-series with newModel gives PerDay 5, and with 2 Everyday and 1
            // Monday entries this returns 2. The result is not clamped, so an over-full day gives
            // a negative number. The other six left properties use the same formula for their own
            // day.
            get
            {
                if (!NSeriesMode)
                    return PerDay - Monday.Count;
                else
                    return (PerDay - Everyday.Count) - Monday.Count;
            }
        }

        public int leftTuesday
        {
            get
            {
                if (!NSeriesMode)
                    return PerDay - Tuesday.Count;
                else
                    return (PerDay - Everyday.Count) - Tuesday.Count;
            }
        }

        public int leftWednesday
        {
            get
            {
                if (!NSeriesMode)
                    return PerDay - Wednesday.Count;
                else
                    return (PerDay - Everyday.Count) - Wednesday.Count;
            }
        }

        public int leftThursday
        {
            get
            {
                if (!NSeriesMode)
                    return PerDay - Thursday.Count;
                else
                    return (PerDay - Everyday.Count) - Thursday.Count;
            }
        }

        public int leftFriday
        {
            get
            {
                if (!NSeriesMode)
                    return PerDay - Friday.Count;
                else
                    return (PerDay - Everyday.Count) - Friday.Count;
            }
        }

        public int leftSaturday
        {
            get
            {
                if (!NSeriesMode)
                    return PerDay - Saturday.Count;
                else
                    return (PerDay - Everyday.Count) - Saturday.Count;
            }
        }

        public int leftSunday
        {
            get
            {
                if (!NSeriesMode)
                    return PerDay - Sunday.Count;
                else
                    return (PerDay - Everyday.Count) - Sunday.Count;
            }
        }

        /// <summary>
        /// если это серия N, и свойство <see cref="IsUseEveryday">IsUseEveryday</see>
        /// имеет значение "false", т.е не во всех днях присутствуют равнозначные дни, то свободные ячейки считаются для каждого дня (понедельник, вторник...) -
        /// 1) если не свободна не одна ячейка дня (например понедельника), то вернет 0;
        /// 2) если в понедельнике две записи, а во вторник одна, в среду три, и т.д., и так продожается до недели то вернется наименьшее число свободных ячеек.
        /// Это связано с тем, что если вернуть другие значения, то нельзя будет добавить в какой-нибудь день записи - везде будет ошибка, что нет свободных ячеек.
        /// </summary>
        public int leftEveryday
        {
            // Outside N-series mode, and in N-series mode without newModel, this is PerDay minus
            // Everyday.Count. In N-series mode with newModel it returns the smallest of the seven
            // per-day values, so an Everyday entry is reported as fitting only when every day
            // still has room. Example: per-day values 2, 1, 3, 2, 2, 2, 2 give 1.
            get
            {
                if (!NSeriesMode)
                    return PerDay - Everyday.Count;
                else
                {
                    if (newModel)
                    {
                        int[] left = new int[7];
                        left[0] = leftMonday;
                        left[1] = leftTuesday;
                        left[2] = leftWednesday;
                        left[3] = leftThursday;
                        left[4] = leftFriday;
                        left[5] = leftSaturday;
                        left[6] = leftSunday;
                        // Holds the index of the smallest value. The strict < keeps the first of
                        // equal minima, which leaves the returned value the same.
                        int minimal = 0;
                        for (int i = 0; i < 7; i++)
                            if (left[i] < left[minimal])
                                minimal = i;
                        return left[minimal];
                    }
                    return PerDay - Everyday.Count;
                }
            }
        }

        /// <summary>
        /// Заполняет равнозначными днями, которые находятся в Everyday
        /// </summary>
        public void FillEveryday()
        {
            // заполнить Everyday
            foreach (ScheduleElement sElem in Everyday)
            {
                // Each Everyday entry is appended to all seven day lists. Nothing is cleared first
                // and no capacity is checked, so calling this twice adds every entry twice. Unlike
                // FillAllDaysByMonday, the entry itself is added rather than a Clone of it.
                Monday.Add(sElem);
                Tuesday.Add(sElem);
                Wednesday.Add(sElem);
                Thursday.Add(sElem);
                Friday.Add(sElem);
                Saturday.Add(sElem);
                Sunday.Add(sElem);
            }
        }

        /// <summary>
        /// Заполнить все дни, равнозначно - берет вариант для каждого дня.
        /// </summary>
        public void FillAllDays()
        {
            // Each day's free count is read once into schCount before its loop. Reading leftMonday
            // in the loop condition would shrink by one per Add: with 2 free it would stop after
            // one element. Example: NSeriesMode false, newModel false and an empty Monday add 2
            // placeholders built from DateTime.MinValue twice and false. A zero or negative count
            // adds none.
            int schCount = leftMonday;
            for (int i = 0; i < schCount; i++)
                Monday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

            schCount = leftTuesday;
            for (int i = 0; i < schCount; i++)
                Tuesday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

            schCount = leftWednesday;
            for (int i = 0; i < schCount; i++)
                Wednesday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

            schCount = leftThursday;
            for (int i = 0; i < schCount; i++)
                Thursday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

            schCount = leftFriday;
            for (int i = 0; i < schCount; i++)
                Friday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

            schCount = leftSaturday;
            for (int i = 0; i < schCount; i++)
                Saturday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));

            schCount = leftSunday;
            for (int i = 0; i < schCount; i++)
                Sunday.Add(new ScheduleElement(DateTime.MinValue, DateTime.MinValue, false));
        }

        /// <summary>
        /// Попытаться заполнить все дни, равнозначными днями - берет для каждого дня запись из Монедельника
        /// </summary>
        public void FillAllDaysByMonday()
        {
            // Tuesday through Sunday are emptied first so they end up holding exactly Monday's
            // entries, instead of having Monday's entries appended to what they held. Each day
            // receives its own Clone of each Monday entry. Everyday is left as it is.
            this.ClearAllDaysExceptMonday();
            foreach (ScheduleElement schElem in Monday)
            {
                Tuesday.Add((ScheduleElement)schElem.Clone());
                Wednesday.Add((ScheduleElement)schElem.Clone());
                Thursday.Add((ScheduleElement)schElem.Clone());
                Friday.Add((ScheduleElement)schElem.Clone());
                Saturday.Add((ScheduleElement)schElem.Clone());
                Sunday.Add((ScheduleElement)schElem.Clone());
            }
        }

        /// <summary>
        /// Monday and Everyday keep their entries. Clear calls this and then empties those two
        /// lists.
        /// </summary>
        protected void ClearAllDaysExceptMonday()
        {
            Tuesday.Clear();
            Wednesday.Clear();
            Thursday.Clear();
            Friday.Clear();
            Saturday.Clear();
            Sunday.Clear();
        }

        private const int MAX_IN_DAY_OLD_MODEL = 2;
        private const int MAX_IN_DAY_NEW_MODEL = 10;
        private const int MAX_IN_DAY_N_SERIES1 = 1;
        private const int MAX_IN_DAY_N_SERIES2 = 5;

        /// <summary>
        /// These are public fields, so callers can add to or replace the lists directly, and the
        /// left properties do not limit what is added here. Clone assigns a fresh list to each
        /// field.
        /// </summary>
        public List<ScheduleElement> Monday = new List<ScheduleElement>();
        public List<ScheduleElement> Tuesday = new List<ScheduleElement>();
        public List<ScheduleElement> Wednesday = new List<ScheduleElement>();
        public List<ScheduleElement> Thursday = new List<ScheduleElement>();
        public List<ScheduleElement> Friday = new List<ScheduleElement>();
        public List<ScheduleElement> Saturday = new List<ScheduleElement>();
        public List<ScheduleElement> Sunday = new List<ScheduleElement>();
        /// <summary>
        /// In N-series mode these entries count against each day's capacity. FillEveryday copies
        /// them into the seven day lists.
        /// </summary>
        public List<ScheduleElement> Everyday = new List<ScheduleElement>();

        /// <summary>
        /// Empties all eight lists but leaves NSeriesMode, Enabled and newModel unchanged.
        /// </summary>
        public void Clear()
        {
            ClearAllDaysExceptMonday();
            Monday.Clear();
            Everyday.Clear();
        }

        public CamSchedule()
        {
        }

        /// <summary>
        /// Reads the text that ToString writes: fields separated by ';' in the order NSeriesMode,
        /// Enabled, newModel, then the EV, MO, TU, WE, TH, FR, SA and SU sections. It throws on a
        /// null string, on fewer than eleven sections, or on a flag that Convert.ToBoolean cannot
        /// read as true or false. Example: "false;true;false;EV/;MO/x/;TU/;WE/;TH/;FR/;SA/;SU/;"
        /// sets Enabled and passes only "x" to a Monday element.
        /// </summary>
        public CamSchedule(string serial)
        {
            string[] sections = serial.Split(new char[] { ';' });
            NSeriesMode = Convert.ToBoolean(sections[0]);
            Enabled = Convert.ToBoolean(sections[1]);
            newModel = Convert.ToBoolean(sections[2]);
            // A section is read only if it contains its tag, otherwise that list stays empty.
            // Splitting "EV/a/b/" on '/' gives "EV", "a", "b" and an empty last part. Index 0 is
            // the tag and empty parts are skipped, so only the element texts reach
            // ScheduleElement's string constructor.
            if (sections[3].Contains("EV"))
            {
                string[] subStr = sections[3].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Everyday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
            if (sections[4].Contains("MO"))
            {
                string[] subStr = sections[4].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Monday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
            if (sections[5].Contains("TU"))
            {
                string[] subStr = sections[5].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Tuesday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
            if (sections[6].Contains("WE"))
            {
                string[] subStr = sections[6].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Wednesday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
            if (sections[7].Contains("TH"))
            {
                string[] subStr = sections[7].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Thursday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
            if (sections[8].Contains("FR"))
            {
                string[] subStr = sections[8].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Friday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
            if (sections[9].Contains("SA"))
            {
                string[] subStr = sections[9].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Saturday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
            if (sections[10].Contains("SU"))
            {
                string[] subStr = sections[10].Split(new char[] { '/' });
                if (subStr.Length > 1)
                {
                    for (int i = 1; i < subStr.Length; i++)
                    {
                        if (subStr[i] != "")
                            Sunday.Add(new ScheduleElement(subStr[i]));
                    }
                }
            }
        }
        
        /// <summary>
        /// Static Object.Equals settles the null cases without calling this operator again: both
        /// null gives true, and one null gives false. Only Enabled and the eight lists are
        /// compared, not NSeriesMode or newModel, so schedules that differ only in those flags are
        /// equal.
        /// </summary>
        public static bool operator ==(CamSchedule schedule1, CamSchedule schedule2)
        {
            if (Object.Equals(schedule1, null) || Object.Equals(schedule2, null))
                return Object.Equals(schedule1, schedule2);
            
            if (schedule1.Enabled != schedule2.Enabled)
                return false;
            if (!EqualCheck(schedule1.Everyday, schedule2.Everyday))
                return false;
            if (!EqualCheck(schedule1.Friday, schedule2.Friday))
                return false;
            if (!EqualCheck(schedule1.Monday, schedule2.Monday))
                return false;
            if (!EqualCheck(schedule1.Saturday, schedule2.Saturday))
                return false;
            if (!EqualCheck(schedule1.Sunday, schedule2.Sunday))
                return false;
            if (!EqualCheck(schedule1.Thursday, schedule2.Thursday))
                return false;
            if (!EqualCheck(schedule1.Tuesday, schedule2.Tuesday))
                return false;
            if (!EqualCheck(schedule1.Wednesday, schedule2.Wednesday))
                return false;

            return true;
        }

        /// <summary>
        /// Two lists match when they have the same length and each position matches under
        /// ScheduleElement's != operator. Order matters, so the same entries in another order do
        /// not match.
        /// </summary>
        private static bool EqualCheck(List<ScheduleElement> lst1, List<ScheduleElement> lst2)
        {
            if (lst1.Count != lst2.Count)
                return false;
            for (int i = 0; i < lst1.Count; i++)
                if (lst1[i] != lst2[i])
                    return false;
            return true;
        }
        public static bool operator !=(CamSchedule schedule1, CamSchedule schedule2)
        {
            if (schedule1 == schedule2)
                return false;
            return true;
        }

        /// <summary>
        /// Built only from Enabled and the list lengths, which the == operator also compares, so
        /// equal schedules always get equal hashes. Example: Enabled true with one Everyday and two
        /// Monday entries goes 1, then 1*31+1=32, then 32*31+2=994, before the remaining days are
        /// added. Large values wrap around in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Enabled ? 1 : 0;
            hash = hash * 31 + Everyday.Count;
            hash = hash * 31 + Monday.Count;
            hash = hash * 31 + Tuesday.Count;
            hash = hash * 31 + Wednesday.Count;
            hash = hash * 31 + Thursday.Count;
            hash = hash * 31 + Friday.Count;
            hash = hash * 31 + Saturday.Count;
            hash = hash * 31 + Sunday.Count;
            return hash;
        }

        public override bool Equals(Object obj)
        {
            // obj as CamSchedule is null for a null obj or another type, and the == operator then
            // gives true, so Equals returns false. Otherwise the overloaded == does the
            // comparison.
            return (obj as CamSchedule == null) ? false : ((CamSchedule)obj == this);
        }

        /// <summary>
        /// Copies all three flags and rebuilds every list from Clone of each entry. Adding to or
        /// removing from the copy's lists therefore leaves this instance's lists unchanged.
        /// </summary>
        public Object Clone()
        {
            CamSchedule schedule = new CamSchedule();
            schedule.newModel = this.newModel;
            schedule.NSeriesMode = this.NSeriesMode;
            schedule.Enabled = this.Enabled;
            schedule.Monday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Monday)
                schedule.Monday.Add((ScheduleElement)element.Clone());
            schedule.Tuesday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Tuesday)
                schedule.Tuesday.Add((ScheduleElement)element.Clone());
            schedule.Wednesday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Wednesday)
                schedule.Wednesday.Add((ScheduleElement)element.Clone());
            schedule.Thursday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Thursday)
                schedule.Thursday.Add((ScheduleElement)element.Clone());
            schedule.Friday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Friday)
                schedule.Friday.Add((ScheduleElement)element.Clone());
            schedule.Saturday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Saturday)
                schedule.Saturday.Add((ScheduleElement)element.Clone());
            schedule.Sunday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Sunday)
                schedule.Sunday.Add((ScheduleElement)element.Clone());
            schedule.Everyday = new List<ScheduleElement>();
            foreach (ScheduleElement element in this.Everyday)
                schedule.Everyday.Add((ScheduleElement)element.Clone());
            return schedule;
        }

        /// <summary>
        /// Writes the format the string constructor reads. It starts with three lowercase flags,
        /// then the EV through SU sections; each section is its tag and '/', followed by one
        /// active_start_finish group ending in '/' per entry, and the section ends in ';'. Example:
        /// an enabled schedule with both flags false and no entries gives
        /// "false;true;false;EV/;MO/;TU/;WE/;TH/;FR/;SA/;SU/;".
        /// </summary>
        public override string ToString()
        {
            string serial = "";

            serial += this.NSeriesMode.ToString().ToLower() + ";";
            serial += this.Enabled.ToString().ToLower() + ";";
            serial += this.newModel.ToString().ToLower() + ";";

            // Times are written in the sortable form, which holds no '/' or '_' in any culture, so the elements split
            // back as written.
            serial += "EV/";
            foreach (ScheduleElement schEl in Everyday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                // The "s" format writes whole seconds and no DateTime kind, so fractions of a
                // second and the kind are not written.
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            serial += "MO/";
            foreach (ScheduleElement schEl in Monday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            serial += "TU/";
            foreach (ScheduleElement schEl in Tuesday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            serial += "WE/";
            foreach (ScheduleElement schEl in Wednesday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            serial += "TH/";
            foreach (ScheduleElement schEl in Thursday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            serial += "FR/";
            foreach (ScheduleElement schEl in Friday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            serial += "SA/";
            foreach (ScheduleElement schEl in Saturday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            serial += "SU/";
            foreach (ScheduleElement schEl in Sunday)
            {
                serial += schEl.Active.ToString().ToLower() + "_";
                serial += schEl.Start.ToString("s") + "_";
                serial += schEl.Finish.ToString("s") + "/";
            }
            serial += ";";

            return serial;
        }
    }
}
