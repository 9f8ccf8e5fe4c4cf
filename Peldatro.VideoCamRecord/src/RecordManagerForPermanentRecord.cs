/*
 * Records continuously: StartWork raises a start-record call at once, and StopWork raises a sudden
 * stop, with no condition and no state kept.
 */
using System;

namespace Peldatro.VideoCamRecord
{
    public class RecordManagerForPermanentRecord : BaseRecordManager
    {
        public override void StartWork() 
        {
            OnStartRecord(this, new EventArgs());
        }

        public override void StopWork() 
        {
            OnStopRecord(this, new StopRecordEventArgs(StopRecordType.SuddenStop));
        }
    }
}
