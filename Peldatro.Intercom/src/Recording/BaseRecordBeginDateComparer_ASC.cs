/*
 * Orders records by BeginDate ascending, earliest first.
 */
using System.Collections.Generic;

namespace Peldatro.Intercom.Recording
{
    public class BaseRecordBeginDateComparer_ASC : IComparer<BaseRecord>
    {
        #region IComparer<BaseRecord> Members

        /// <summary>
        /// Equal begin times return 0, so records from the same second keep no defined order.
        /// </summary>
        public int Compare(BaseRecord x, BaseRecord y)
        {
            if (x.BeginDate == y.BeginDate)
                return 0;
            return (x.BeginDate > y.BeginDate) ? 1 : (-1);
        }

        #endregion
    }
}
