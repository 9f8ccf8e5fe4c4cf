/*
 * Builds an exception whose message puts the operation name into a resource format string; both
 * public constructors then set its publish variant to OnlyToLog.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Intercom.Recording
{
    [Serializable]
    public class OperationNotSupportedBySnapshotRecorderException : DifferentPublishException
    {
        public OperationNotSupportedBySnapshotRecorderException(string operation)
            : base(String.Format(ErrorMessages.OperationNotSupportedBySnapshotRecorder, operation))
        {
            // The constructor body runs after the base constructor, so this value replaces
            // whatever the base assigned.
            publishVariant = PublishVariants.OnlyToLog;
        }

        public OperationNotSupportedBySnapshotRecorderException(string operation, Exception inner)
            : base(String.Format(ErrorMessages.OperationNotSupportedBySnapshotRecorder, operation), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        /// <summary>
        /// Used for deserialization of this serializable type; it leaves publishVariant to the base
        /// constructor.
        /// </summary>
        protected OperationNotSupportedBySnapshotRecorderException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
