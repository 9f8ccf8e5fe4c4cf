/*
 * Exception types for failures in camera audio, camera connection, intercom replies, playback
 * restore and the audio pipe, each deriving from DifferentPublishException. Each constructor
 * builds its message by formatting a template from the ErrorMessages resources. The template is
 * filled with context such as the camera address and HTTP port, a source line number taken from a
 * stack trace, a place string from the caller, or the stream format on each side. Every
 * constructor apart from the protected serialization ones passes on any inner exception and sets
 * publishVariant to ManualPublish. The serialization constructors leave that state to the base
 * class.
 */
namespace Peldatro.Intercom
{
    using System;
    using System.Diagnostics;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    using Peldatro.Camera;
    using Peldatro.Player;
    using Peldatro.ApplicationEnviroment;
    using Peldatro.DifferentPublishExceptions;

    using VideoSource;
    using Peldatro.AudioVideoFormats;

    #region Camera exceptions
    /// <summary>
    /// The template's four argument slots receive, in order, the camera address, the HTTP port, a
    /// source line number and the place string.
    /// </summary>
    [Serializable]
    public class StartAudioOutException : DifferentPublishException
    {
        /// <summary>
        /// With no camera, the address and port are empty. The line number comes from frame 0 of a
        /// stack trace taken inside this constructor, so it points into this constructor and not at
        /// the caller. GetFileLineNumber gives 0 when no debug symbols are present.
        /// </summary>
        public StartAudioOutException(String place)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioOutException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(true).GetFrame(0).GetFileLineNumber(),
                        place))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// Here place is absent, so an empty place follows the address, port and line number.
        /// </summary>
        public StartAudioOutException(IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioOutException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        String.Empty),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        /// <summary>
        /// Both arguments are dereferenced: camera.conString supplies the address and port, and
        /// inner must have been thrown, because frame 0 of its trace is used directly and gives the
        /// line where it was raised.
        /// </summary>
        public StartAudioOutException(String place, IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioOutException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// Without a camera, the address and port slots are empty, but the line number still comes
        /// from where inner was thrown.
        /// </summary>
        public StartAudioOutException(String place, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioOutException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// Restores state through the base class only; publishVariant is not set here.
        /// </summary>
        protected StartAudioOutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Built like StartAudioOutException, with the same argument order in every overload.
    /// </summary>
    [Serializable]
    public class StopAudioOutException : DifferentPublishException
    {
        /// <summary>
        /// The same slot layout as the start case, filled into the StopAudioOutException template.
        /// </summary>
        public StopAudioOutException(String place)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioOutException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(true).GetFrame(0).GetFileLineNumber(),
                        place))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// The camera supplies the address and port; the line comes from inner's throw site, and
        /// the place slot is empty.
        /// </summary>
        public StopAudioOutException(IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioOutException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        String.Empty),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        public StopAudioOutException(String place, IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioOutException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        public StopAudioOutException(String place, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioOutException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        protected StopAudioOutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Built like StartAudioOutException, with the same argument order in every overload.
    /// </summary>
    [Serializable]
    public class StopAudioException : DifferentPublishException
    {
        /// <summary>
        /// Same four slots, filled into the StopAudioException template.
        /// </summary>
        public StopAudioException(String place)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(true).GetFrame(0).GetFileLineNumber(),
                        place))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// The camera and inner must be non-null for the same reasons as in the other audio
        /// exceptions.
        /// </summary>
        public StopAudioException(IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        String.Empty),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        public StopAudioException(String place, IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        public StopAudioException(String place, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StopAudioException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        protected StopAudioException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Built like StartAudioOutException, with the same argument order in every overload.
    /// </summary>
    [Serializable]
    public class StartAudioException : DifferentPublishException
    {
        /// <summary>
        /// Same four slots, filled into the StartAudioException template.
        /// </summary>
        public StartAudioException(String place)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(true).GetFrame(0).GetFileLineNumber(),
                        place))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        public StartAudioException(IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        String.Empty),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        public StartAudioException(String place, IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// The address and port are empty; the line comes from inner, and the place comes from the
        /// caller.
        /// </summary>
        public StartAudioException(String place, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.StartAudioException,
                        String.Empty,
                        String.Empty,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        protected StartAudioException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A port the device connection needs is not available.
    /// </summary>
    [Serializable]
    public class AvailablePortException : DifferentPublishException
    {
        /// <summary>
        /// Its only constructor is the protected serialization one, so instances come only from
        /// deserialization or from a derived type.
        /// </summary>
        protected AvailablePortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class CameraConnectException : DifferentPublishException
    {
        /// <summary>
        /// The address and port are passed as null here, and String.Format renders a null argument
        /// as an empty string.
        /// </summary>
        public CameraConnectException(String place)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.CameraConnectException,
                        null,
                        null,
                        new StackTrace(true).GetFrame(0).GetFileLineNumber(),
                        place))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        public CameraConnectException(String place, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.CameraConnectException,
                        null,
                        null,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// The place slot is left empty while the camera fills the address and port.
        /// </summary>
        public CameraConnectException(IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.CameraConnectException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        String.Empty),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// Only this overload prefixes the place with the localized Messages.Place word and a
        /// space.
        /// </summary>
        public CameraConnectException(String place, IAMCamera camera, Exception inner)
            : base(String.Format(Peldatro.Intercom.ErrorMessages.CameraConnectException,
                        camera.conString.ip,
                        camera.conString.HttpPort,
                        new StackTrace(inner, true).GetFrame(0).GetFileLineNumber(),
                        Messages.Place + " " + place),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        
        protected CameraConnectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    #endregion

    #region Intercom exceptions

    [Serializable]
    public class IntercomNoReplyException : DifferentPublishException
    {
        /// <summary>
        /// The message is the fixed resource text, with nothing formatted into it.
        /// </summary>
        public IntercomNoReplyException()
            : base(Peldatro.Intercom.ErrorMessages.IntercomNoReplyException)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        public IntercomNoReplyException(Exception inner)
            : base(Peldatro.Intercom.ErrorMessages.IntercomNoReplyException, inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        protected IntercomNoReplyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    [Serializable]
    public class RestorePlaybackException : DifferentPublishException
    {
        /// <summary>
        /// Slot 0 gets the source file name of inner's throw site followed directly by its line
        /// number, with no separator, built from two separate stack traces. A null camera or player
        /// is shown as the text "null", and the player is described through its ToString.
        /// </summary>
        public RestorePlaybackException(IAMCamera camera, IAMPlayer player, Exception inner)
            : base(String.Format(
                    Peldatro.Intercom.ErrorMessages.RestorePlaybackError,
                    new StackTrace(inner, true).GetFrame(0).GetFileName() + new StackTrace(inner, true).GetFrame(0).GetFileLineNumber().ToString(),
                    camera == null ? "null" : camera.conString.ip,
                    player == null ? "null" : player.ToString()),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        /// <summary>
        /// The caller's place string replaces the stack-derived location in slot 0; null camera and
        /// player are handled the same way.
        /// </summary>
        public RestorePlaybackException(String place, IAMCamera camera, IAMPlayer player, Exception inner)
            : base(String.Format(
                    Peldatro.Intercom.ErrorMessages.RestorePlaybackError,
                    place,
                    camera == null ? "null" : camera.conString.ip,
                    player == null ? "null" : player.ToString()),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        protected RestorePlaybackException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    
    [Serializable]
    public class GetVideoStreamWithTimeoutException : DifferentPublishException
    {
        /// <summary>
        /// Frame 0 is this constructor and frame 1 is the method that created the exception, so
        /// frame 2 names the method one level above that. The trace is taken without file info,
        /// because only the method name is used.
        /// </summary>
        public GetVideoStreamWithTimeoutException(Exception inner)
            : base(String.Format(
                    Peldatro.Intercom.ErrorMessages.GetVideoStreamWithTimeoutException,
                    new StackTrace().GetFrame(2).GetMethod().Name),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        protected GetVideoStreamWithTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    
    [Serializable]
    public class ReadAudioFileException : DifferentPublishException
    {
        /// <summary>
        /// A null waveFormat selects the AudioContentAbsentException template; otherwise the
        /// ReadAudioFileException template is used. Both templates get the same place, stream
        /// format text and byte count, and the wave format itself never appears in the message.
        /// </summary>
        public ReadAudioFileException(String place, WaveFormatEx waveFormat, Peldatro.AudioVideoFormats.StreamFormat streamFormat, Int64 totalBytes)
            : base(
                (waveFormat == null) ?
                    String.Format(
                        Peldatro.Intercom.ErrorMessages.AudioContentAbsentException,
                        place,
                        streamFormat.ToString(),
                        totalBytes
                        ) :
                    String.Format(
                        Peldatro.Intercom.ErrorMessages.ReadAudioFileException,
                        place,
                        streamFormat.ToString(),
                        totalBytes
                        ))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// Same template choice as the overload without inner, with inner passed to the base.
        /// </summary>
        public ReadAudioFileException(String place, WaveFormatEx waveFormat, Peldatro.AudioVideoFormats.StreamFormat streamFormat, Int64 totalBytes, Exception inner)
            : base(
                (waveFormat == null) ?
                    String.Format(
                        Peldatro.Intercom.ErrorMessages.AudioContentAbsentException,
                        place,
                        streamFormat.ToString(),
                        totalBytes
                        ) :
                    String.Format(
                        Peldatro.Intercom.ErrorMessages.ReadAudioFileException,
                        place,
                        streamFormat.ToString(),
                        totalBytes
                        ),
                inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        protected ReadAudioFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioPipeInitException : DifferentPublishException
    {
        /// <summary>
        /// Nine slots: the place, then input and output pairs for audio format, channel count,
        /// sample rate and bits per sample, in that order.
        /// </summary>
        public AudioPipeInitException(String place, CameraStream.StreamInfo inStreamInfo, CameraStream.StreamInfo outStreamInfo)
            : base(String.Format(
                        Peldatro.Intercom.ErrorMessages.AudioPipeInitException,
                        place,
                        inStreamInfo.AudioFormat,
                        outStreamInfo.AudioFormat,
                        inStreamInfo.AudioChannels,
                        outStreamInfo.AudioChannels,
                        inStreamInfo.AudioSamplesPerSec,
                        outStreamInfo.AudioSamplesPerSec,
                        inStreamInfo.AudioBitsPerSample,
                        outStreamInfo.AudioBitsPerSample))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        /// <summary>
        /// The same nine-slot message as the overload without inner, with inner kept as the cause.
        /// </summary>
        public AudioPipeInitException(String place, CameraStream.StreamInfo inStreamInfo, CameraStream.StreamInfo outStreamInfo, Exception inner)
            : base(String.Format(
                        Peldatro.Intercom.ErrorMessages.AudioPipeInitException,
                        place,
                        inStreamInfo.AudioFormat,
                        outStreamInfo.AudioFormat,
                        inStreamInfo.AudioChannels,
                        outStreamInfo.AudioChannels,
                        inStreamInfo.AudioSamplesPerSec,
                        outStreamInfo.AudioSamplesPerSec,
                        inStreamInfo.AudioBitsPerSample,
                        outStreamInfo.AudioBitsPerSample), 
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        protected AudioPipeInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ConvertAudioFileException : DifferentPublishException
    {
        /// <summary>
        /// The same nine-slot layout as AudioPipeInitException, filled into the conversion
        /// template.
        /// </summary>
        public ConvertAudioFileException(String place, CameraStream.StreamInfo inStreamInfo, CameraStream.StreamInfo outStreamInfo)
            : base(String.Format(
                        Peldatro.Intercom.ErrorMessages.ConvertAudioFileException,
                        place,
                        inStreamInfo.AudioFormat,
                        outStreamInfo.AudioFormat,
                        inStreamInfo.AudioChannels,
                        outStreamInfo.AudioChannels,
                        inStreamInfo.AudioSamplesPerSec,
                        outStreamInfo.AudioSamplesPerSec,
                        inStreamInfo.AudioBitsPerSample,
                        outStreamInfo.AudioBitsPerSample))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        public ConvertAudioFileException(String place, CameraStream.StreamInfo inStreamInfo, CameraStream.StreamInfo outStreamInfo, Exception inner)
            : base(String.Format(
                        Peldatro.Intercom.ErrorMessages.ConvertAudioFileException,
                        place,
                        inStreamInfo.AudioFormat,
                        outStreamInfo.AudioFormat,
                        inStreamInfo.AudioChannels,
                        outStreamInfo.AudioChannels,
                        inStreamInfo.AudioSamplesPerSec,
                        outStreamInfo.AudioSamplesPerSec,
                        inStreamInfo.AudioBitsPerSample,
                        outStreamInfo.AudioBitsPerSample),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        protected ConvertAudioFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    
    [Serializable]
    public class AudioPipeDeInitException : DifferentPublishException
    {
        /// <summary>
        /// The same nine-slot layout again, filled into the de-initialization template.
        /// </summary>
        public AudioPipeDeInitException(String place, CameraStream.StreamInfo inStreamInfo, CameraStream.StreamInfo outStreamInfo)
            :
            base(String.Format(
                    Peldatro.Intercom.ErrorMessages.AudioPipeDeInitException,
                    place,
                    inStreamInfo.AudioFormat,
                    outStreamInfo.AudioFormat,
                    inStreamInfo.AudioChannels,
                    outStreamInfo.AudioChannels,
                    inStreamInfo.AudioSamplesPerSec,
                    outStreamInfo.AudioSamplesPerSec,
                    inStreamInfo.AudioBitsPerSample,
                    outStreamInfo.AudioBitsPerSample))
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }
        /// <summary>
        /// Adds inner to the de-initialization message; the slot order does not change.
        /// </summary>
        public AudioPipeDeInitException(String place, CameraStream.StreamInfo inStreamInfo, CameraStream.StreamInfo outStreamInfo, Exception inner)
            :
            base(String.Format(
                    Peldatro.Intercom.ErrorMessages.AudioPipeDeInitException,
                    place,
                    inStreamInfo.AudioFormat,
                    outStreamInfo.AudioFormat,
                    inStreamInfo.AudioChannels,
                    outStreamInfo.AudioChannels,
                    inStreamInfo.AudioSamplesPerSec,
                    outStreamInfo.AudioSamplesPerSec,
                    inStreamInfo.AudioBitsPerSample,
                    outStreamInfo.AudioBitsPerSample),
                    inner)
        {
            this.publishVariant = PublishVariants.ManualPublish;
        }

        protected AudioPipeDeInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    #endregion
}
