/*
 * Defines serializable exceptions for recording failures, each message formatted from a localized
 * template in ErrorMessages. The folder exception derives from DifferentPublishException and marks
 * itself as technical-only in all three constructors. The two camera session exceptions take a
 * ConString and put only its ip into the message. Each type offers a message constructor, an
 * inner-exception constructor and a protected serialization constructor.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.VideoCamRecord
{
    [global::System.Serializable]
    public class ConnectRecordFolderException : DifferentPublishException
    {
        /// <summary>
        /// The folder path fills placeholder {0} of the template.
        /// </summary>
        public ConnectRecordFolderException(string folder)
            : base(String.Format(ErrorMessages.ConnectRecordFolderException, folder))
        {
            this.publishVariant = PublishVariants.OnlyTechnical;
        }
        public ConnectRecordFolderException(string folder, Exception inner)
            : base(String.Format(ErrorMessages.ConnectRecordFolderException, folder), inner)
        {
            this.publishVariant = PublishVariants.OnlyTechnical;
        }
        protected ConnectRecordFolderException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
            // The variant is set here too, so an instance rebuilt from serialized data is also
            // published as technical-only.
            this.publishVariant = PublishVariants.OnlyTechnical;
        }
    }

    [global::System.Serializable]
    public class RecordingSessionForCameraInitException : BaseApplicationException
    {
        /// <summary>
        /// Only connParams.ip goes into the message; the rest of the connection string is not
        /// reported.
        /// </summary>
        public RecordingSessionForCameraInitException(ConString connParams)
            : base(String.Format(ErrorMessages.RecordingSessionForCameraInitException, connParams.ip))
        { }
        public RecordingSessionForCameraInitException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.RecordingSessionForCameraInitException, connParams.ip), inner)
        { }
        protected RecordingSessionForCameraInitException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        { }
    }

    [global::System.Serializable]
    public class RecordingSessionForCameraShutdownException : BaseApplicationException
    {
        public RecordingSessionForCameraShutdownException(ConString connParams)
            : base(String.Format(ErrorMessages.RecordingSessionForCameraShutdownException, connParams.ip))
        { }
        public RecordingSessionForCameraShutdownException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.RecordingSessionForCameraShutdownException, connParams.ip), inner)
        { }
        protected RecordingSessionForCameraShutdownException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        { }
    }
}
