using System;
using System.Runtime.Serialization;
using System.Resources;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;
using Peldatro.DifferentPublishExceptions; using Peldatro;

namespace Peldatro.Camera
{
    /// <summary>
    /// Pairs a firmware type's display title with the pattern used to match its file names. As a
    /// struct it is copied by value, and a default instance holds null in both fields.
    /// </summary>
    public struct FirmwareType
    {
        /// <summary>
        /// Shown to the user as the name of the firmware type.
        /// </summary>
        public string typeTitle;
        /// <summary>
        /// Pattern that a firmware file name is expected to follow for this type. It is kept
        /// exactly as the caller passed it.
        /// </summary>
        public string fileTemplate;

        /// <summary>
        /// Stores both values as given, with no check for null or empty strings.
        /// </summary>
        public FirmwareType(string typeTitle, string fileTemplate)
        {
            this.typeTitle = typeTitle;
            this.fileTemplate = fileTemplate;
        }
    }

    #region Exceptions

    /// <summary>
    /// Exception indicating that alarm reset operation failed
    /// </summary>
    [Serializable]
    public class AlarmResetException : BaseApplicationException
    {
        /// <summary>Create object</summary>
        /// <param name="connParams">Connection parameters</param>
        public AlarmResetException(ConString connParams)
            : base(string.Format(ErrorMessages.AlarmResetException, connParams.ip))
        {
        }

        /// <summary>Create object</summary>
        /// <param name="connParams">Connection parameters</param>
        /// <param name="inner">Inner error</param>
        public AlarmResetException(ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.AlarmResetException, connParams.ip), inner)
        {
        }

        /// <summary>
        /// Creates exception with serialized data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Serialization context.</param>
        protected AlarmResetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>Exception indicating that camera host failed to open remote file</summary>
    [Serializable]
    public class RemoteFileOpeningTimeoutException : DifferentPublishException
    {
        /// <summary>Create object</summary>
        /// <param name="cameraIP">Camera IP</param>
        /// <param name="fileName">File name</param>
        /// <param name="err">Error code</param>
        public RemoteFileOpeningTimeoutException(string cameraIP, string fileName, HHERR_CODE err)
            : base(string.Format(ErrorMessages.RemoteFileOpeningTimeoutException, cameraIP, fileName, err.ToString()))
        {
            // Only this exception type switches its publish variant to NotPublish, so a remote
            // file that fails to open in time is not published like other errors. The other
            // exceptions here keep the base class setting.
            this.publishVariant = PublishVariants.NotPublish;
        }

        /// <summary>Create object</summary>
        /// <param name="cameraIP">Camera IP</param>
        /// <param name="fileName">File name</param>
        /// <param name="err">Error code</param>
        /// <param name="inner">Inner error</param>
        public RemoteFileOpeningTimeoutException(string cameraIP, string fileName, 
            HHERR_CODE err, Exception inner)
            : base(string.Format(ErrorMessages.RemoteFileOpeningTimeoutException, cameraIP, fileName, err.ToString()), inner)
        {
            // Must match the constructor without an inner error, so the publish behaviour does not
            // depend on whether an inner exception was passed.
            this.publishVariant = PublishVariants.NotPublish;
        }

        /// <summary>
        /// Creates exception with serialized data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Serialization context.</param>
        protected RemoteFileOpeningTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info,context)
        { }
    }
    /// <summary>
    /// an exception thrown on failing the updating of recorder's cache concerning the camera's options state
    /// </summary>
    [Serializable]
    public class UpdateRecorderOptionsCacheException : BaseApplicationException
    {
        /// <summary>
        /// create object
        /// </summary>
        /// <param name="ip"> recorder's ip-address </param>
        /// <param name="port"> recorder's port </param>
        public UpdateRecorderOptionsCacheException(string ip, ushort port, Exception inner)
            : base(string.Format(ErrorMessages.UpdateRecorderOptionsCacheException, ip, port), inner)
        {
        }

        /// <summary>
        /// Creates exception with serialized data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Serialization context.</param>
        protected UpdateRecorderOptionsCacheException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    #endregion
    #region Enums

    /// <summary>
    /// Portrait mode state
    /// </summary>
    public enum PortraitModeState
    {
        /// <summary>
        /// Portrait mode in on state
        /// </summary>
        [Name("On")]
        On = 0,
        /// <summary>
        /// Portrait mode is off
        /// </summary>
        [Name("Off")]
        Off = 1,
        /// <summary>
        /// Device don't support portrait mode
        /// </summary>
        [Name("NotSupport")]
        NotSupport = 2,
    }
    #endregion
}
