/*
 * Defines the exceptions that B-series camera code raises for device queries, logoff, audio
 * decoding, motion-detection recalculation, reconnection, SDK message handling, recording and
 * local file access. Most types build their message by passing an ErrorMessages resource template
 * to String.Format, filled with the camera IP or HTTP host, a file name or another detail, and
 * keep an optional inner exception as the cause. Twenty of the types derive from
 * DifferentPublishException, and most of those assign the inherited publishVariant field right
 * after the base constructor runs, choosing either fromErrorHandler or Log. The two types derived
 * from BaseApplicationException set no variant. Every type has a protected SerializationInfo
 * constructor so the serialization runtime can rebuild it.
 */
using OEMResources;
using System;
using System.Runtime.Serialization;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Identifies the camera by connectionParams.HttpHost rather than by the bare ip that most
    /// sibling types use, so the message shows the host text as the connection string holds it.
    /// </summary>
    [Serializable]
    public class GetActivexHttpException : DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// Reading HttpHost needs a non-null connectionParams. A null argument throws
        /// NullReferenceException while the base call's arguments are evaluated, so this exception
        /// is never created.
        /// </summary>
        public GetActivexHttpException(VideoSource.ConString connectionParams) : base(String.Format(
            ErrorMessages.GetActivexHttpException, connectionParams.HttpHost))
        {
            // This runs after the base constructor, so it overrides whatever publishVariant
            // DifferentPublishException set. Most types in this file choose fromErrorHandler.
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public GetActivexHttpException(VideoSource.ConString connectionParams,
            Exception inner) : base(String.Format(
                ErrorMessages.GetActivexHttpException, connectionParams.HttpHost), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        /// <summary>
        /// Only the serialization runtime calls this. It assigns no publishVariant, so after
        /// deserialization the value is whatever DifferentPublishException restores or initializes.
        /// </summary>
        protected GetActivexHttpException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fills the template with connectionParams.ip. Both public constructors produce the same
    /// message text, and they differ only in whether InnerException is set.
    /// </summary>
    [Serializable]
    public class GetAlarmDelayForCameraException : DifferentPublishExceptions.DifferentPublishException
    {
        public GetAlarmDelayForCameraException(VideoSource.ConString connectionParams) : base(String.Format(
            ErrorMessages.GetAlarmDelayForCameraException, connectionParams.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public GetAlarmDelayForCameraException(VideoSource.ConString connectionParams,
            Exception inner) : base(String.Format(
        ErrorMessages.GetAlarmDelayForCameraException, connectionParams.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected GetAlarmDelayForCameraException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Derives from BaseApplicationException, so no publishVariant is involved. The template gets
    /// two arguments: the camera ip as {0} and Items.SupportMail as {1}. String.Format ignores
    /// extra arguments but throws FormatException if the resource refers to an index above {1}.
    /// </summary>
    [Serializable]
    public class CameraConnectCamIDInvalidException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// Like the other ConString constructors, this one needs a non-null connectionParams
        /// because ip is read before the base constructor runs.
        /// </summary>
        public CameraConnectCamIDInvalidException(VideoSource.ConString connectionParams) : base(String.Format(
            ErrorMessages.CameraConnectCamIDInvalidException, connectionParams.ip, Items.SupportMail))
        {
        }

        public CameraConnectCamIDInvalidException(VideoSource.ConString connectionParams,
            Exception inner) : base(String.Format(
                ErrorMessages.CameraConnectCamIDInvalidException, connectionParams.ip, Items.SupportMail), inner)
        {
        }

        protected CameraConnectCamIDInvalidException(SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Another ip-keyed query failure that is published through fromErrorHandler. Its two
    /// constructors differ only in the inner exception.
    /// </summary>
    [Serializable]
    public class GetUserSecurityLevelException : DifferentPublishExceptions.DifferentPublishException
    {
        public GetUserSecurityLevelException(VideoSource.ConString conStr) : base(String.Format(
            ErrorMessages.GetUserSecurityLevelException, conStr.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public GetUserSecurityLevelException(VideoSource.ConString conStr,
            Exception inner) : base(String.Format(
            ErrorMessages.GetUserSecurityLevelException, conStr.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected GetUserSecurityLevelException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Both constructors choose PublishVariants.Log rather than fromErrorHandler. Code that reads
    /// publishVariant therefore sees logoff failures differently from the connection and query
    /// failures around them.
    /// </summary>
    [Serializable]
    public class LogoffException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public LogoffException(VideoSource.ConString conStr) : base(String.Format(
            ErrorMessages.LogoffException, conStr.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.Log;
        }

        public LogoffException(VideoSource.ConString conStr,
            Exception inner) : base(String.Format(
            ErrorMessages.LogoffException, conStr.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.Log;
        }

        protected LogoffException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Also uses the Log variant in both constructors, the same as LogoffException and
    /// OutAudioDecoderCreateException.
    /// </summary>
    [Serializable]
    public class OutAudioDecodeException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public OutAudioDecodeException(VideoSource.ConString conStr) : base(String.Format(
            ErrorMessages.OutAudioDecodeException, conStr.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.Log;
        }

        public OutAudioDecodeException(VideoSource.ConString conStr,
            Exception inner) : base(String.Format(
            ErrorMessages.OutAudioDecodeException, conStr.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.Log;
        }

        protected OutAudioDecodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has the same shape as OutAudioDecodeException, with its own template and the Log variant.
    /// The two are separate types so that a catch block can tell a decode failure apart from a
    /// failure to create the decoder.
    /// </summary>
    [Serializable]
    public class OutAudioDecoderCreateException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public OutAudioDecoderCreateException(VideoSource.ConString conStr) : base(String.Format(
            ErrorMessages.OutAudioDecoderCreateException, conStr.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.Log;
        }

        public OutAudioDecoderCreateException(VideoSource.ConString conStr,
            Exception inner) : base(String.Format(
            ErrorMessages.OutAudioDecoderCreateException, conStr.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.Log;
        }

        protected OutAudioDecoderCreateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has no constructor without an inner exception. The template gets HttpHost as {0}, the old
    /// resolution's Representation as {1} and the new one's as {2}. For example, a change from one
    /// resolution to another shows the earlier text first.
    /// </summary>
    [Serializable]
    public class RecalculateMotionDetectionSettingsException : DifferentPublishExceptions.DifferentPublishException
    {
        public RecalculateMotionDetectionSettingsException(VideoSource.ConString conString, Peldatro.AudioVideoFormats.VideoResolution oldResolution, Peldatro.AudioVideoFormats.VideoResolution newResolution, Exception inner)
            : base
            (string.Format(ErrorMessages.RecalculateMotionDetectionSettingsException, conString.HttpHost, oldResolution.Representation, newResolution.Representation), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        /// <summary>
        /// Unlike the other deserialization constructors here, this one reassigns fromErrorHandler.
        /// A deserialized instance therefore carries that variant whatever the serialized state
        /// held.
        /// </summary>
        protected RecalculateMotionDetectionSettingsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

    }

    /// <summary>
    /// Keyed on conStr.ip and published through fromErrorHandler. The inner-exception overload only
    /// adds the cause.
    /// </summary>
    [Serializable]
    public class ReconnectException: Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public ReconnectException(VideoSource.ConString conStr) : base(String.Format(
            ErrorMessages.ReconnectException, conStr.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public ReconnectException(VideoSource.ConString conStr,
            Exception inner) : base(String.Format(
            ErrorMessages.ReconnectException, conStr.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected ReconnectException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Takes no connection details. ErrorMessages.SDKMessageProcessingException is passed to the
    /// base as is, without String.Format.
    /// </summary>
    [Serializable]
    public class SDKMessageProcessingException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public SDKMessageProcessingException() : base(ErrorMessages.SDKMessageProcessingException)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public SDKMessageProcessingException(Exception inner) : base(
            ErrorMessages.SDKMessageProcessingException, inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected SDKMessageProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// protocolName fills {0} and the camera ip fills {1}, which is the reverse of the ip-first
    /// order most types here use. Keep this order if the resource text changes. Derives from
    /// BaseApplicationException, so it sets no variant.
    /// </summary>
    [Serializable]
    public class WritedFileRegistrationException : 
        Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public WritedFileRegistrationException(VideoSource.ConString connectionParams, string protocolName) : base(
            String.Format(ErrorMessages.WritedFileRegistrationException, protocolName, connectionParams.ip)) { }

        public WritedFileRegistrationException(VideoSource.ConString connectionParams, string protocolName, Exception inner) : base(
            String.Format(ErrorMessages.WritedFileRegistrationException, protocolName, connectionParams.ip), inner) { }

        protected WritedFileRegistrationException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    /// <summary>
    /// Keyed on a file name rather than a ConString, so it can be raised where no camera connection
    /// is at hand.
    /// </summary>
    [Serializable]
    public class LocalFileReadException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public LocalFileReadException(string fileName) : base(String.Format(
            ErrorMessages.LocalFileReadException, fileName))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public LocalFileReadException(string fileName, Exception inner) : base(String.Format(
            ErrorMessages.LocalFileReadException, fileName), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected LocalFileReadException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    /// <summary>
    /// Same pattern as LocalFileReadException, with its own template for seek failures. The file
    /// name goes in {0}.
    /// </summary>
    [Serializable]
    public class LocalFileSeekException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public LocalFileSeekException(string fileName) : base(String.Format(
            ErrorMessages.LocalFileSeekException, fileName))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public LocalFileSeekException(string fileName, Exception inner) : base(String.Format(
            ErrorMessages.LocalFileSeekException, fileName), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected LocalFileSeekException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// spaceLeft is a long that goes into {2} with whatever format the template gives it. With a
    /// plain {2}, a value of 1048576 prints as 1048576, and this code adds no unit.
    /// </summary>
    [Serializable]
    public class NotEnoughSpaceOnDriveException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public NotEnoughSpaceOnDriveException(string cameraIP, string fileName, long spaceLeft) : base(String.Format(
            ErrorMessages.NotEnoughSpaceOnDriveException, cameraIP, fileName, spaceLeft))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public NotEnoughSpaceOnDriveException(string cameraIP, string fileName, long spaceLeft, Exception inner) : base(
            String.Format(
                ErrorMessages.NotEnoughSpaceOnDriveException, cameraIP, fileName, spaceLeft), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected NotEnoughSpaceOnDriveException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    /// <summary>
    /// The camera IP fills {0}, fileName fills {1} and filePath fills {2}. The name and path are
    /// passed separately, and nothing here combines them.
    /// </summary>
    [Serializable]
    public class FrameStreamToFileException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public FrameStreamToFileException(string cameraIP, string fileName, string filePath) : base(
            String.Format(ErrorMessages.FrameStreamToFileException, cameraIP, fileName, filePath))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public FrameStreamToFileException(string cameraIP, string fileName, string filePath, Exception inner) : base(
            String.Format(ErrorMessages.FrameStreamToFileException, cameraIP, fileName, filePath), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected FrameStreamToFileException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }


    /// <summary>
    /// Both constructors end with an optional inner, so the third argument picks one. (ip, name,
    /// err) uses the RemoteSnapshotSaveException template with err.ToString() as {2}. (ip, name) or
    /// (ip, name, someException) binds to the second constructor and its NoCode template.
    /// </summary>
    [Serializable]
    public class RemoteSnapshotSaveException : DifferentPublishExceptions.DifferentPublishException
    {
        public RemoteSnapshotSaveException(string cameraIP, string fileName, VideoSource.HHERR_CODE err, Exception inner=null) : base(
            String.Format(ErrorMessages.RemoteSnapshotSaveException, cameraIP, fileName, err.ToString()), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        /// <summary>
        /// The error code cannot be supplied here, and the NoCode template takes only the IP and
        /// the file name.
        /// </summary>
        public RemoteSnapshotSaveException(string cameraIP, string fileName, Exception inner = null) : base(
            String.Format(ErrorMessages.RemoteSnapshotSaveExceptionNoCode, cameraIP, fileName), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected RemoteSnapshotSaveException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Carries only the file name, as {0}. The inner exception, when given, holds the parse error
    /// that triggered it.
    /// </summary>
    [Serializable]
    public class FileTimeParsingException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public FileTimeParsingException(string fileName) : base(String.Format(
            ErrorMessages.FileTimeParsingException, fileName))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public FileTimeParsingException(string fileName, Exception inner) : base(String.Format(
            ErrorMessages.FileTimeParsingException, fileName), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected FileTimeParsingException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }

    /// <summary>
    /// A separate type from RemoteSnapshotSaveException, with its own template and no error code,
    /// so catch blocks can tell the two apart by type.
    /// </summary>
    [Serializable]
    public class RemoteSnapshotSaveCriticalException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public RemoteSnapshotSaveCriticalException(string cameraIP, string fileName) : base(String.Format(
            ErrorMessages.RemoteSnapshotSaveCriticalException, cameraIP, fileName))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public RemoteSnapshotSaveCriticalException(string cameraIP, string fileName, Exception inner) : base(
            String.Format(ErrorMessages.RemoteSnapshotSaveCriticalException, cameraIP, fileName), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected RemoteSnapshotSaveCriticalException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }


    /// <summary>
    /// No constructor of this type assigns publishVariant, so every instance keeps the value that
    /// DifferentPublishException gives it.
    /// </summary>
    [Serializable]
    public class ImageSettingsOutOfRangeException :
        Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// Calls the base parameterless constructor, so the message comes from that base and not
        /// from an ErrorMessages template.
        /// </summary>
        public ImageSettingsOutOfRangeException() { }

        /// <summary>
        /// The name of the setting goes in {0}.
        /// </summary>
        public ImageSettingsOutOfRangeException(string name)
            : base(String.Format(ErrorMessages.ImageSettingsOutOfRangeException, name)) { }

        public ImageSettingsOutOfRangeException(string name, Exception inner)
            : base(String.Format(ErrorMessages.ImageSettingsOutOfRangeException, name), inner) { }

        protected ImageSettingsOutOfRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has a fixed message with no format arguments, like SDKMessageProcessingException. The
    /// inner-exception overload only attaches the cause.
    /// </summary>
    [Serializable]
    public class BedValueException :
        Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public BedValueException() : base(ErrorMessages.BedValueException)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public BedValueException(Exception inner) : base(
            ErrorMessages.BedValueException, inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected BedValueException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Keyed on conStr.ip even though the type name mentions HTTP. GetActivexHttpException uses
    /// HttpHost instead, so the two messages identify the camera in different ways.
    /// </summary>
    [Serializable]
    public class GetFirmwareHttpException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public GetFirmwareHttpException(VideoSource.ConString conStr) : base(String.Format(
            ErrorMessages.GetFirmwareHttpException, conStr.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public GetFirmwareHttpException(VideoSource.ConString conStr, Exception inner) : base(String.Format(
            ErrorMessages.GetFirmwareHttpException, conStr.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected GetFirmwareHttpException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Same ip-keyed, fromErrorHandler pattern as GetFirmwareHttpException, with its own template.
    /// </summary>
    [Serializable]
    public class GetCamModelException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public GetCamModelException(VideoSource.ConString conStr) : base(String.Format(
            ErrorMessages.GetCamModelException, conStr.ip))
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        public GetCamModelException(VideoSource.ConString conStr, Exception inner) : base(String.Format(
            ErrorMessages.GetCamModelException, conStr.ip), inner)
        {
            this.publishVariant = DifferentPublishExceptions.PublishVariants.fromErrorHandler;
        }

        protected GetCamModelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
