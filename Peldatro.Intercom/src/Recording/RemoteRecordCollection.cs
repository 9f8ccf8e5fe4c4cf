/*
 * Implements IBrowsableRecordCollection for records held on a device, with RecType limited to
 * BaseRecord and its subclasses. Through the interface it offers the record list, the dates, the
 * intercom names, the selected record and its index, and a Select call taking a record.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.Intercom.Recording
{
    /// <summary>
    /// Коллекция записей с устройства
    /// </summary>
    /// <typeparam name="RecType">Тип записи</typeparam>
    public class RemoteRecordCollection<RecType> : IBrowsableRecordCollection<RecType>
        where RecType : BaseRecord
    {
        #region IBrowsableRecordCollection<RecType> Members

        public List<RecType> Records
        {
            get { throw new NotImplementedException(); }
        }

        public List<DateTime> Dates
        {
            get { throw new NotImplementedException(); }
        }

        public List<string> IntercomNames
        {
            get { throw new NotImplementedException(); }
        }

        public RecType SelectedRecord
        {
            get { throw new NotImplementedException(); }
        }

        public int SelectedIndex
        {
            get { throw new NotImplementedException(); }
        }

        public bool Select(RecType record)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
