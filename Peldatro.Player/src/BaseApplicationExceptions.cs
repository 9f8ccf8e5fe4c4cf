/*
 * Defines the player's exception types, each building its message from an ErrorMessages resource
 * template filled with context such as the camera connection's ip, an operation name, a parameter
 * list or display geometry. There are two families: types derived from BaseApplicationException of
 * the Exception Management Application Block, and types derived from DifferentPublishException.
 * Several of the second family set the inherited publishVariant to OnlyLocal in every public
 * constructor. Most types offer overloads with and without an inner exception, so a caught error
 * can be wrapped. Each type also has a protected serialization constructor so the [Serializable]
 * exception can be rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Player {  
    /// <summary>
    /// Raised for failures while taking audio frames from a camera. No constructor here assigns
    /// publishVariant, so its value is whatever DifferentPublishException sets.
    /// </summary>
    [Serializable]
    public class AudioFrameIncomingException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// The template is fetched and formatted with conParams.ip as {0} before the base
        /// constructor runs, so the address is already in Message when the object exists.
        /// </summary>
        public AudioFrameIncomingException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.AudioFrameIncomingException, conParams.ip))
        {
        }
        /// <summary>
        /// Same message as the single-argument overload. inner becomes InnerException, so the
        /// original error and its stack trace travel with this one.
        /// </summary>
        public AudioFrameIncomingException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.AudioFrameIncomingException, conParams.ip), inner)
        {
        }
        /// <summary>
        /// The formatter calls this when deserializing. State is restored only through the base
        /// type because this class declares no fields of its own.
        /// </summary>
        protected AudioFrameIncomingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Unlike the incoming-frame variant, every public constructor of this type forces
    /// publishVariant to OnlyLocal.
    /// </summary>
    [Serializable]
    public class AudioFramePlayException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// For callers with no connection at hand: {0} is filled with an empty string, so the
        /// message carries no camera address.
        /// </summary>
        public AudioFramePlayException()
            : base(string.Format(ErrorMessages.AudioFramePlayException, ""))
        {
            // The assignment runs after the base constructor, so it replaces whatever value the
            // base gave the field. The overloads don't chain to one another, so each one repeats
            // it.
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        public AudioFramePlayException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.AudioFramePlayException, conParams.ip))
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        public AudioFramePlayException(Exception inner)
            : base(string.Format(ErrorMessages.AudioFramePlayException, ""), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        /// <summary>
        /// Fullest overload: the camera address goes in the message and the caught error is kept as
        /// InnerException.
        /// </summary>
        public AudioFramePlayException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.AudioFramePlayException, conParams.ip), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        /// <summary>
        /// publishVariant is not assigned here, so a deserialized instance holds whatever the base
        /// serialization constructor restores, not necessarily OnlyLocal.
        /// </summary>
        protected AudioFramePlayException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Plain BaseApplicationException with no context arguments. The resource text is passed as the
    /// message as-is, without string.Format.
    /// </summary>
    [Serializable]
    public class AudioPlayerInitException : BaseApplicationException {        
        public AudioPlayerInitException()
            : base(ErrorMessages.AudioPlayerInitException)
        {
        }
        /// <summary>
        /// Wraps the caught error and keeps the same fixed message.
        /// </summary>
        public AudioPlayerInitException(Exception inner)
            : base(ErrorMessages.AudioPlayerInitException, inner)
        {
        }
        protected AudioPlayerInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Same shape as AudioPlayerInitException: a fixed resource message and an optional inner
    /// exception.
    /// </summary>
    [Serializable]
    public class CriticalErrorProcessingException : BaseApplicationException {        
        public CriticalErrorProcessingException()
            : base(ErrorMessages.CriticalErrorProcessingException)
        {
        }
        public CriticalErrorProcessingException(Exception inner)
            : base(ErrorMessages.CriticalErrorProcessingException, inner)
        {
        }
        protected CriticalErrorProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fixed-message type with the same two public overloads as AudioPlayerInitException, plus the
    /// serialization constructor.
    /// </summary>
    [Serializable]
    public class DigitalZoomProcessingException : BaseApplicationException
    {     
        public DigitalZoomProcessingException()
            : base(ErrorMessages.DigitalZoomProcessingException)
        {
        }
        public DigitalZoomProcessingException(Exception inner)
            : base(ErrorMessages.DigitalZoomProcessingException, inner)
        {
        }
        protected DigitalZoomProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has the same four constructor shapes as AudioFramePlayException but derives from
    /// BaseApplicationException, so no publish variant is involved.
    /// </summary>
    [Serializable]
    public class FramePlayException : BaseApplicationException
    {       
        /// <summary>
        /// The camera slot {0} is filled with an empty string, so this overload suits code paths
        /// that have no connection parameters.
        /// </summary>
        public FramePlayException()
            : base(string.Format(ErrorMessages.FramePlayException, ""))
        {
        }
        public FramePlayException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.FramePlayException, conParams.ip))
        {
        }
        public FramePlayException(Exception inner)
            : base(string.Format(ErrorMessages.FramePlayException, ""), inner)
        {
        }
        /// <summary>
        /// Uses conParams.ip for {0} and keeps inner as InnerException.
        /// </summary>
        public FramePlayException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.FramePlayException, conParams.ip), inner)
        {
        }
        protected FramePlayException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Derives from DifferentPublishException but leaves publishVariant to the base. The message is
    /// the unformatted resource text.
    /// </summary>
    [Serializable]
    public class InputAudioQueueClearException : Peldatro.DifferentPublishExceptions.DifferentPublishException {      
        public InputAudioQueueClearException()
            : base(ErrorMessages.InputAudioQueueClearException)
        {
        }
        public InputAudioQueueClearException(Exception inner)
            : base(ErrorMessages.InputAudioQueueClearException, inner)
        {
        }
        protected InputAudioQueueClearException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Same pattern as InputAudioQueueClearException, with its own resource text.
    /// </summary>
    [Serializable]
    public class InputQueueClearException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public InputQueueClearException()
            : base(ErrorMessages.InputQueueClearException)
        {
        }
        public InputQueueClearException(Exception inner)
            : base(ErrorMessages.InputQueueClearException, inner)
        {
        }

        protected InputQueueClearException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Same pattern again, distinguished from the other queue-clearing types only by its resource
    /// entry.
    /// </summary>
    [Serializable]
    public class InputVideoQueueClearException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public InputVideoQueueClearException()
            : base(ErrorMessages.InputVideoQueueClearException)
        {
        }
        public InputVideoQueueClearException(Exception inner)
            : base(ErrorMessages.InputVideoQueueClearException, inner)
        {
        }

        protected InputVideoQueueClearException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fixed-message BaseApplicationException with optional inner exception.
    /// </summary>
    [Serializable]
    public class MainFormHandleMissingException : BaseApplicationException
    {
        public MainFormHandleMissingException()
            : base(ErrorMessages.MainFormHandleMissingException)
        {
        }
        public MainFormHandleMissingException(Exception inner)
            : base(ErrorMessages.MainFormHandleMissingException, inner)
        {
        }
        protected MainFormHandleMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fixed-message BaseApplicationException. It carries no player or camera details, only the
    /// resource text and an optional cause.
    /// </summary>
    [Serializable]
    public class NotStartedPlayerUsedException : BaseApplicationException
    {
        public NotStartedPlayerUsedException()
            : base(ErrorMessages.NotStartedPlayerUsedException)
        {
        }
        public NotStartedPlayerUsedException(Exception inner)
            : base(ErrorMessages.NotStartedPlayerUsedException, inner)
        {
        }
        protected NotStartedPlayerUsedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// operation fills the template's {0}; for example, passing "Invoke" puts that word into the
    /// message. A null operation formats as empty text, because string.Format renders null
    /// arguments as empty.
    /// </summary>
    [Serializable]
    public class ParentControlInvokeException : BaseApplicationException
    {
        public ParentControlInvokeException(string operation)
            : base(string.Format(ErrorMessages.ParentControlInvokeException, operation))
        {
        }
        /// <summary>
        /// Same formatting as the single-argument overload, with the caught error kept as
        /// InnerException.
        /// </summary>
        public ParentControlInvokeException(string operation, Exception inner)
            : base(string.Format(ErrorMessages.ParentControlInvokeException, operation), inner)
        {
        }
        protected ParentControlInvokeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fixed-message BaseApplicationException with optional inner exception.
    /// </summary>
    [Serializable]
    public class PlayerEndDisposingProcessingException : BaseApplicationException
    {
        public PlayerEndDisposingProcessingException()
            : base(ErrorMessages.PlayerEndDisposingProcessingException)
        {
        }
        public PlayerEndDisposingProcessingException(Exception inner)
            : base(ErrorMessages.PlayerEndDisposingProcessingException, inner)
        {
        }
        protected PlayerEndDisposingProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has no parameterless overload, so both public constructors put conParams.ip into the
    /// message.
    /// </summary>
    [Serializable]
    public class UnknownStreamVideoResolutionException : BaseApplicationException
    {
        public UnknownStreamVideoResolutionException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.UnknownStreamVideoResolutionException, conParams.ip))
        {
        }
        public UnknownStreamVideoResolutionException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.UnknownStreamVideoResolutionException, conParams.ip), inner)
        {
        }
        protected UnknownStreamVideoResolutionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Mirrors AudioFrameIncomingException for video: the camera address is in the message and
    /// publishVariant is left to the base.
    /// </summary>
    [Serializable]
    public class VideoFrameIncomingException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public VideoFrameIncomingException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.VideoFrameIncomingException, conParams.ip))
        {
        }
        public VideoFrameIncomingException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.VideoFrameIncomingException, conParams.ip), inner)
        {
        }
        protected VideoFrameIncomingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Mirrors AudioFramePlayException: all four public constructors set OnlyLocal after the base
    /// runs, and the overloads without conParams leave {0} empty.
    /// </summary>
    [Serializable]
    public class VideoFramePlayException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public VideoFramePlayException()
            : base(string.Format(ErrorMessages.VideoFramePlayException, ""))
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        public VideoFramePlayException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.VideoFramePlayException, conParams.ip))
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        public VideoFramePlayException(Exception inner)
            : base(string.Format(ErrorMessages.VideoFramePlayException, ""), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        public VideoFramePlayException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.VideoFramePlayException, conParams.ip), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        protected VideoFramePlayException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Every public constructor sets OnlyLocal. None of them omits the context argument, so the
    /// template's {0} always receives either an ip or a player id.
    /// </summary>
    [Serializable]
    public class VideoPlayerDisposeException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        public VideoPlayerDisposeException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.VideoPlayerDisposeException, conParams.ip))
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        public VideoPlayerDisposeException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.VideoPlayerDisposeException, conParams.ip), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        /// <summary>
        /// playerId occupies the same {0} slot that the other overloads fill with the camera ip.
        /// This is for callers that identify the player by id rather than by connection parameters.
        /// </summary>
        public VideoPlayerDisposeException(string playerId, Exception inner)
            : base(string.Format(ErrorMessages.VideoPlayerDisposeException, playerId), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        protected VideoPlayerDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Both public constructors require connection parameters and format conParams.ip into {0}.
    /// </summary>
    [Serializable]
    public class VideoPlayerInitException : BaseApplicationException
    {
        public VideoPlayerInitException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.VideoPlayerInitException, conParams.ip))
        {
        }
        public VideoPlayerInitException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.VideoPlayerInitException, conParams.ip), inner)
        {
        }
        protected VideoPlayerInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
     }

    /// <summary>
    /// Fixed-message BaseApplicationException with optional inner exception.
    /// </summary>
    [Serializable]
    public class VideoPlayerManagementException : BaseApplicationException
    {
        public VideoPlayerManagementException()
            : base(ErrorMessages.VideoPlayerManagementException)
        {
        }
        public VideoPlayerManagementException(Exception inner)
            : base(ErrorMessages.VideoPlayerManagementException, inner)
        {
        }
        protected VideoPlayerManagementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// paramNames is a single preformatted string placed in {0}. To report several parameters, the
    /// caller joins them first, for example "Width, Height". Both public constructors set
    /// OnlyLocal.
    /// </summary>
    [Serializable]
    public class VideoPlayerParamsSettingException : Peldatro.DifferentPublishExceptions.DifferentPublishException { 
        public VideoPlayerParamsSettingException(string paramNames)
            : base(string.Format(ErrorMessages.VideoPlayerParamsSettingException, paramNames))
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        public VideoPlayerParamsSettingException(string paramNames, Exception inner)
            : base(string.Format(ErrorMessages.VideoPlayerParamsSettingException, paramNames), inner)
        {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }
        protected VideoPlayerParamsSettingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Same four constructor shapes as FramePlayException. The overloads without conParams format
    /// {0} as an empty string.
    /// </summary>
    [Serializable]
    public class VideoPlayerStartException : BaseApplicationException
    {
        public VideoPlayerStartException()
            : base(string.Format(ErrorMessages.VideoPlayerStartException, ""))
        {
        }
        public VideoPlayerStartException(VideoSource.ConString conParams)
            : base(string.Format(ErrorMessages.VideoPlayerStartException, conParams.ip))
        {
        }
        public VideoPlayerStartException(Exception inner)
            : base(string.Format(ErrorMessages.VideoPlayerStartException, ""), inner)
        {
        }
        public VideoPlayerStartException(VideoSource.ConString conParams, Exception inner)
            : base(string.Format(ErrorMessages.VideoPlayerStartException, conParams.ip), inner)
        {
        }
        protected VideoPlayerStartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Its only public constructor requires inner, so this type always wraps an underlying failure
    /// and records the full display geometry involved.
    /// </summary>
    [Serializable]
    public class SetDisplayedAreaException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// Five values fill {0} to {4} in order. dArea and videoPanelSize are formatted through
        /// their ToString, the two resolutions contribute their Representation strings, and Scale
        /// is inserted as given.
        /// </summary>
        public SetDisplayedAreaException(System.Drawing.RectangleF dArea, System.Drawing.Size videoPanelSize,
            Peldatro.AudioVideoFormats.VideoResolution Resolution, Peldatro.AudioVideoFormats.VideoResolution OverleyResolution, string Scale, Exception inner)
            : base(string.Format(ErrorMessages.SetDisplayedAreaException, dArea, videoPanelSize, Resolution.Representation, OverleyResolution.Representation, Scale), inner)
        {
            // Set after the base constructor, like the other OnlyLocal types.
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.OnlyLocal;
        }

        /// <summary>
        /// As in the other OnlyLocal types, deserialization does not reassign publishVariant.
        /// </summary>
        protected SetDisplayedAreaException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
