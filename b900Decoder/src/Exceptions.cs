/*
 * Exceptions thrown by the decoders, each taking its message text from the ErrorMessages
 * resources. Initialization and mode errors derive from BaseApplicationException. Frame-level
 * errors derive from DifferentPublishException and format their messages with the sizes involved.
 * Each type also has the protected serialization constructor a [Serializable] exception needs to
 * be rebuilt after serialization.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;

namespace b900Decoder
{
    /// <summary>
    /// Thrown when the native audio decoder handle comes back zero, or wrapping the exception
    /// thrown by its init call.
    /// </summary>
    [Serializable]
    public class AudioDecoderInitException : BaseApplicationException
    {
        public AudioDecoderInitException()
            : base(ErrorMessages.AudioDecoderInitException)
        {}

        public AudioDecoderInitException(Exception inner)
            : base(ErrorMessages.AudioDecoderInitException, inner)
        {}

        protected AudioDecoderInitException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) {}
    }

    [Serializable]
    public class AudioEncoderInitException : BaseApplicationException
    {
        public AudioEncoderInitException()
            : base(ErrorMessages.AudioEncoderInitException)
        {}

        public AudioEncoderInitException(Exception inner)
            : base(ErrorMessages.AudioEncoderInitException, inner)
        {}

        protected AudioEncoderInitException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) {}
    }

    [Serializable]
    public class CompoundAudioFrameBuildException : DifferentPublishException
    {
        /// <summary>
        /// Formats the resource text with subframeSize in the first placeholder and
        /// encodedFrameSize in the second.
        /// </summary>
        public CompoundAudioFrameBuildException(int subframeSize, int encodedFrameSize, Exception inner)
            : base(
            string.Format(ErrorMessages.CompoundAudioFrameBuildException, subframeSize, encodedFrameSize),
            inner)
        { }

        protected CompoundAudioFrameBuildException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) {}
    }

    /// <summary>
    /// Thrown when setting the video decoder's output stride and format fails, either by a nonzero
    /// native result or by an exception, which is then kept as the inner exception.
    /// </summary>
    [Serializable]
    public class SetVideoDecoderModeException : BaseApplicationException
    {
        public SetVideoDecoderModeException()
            : base(ErrorMessages.SetVideoDecoderModeException)
        { }

        public SetVideoDecoderModeException(Exception inner)
            : base(ErrorMessages.SetVideoDecoderModeException, inner)
        { }

        protected SetVideoDecoderModeException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }


    /// <summary>
    /// Thrown when the native video decoder cannot be created or its H.264 mode cannot be set.
    /// </summary>
    [Serializable]
    public class VideoDecoderInitException : BaseApplicationException
    {
        public VideoDecoderInitException()
            : base(ErrorMessages.VideoDecoderInitException)
        { }

        public VideoDecoderInitException(Exception inner)
            : base(ErrorMessages.VideoDecoderInitException, inner)
        { }

        protected VideoDecoderInitException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) {}
    }

    [Serializable]
    public class VideoFrameDecodingException : DifferentPublishException
    {
        /// <summary>
        /// The frame size fills the message's single placeholder. Both public constructors set
        /// publishVariant to ShowOnlyFirstExceptionAfterTime; the serialization constructor does
        /// not set it.
        /// </summary>
        public VideoFrameDecodingException(int beforeSize)
            : base(
            string.Format(ErrorMessages.VideoFrameDecodingException, beforeSize))
        { 
            publishVariant = PublishVariants.ShowOnlyFirstExceptionAfterTime;
        }

        public VideoFrameDecodingException(int beforeSize, Exception inner)
            : base(
            string.Format(ErrorMessages.VideoFrameDecodingException, beforeSize),
            inner)
        {
            publishVariant = PublishVariants.ShowOnlyFirstExceptionAfterTime;
        }

        protected VideoFrameDecodingException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) {}
    }
}
