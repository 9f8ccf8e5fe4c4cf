/*
 * Event data for progress while frame streams are fetched. It carries the count of found records
 * and, optionally, the current record's DataRow, its FrameStream content, and whether that record
 * is a snapshot.
 */
using System;
using System.Data;

namespace Peldatro.Camera
{
    public class GetFrameStreamsInProgressArgs : EventArgs
    {
        private int foundRecordsCount;

	    public int FoundRecordsCount
	    {
		    get { return foundRecordsCount; }
		    set { foundRecordsCount = value; }
	    }

        private DataRow fileInfo;

	    public DataRow FileInfo
	    {
		    get { return fileInfo; }
		    set { fileInfo = value; }
	    }
	
        private Peldatro.RecordFileStreamBase.FrameStream fileContent;

	    public Peldatro.RecordFileStreamBase.FrameStream FileContent
	    {
		    get { return fileContent; }
		    set { fileContent = value; }
	    }

        /// <summary>
        /// Only a constructor sets IsSnapshot, while the other three properties stay settable after
        /// construction.
        /// </summary>
        public bool IsSnapshot { get; private set; }

        /// <summary>
        /// Count-only form: FileInfo and FileContent stay null and IsSnapshot is false. Handlers
        /// have to check for null before using the record data.
        /// </summary>
        public GetFrameStreamsInProgressArgs(int foundRecordsCount)
        {
            this.foundRecordsCount = foundRecordsCount;
            fileInfo = null;
            fileContent = null;
            IsSnapshot = false;
        }

        /// <summary>
        /// Full form used when a record is at hand. Note the argument order: the FrameStream comes
        /// before the DataRow, while the properties are declared the other way round.
        /// </summary>
        public GetFrameStreamsInProgressArgs(
            int foundRecordsCount, Peldatro.RecordFileStreamBase.FrameStream file, 
            DataRow fileData, bool isSnapshot)
        {
            this.foundRecordsCount = foundRecordsCount;
            this.fileInfo = fileData;
            this.fileContent = file;
            this.IsSnapshot = isSnapshot;
        }
    }
}
