/*
 * Declares a collection that splits its records into accepted and rejected lists using a settable
 * RecordFilter.
 */
using System.Collections.Generic;

namespace Peldatro.Intercom.Recording
{
    public interface IFilteredRecordCollection<RecType>where RecType : BaseRecord
    {
        RecordFilter Filter{ set; get;}

        List<RecType> GetAccepted();

        List<RecType> GetRejected();
    }
}
