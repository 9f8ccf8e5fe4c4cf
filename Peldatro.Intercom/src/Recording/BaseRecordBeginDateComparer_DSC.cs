/*
 * Orders records by BeginDate descending, newest first.
 */
using System.Collections.Generic;

namespace Peldatro.Intercom.Recording
{
    public class BaseRecordBeginDateComparer_DSC : IComparer<BaseRecord>
    {
        #region IComparer<BaseRecord> Members

        /// <summary>
        /// Equal begin times return 0; otherwise the later record sorts before the earlier one.
        /// </summary>
        public int Compare(BaseRecord x, BaseRecord y)
        {
            if (x.BeginDate == y.BeginDate)
                return 0;
            return (x.BeginDate > y.BeginDate) ? -1 : 1;
        }

        #endregion
    }
}
