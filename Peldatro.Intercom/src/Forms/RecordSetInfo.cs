using System;
using System.Collections.Generic;
using System.Linq;

using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom.Forms
{
    /// <summary>
    /// Represents loaded records set of 'monitors' with filter info and provides functionality for set managment
    /// </summary>
    internal class RecordSetInfo
    {
        #region Properties

        /// <summary>
        /// Set of records 
        /// </summary>
        public List<BaseRecord> Records { get; private set; }

        /// <summary>
        /// Set of unique record dates
        /// </summary>
        public List<DateTime> Dates { get; private set; }

        /// <summary>
        /// Set of loaded 'monitors' names
        /// </summary>
        public List<string> IntercomNames { get; private set; }

        /// <summary>
        /// Filter for loaded 'monitors'
        /// </summary>
        public Dictionary<string, bool> IntercomFilterTable { get; private set; }

        #endregion

        #region Constructor
        
        /// <summary>
        /// RecordSetInfo class constructor
        /// </summary>
        /// <param name="recs">Set of records</param>
        /// <param name="dates">Set of unique record dates</param>
        /// <param name="names">Set of 'monitors' names, involved into communication</param>
        public RecordSetInfo(List<BaseRecord> recs, List<DateTime> dates, List<string> names, string lastMissedSourceInter = null)
        {
            Records = recs;
            Dates = dates;
            IntercomNames = names;
            // Every loaded name gets exactly one filter entry, so duplicate names in the list make
            // Add throw.
            IntercomFilterTable = new Dictionary<string, bool>(IntercomNames.Count);

            // With no missed-call source every device is shown; otherwise only the device whose
            // name equals it is shown.
            if (string.IsNullOrEmpty(lastMissedSourceInter))
            {
                foreach (string name in names)
                {
                    IntercomFilterTable.Add(name, true);
                }
            }
            else
            {
                foreach (string name in names)
                {
                    IntercomFilterTable.Add(name, name == lastMissedSourceInter);
                }
            }

            // Only recordings still being written are watched, since only they can later finish or
            // be deleted.
            foreach (BaseRecord rec in recs)
            {
                if (rec.Status == RecordStatus.WriteStarted)
                    rec.StatusChanged += new RecordStatusChangedHandler(Record_StatusChanged);
            }        
        }
        
        #endregion

        #region Public methods

        /// <summary>
        /// Extends the set of records with new records without repetitions. Form reconstruction.
        /// </summary>
        /// <typeparam name="recType">Derives from BaseRecord</typeparam>
        /// <param name="recs">New records set added to existing records set</param>
        /// <returns>New added records</returns>
        public List<recType> AddUniqueFromRange<recType>(ref List<recType> recs) where recType : BaseRecord
        {
            List<recType> resultRecs = new List<recType>();

            // The index is stepped back after each removal so the next element, shifted into this
            // slot, is not skipped.
            for (int i = 0; i < recs.Count; i++)
            {
                // Contains uses the record's equality, so a record already in the set stays in the
                // caller's list and is not added again.
                if (!Records.Contains(recs[i]))
                {
                    Records.Add(recs[i]);
                    resultRecs.Add(recs[i]);

                    // Added records are taken out of the caller's list, leaving it holding only
                    // the duplicates on return.
                    recs.Remove(recs[i]);
                    i--;
                }
            }

            // sort descendant
            Records.Sort(new BaseRecordBeginDateComparer_DSC());

            // Only records that were really added are returned, in the order they came in the
            // input.
            return resultRecs;
        }

        /// <summary>
        /// Extends the set of records without repetitions. Form reconstruction.
        /// </summary>
        /// <param name="recs">Set of records</param>
        /// <param name="dates">Set of unique record dates</param>
        /// <param name="names">Set of 'monitors' names, involved into communication</param>
        public void AddUniqueFromRange(
                List<BaseRecord> recs,
                List<DateTime> dates, List<string> names)
        {
            // Extend filter data
            foreach (DateTime date in dates)
                if (!Dates.Contains(date)) Dates.Add(date);
            // New devices are added as visible so their recordings show at once; existing filter
            // choices are kept.
            foreach (string name in names)
                if (!IntercomNames.Contains(name))
                {
                    IntercomNames.Add(name);
                    IntercomFilterTable.Add(name, true);
                }

            // Extend records
            AddUniqueFromRange(ref recs);
        }

        /// <summary>
        /// Returns new list of records of specified type
        /// </summary>
        /// <typeparam name="recType">Derives from BaseRecord</typeparam>
        /// <returns>New list of records of specified type</returns>
        public List<BaseRecord> GetAllOfType<recType>() where recType : BaseRecord
        {
            List<BaseRecord> typedRecs = new List<BaseRecord>();
            foreach (BaseRecord rec in Records)
            {
                if (rec is recType)
                    typedRecs.Add(rec);
            }
            return typedRecs;
        }

        /// <summary>
        /// Addes record to the list beginning if it valid
        /// </summary>
        /// <param name="rec">Record to add</param>
        /// <returns>'true' if operation completed succesfuly</returns>
        public bool PrependRecord(BaseRecord rec)
        {
            // Records without an attribute are never listed.
            if (rec.Attribute == RecordAttributes.None)
                return false;

            if (Records.Contains(rec))
                return false;

            // Inserted at the top because the list is kept newest first, without resorting.
            Records.Insert(0, rec);

            // Dates are kept by calendar day, so a call at 14:30 and one at 09:00 on the same day
            // share one entry.
            if (!Dates.Contains(rec.BeginDate.Date))
                Dates.Add(rec.BeginDate.Date);

            // The name and filter entry are added together so the two stay in step.
            if (!IntercomNames.Contains(rec.Source.Settings.Name))
            {
                IntercomNames.Add(rec.Source.Settings.Name);
                IntercomFilterTable.Add(rec.Source.Settings.Name, true);
            }

            if (rec.Status == RecordStatus.WriteStarted)
                rec.StatusChanged += new RecordStatusChangedHandler(Record_StatusChanged);

            return true;
        }


        /// <summary>
        /// On WriteStarted record status changed handler
        /// </summary>
        /// <param name="rec">Current record in WriteStarted status</param>
        private void Record_StatusChanged(BaseRecord rec)
        {
            // Only the final states are handled; other status changes keep the subscription alive.
            if (rec.Status == RecordStatus.Deleted ||
                rec.Status == RecordStatus.WriteFinished)
            {
                // A record no longer in the set is ignored and stays subscribed.
                int index = Records.IndexOf(rec);
                if (index < 0)
                    return;

                // retrieve record status through files and folder existence checks
                BaseRecord resRec = rec == null ? null : rec.Validate();

                // A record whose files no longer exist is dropped from the list.
                if (resRec == null)
                {
                    Records.Remove(rec);
                    rec.StatusChanged -= new RecordStatusChangedHandler(Record_StatusChanged);
                    return;
                }
                else
                {
                    // if instance changed
                    if (!System.Object.ReferenceEquals(rec, resRec))
                        Records[index] = resRec;
                }

                // Unsubscribed only after handling, so a record is never handled twice for its
                // final state.
                rec.StatusChanged -= new RecordStatusChangedHandler(Record_StatusChanged);
            }
        }

        /// <summary>
        /// Replace record with new one at same place
        /// </summary>
        /// <param name="newRec">Record to insert</param>
        /// <returns>'true' if record replaced succesfuly</returns>
        public bool Replace(BaseRecord newRec)
        {
            // Search for record
            int index = -1; BaseRecord toRepl = null;
            // A record is matched by begin time and device name, not by reference, so a fresh
            // instance of the same call replaces the old one.
            for (int i = 0; i < Records.Count; i++)
            {
                if (Records[i].BeginDate == newRec.BeginDate &&
                    Records[i].Source.Settings.Name == newRec.Source.Settings.Name)
                {
                    index = i;
                    toRepl = Records[i];

                    break;
                }
            }

            // Replace records
            if (toRepl != null)
            {
                // The old record is unsubscribed here, so its later status changes do not reach
                // this set.
                toRepl.StatusChanged -= new RecordStatusChangedHandler(Record_StatusChanged);
                Records.Remove(toRepl);
                Records.Insert(index, newRec);

                // A replacement still being written is watched like a newly added one.
                if (newRec.Status == RecordStatus.WriteStarted)
                    newRec.StatusChanged += new RecordStatusChangedHandler(Record_StatusChanged);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Clean up (drops all lists).
        /// </summary>
        public void Clear()
        {
            // Every record is unsubscribed before the lists go, so later status changes do not
            // touch a dropped set.
            if (Records != null)
            {
                // Disptch remote records, listing
                foreach (BaseRecord rec in Records)
                {
                    // unsubscribe from all events
                    rec.StatusChanged -= new RecordStatusChangedHandler(Record_StatusChanged);
                    // Remote records hold resources and are disposed here; other kinds are just
                    // released.
                    if (rec is RemoteRecord)
                        ((rec as RemoteRecord)).Dispose();
                }
                // release list
                Records.Clear(); Records = null;
            }

            // After Clear every list is null, so the object must not be used again.
            if (Dates != null)
            {
                Dates.Clear(); Dates = null;
            }

            if (IntercomNames != null)
            {
                IntercomNames.Clear(); IntercomNames = null;
            }

            if (IntercomFilterTable != null)
            {
                IntercomFilterTable.Clear(); IntercomFilterTable = null;
            }
        }        

        #endregion
    }
}
