using System;
using System.Net.Sockets;

using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom.Forms
{
    /// <summary>
    /// Contains data for record file correct replacement in records list in main form ('RecordSetInfo' class)
    /// </summary>
    internal class AsyncPresentationContext
    {
        public BaseRecord Record { get; private set; }
        public AsyncOperationType OperationType { get; private set; }
        public DateTime QueryTime { get; private set; }

        /// <summary>
        /// QueryTime is left at DateTime.MinValue when this overload is used.
        /// </summary>
        public AsyncPresentationContext(BaseRecord record, AsyncOperationType operationType)
        {
            this.Record = record;
            this.OperationType = operationType;
        }

        /// <summary>
        /// Use this overload when the moment of the request must travel with the record for later
        /// matching.
        /// </summary>
        public AsyncPresentationContext(BaseRecord record, AsyncOperationType operationType, DateTime queryTime) : this(record, operationType)
        {
            this.QueryTime = queryTime;
        }
    }
}
