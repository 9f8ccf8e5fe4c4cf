/*
 * Declares a record collection that exposes its records, dates and intercom names as lists, tracks
 * one selected record with its index, and lets callers select a record.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.Intercom.Recording
{
    public interface IBrowsableRecordCollection<RecType> where RecType : BaseRecord
    {
        List<RecType> Records { get; }

        List<DateTime> Dates { get; }

        List<String> IntercomNames { get; }

        RecType SelectedRecord { get; }

        int SelectedIndex { get; }
        
        bool Select(RecType record);
    }
}
