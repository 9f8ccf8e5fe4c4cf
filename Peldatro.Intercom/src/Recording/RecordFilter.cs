using System.Collections.Generic;
using VideoSource;

namespace Peldatro.Intercom.Recording
{
    /// <summary>
    /// Selection of which recordings to show by call type, date and intercom; a flag set to true
    /// lets that kind through.
    /// </summary>
    public class RecordFilter
    {
        bool _isMissedAllowed = true;
        bool _isNewMissedAllowed;
        bool _isAnsweredAllowed = true;
        bool _isByUserAllowed = true;
        /// <summary>
        /// New missed calls and SD-card records are off by default; the other kinds are on.
        /// </summary>
        bool _isSDCardAllowed;
        /// <summary>
        /// Вывод записей о вызовах.
        /// </summary>
        public bool IsMissedAllowed
        {
            get { return _isMissedAllowed; }
            set 
            {
                _isMissedAllowed = value;
                // Turning off missed calls also turns off new missed calls, but turning it back on
                // leaves the new-missed flag off.
                if (!_isMissedAllowed)
                    _isNewMissedAllowed = false;
            }
        }

        /// <summary>
        /// Вывод новых пропущенных вызовов.
        /// </summary>
        public bool IsNewMissedAllowed
        {
            get { return _isNewMissedAllowed; }
            set { _isNewMissedAllowed = value; }
        }

        /// <summary>
        /// Вывод отвеченных вызовов.
        /// </summary>
        public bool IsAnsweredAllowed
        {
            get { return _isAnsweredAllowed; }
            set { _isAnsweredAllowed = value; }
        }

        /// <summary>
        /// Вывод записей по запросу пользователя.
        /// </summary>
        public bool IsByUserAllowed
        {
            get { return _isByUserAllowed; }
            set { _isByUserAllowed = value; }
        }

        /// <summary>
        /// Вывод записей с SD-карты.
        /// </summary>
        public bool IsSDCardAllowed
        {
            get { return _isSDCardAllowed; }
            set { _isSDCardAllowed = value; }
        }

        /// <summary>
        /// Фильтр по интервалам дат.
        /// </summary>
        public List<TimeSpanBound> DateIntervals { get; set; }

        /// <summary>
        /// Фильтр по названию домофона. Состоит из пар «название домофона» - «не фильтровать».
        /// Если «не фильтровать» - true, то нужно выводить все записи для данного домофона.
        /// </summary>
        public Dictionary<string, bool> IntercomFilterTable { get; private set; }
    }
}
