/*
 * Defines the exceptions raised by the record file stream code. Most constructors build their
 * message by formatting an ErrorMessages template with their arguments, then pass it to the base
 * type, along with an inner exception when one is given. Types derived from
 * DifferentPublishException also set publishVariant to PublishVariants.SoundCardAsyncPublish in
 * every constructor except the serialization one. Types derived from BaseApplicationException set
 * nothing beyond the message. Each type has a protected serialization constructor that only
 * forwards to its base.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.DifferentPublishExceptions;
using Peldatro.RecordFileStreamBase;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Carries the requested position in its message, either as a raw number or as a time of day.
    /// </summary>
    [Serializable]
    public class SetCurrentPositionException : DifferentPublishException
    {
        public SetCurrentPositionException(Int64 position)
            : base(string.Format(ErrorMessages.SetCurrentPositionException, position))
        {
            // The constructor body runs after the base constructor, so this assignment replaces
            // any publish variant the base type set.
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        public SetCurrentPositionException(Int64 position, Exception inner)
            : base(string.Format(ErrorMessages.SetCurrentPositionException, position), inner)
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        /// <summary>
        /// Only the time of day is formatted, for example 14:05:09.250. The date part of time is
        /// dropped, so the same time on two different days gives the same message.
        /// </summary>
        public SetCurrentPositionException(DateTime time, Exception inner)
            : base(string.Format(ErrorMessages.SetCurrentPositionException, time.ToString("HH:mm:ss.fff")), inner)
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        /// <summary>
        /// Sets no publishVariant itself, so its value after deserialization depends only on what
        /// the base type restores.
        /// </summary>
        protected SetCurrentPositionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Puts the name of the snapshot file that failed to load into the message.
    /// </summary>
    [Serializable]
    public class SnapshotLoadException : DifferentPublishException
    {
        public SnapshotLoadException(String fileName)
            : base(string.Format(ErrorMessages.SnapshotLoadException, fileName))
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        public SnapshotLoadException(String fileName, Exception inner)
            : base(string.Format(ErrorMessages.SnapshotLoadException, fileName), inner)
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        protected SnapshotLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class StreamForwardOpenException : DifferentPublishException
    {
        /// <summary>
        /// Uses the template as the message directly, with no formatting step.
        /// </summary>
        public StreamForwardOpenException()
            : base(ErrorMessages.StreamForwardOpenException)
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        public StreamForwardOpenException(Exception inner)
            : base(ErrorMessages.StreamForwardOpenException, inner)
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        protected StreamForwardOpenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has no constructor that takes an inner exception, so it cannot wrap an underlying failure.
    /// </summary>
    [Serializable]
    public class StreamInfoNotFoundException : DifferentPublishException
    {
        public StreamInfoNotFoundException(String fileName)
            : base(string.Format(ErrorMessages.StreamInfoNotFoundException, fileName))
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        protected StreamInfoNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Unlike the types above, it derives from BaseApplicationException and sets no publish
    /// variant.
    /// </summary>
    [Serializable]
    public class UnknownContainerTypeException : BaseApplicationException
    {
        public UnknownContainerTypeException(String containerType)
            : base(string.Format(ErrorMessages.UnknownContainerTypeException, containerType))
        {
        }

        public UnknownContainerTypeException(String containerType, Exception inner)
            : base(string.Format(ErrorMessages.UnknownContainerTypeException, containerType), inner)
        {
        }

        protected UnknownContainerTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class UnknownPlaylistNameException : BaseApplicationException
    {
        /// <summary>
        /// Format is called with no arguments, so the template is used as written, apart from
        /// escaped braces such as {{ becoming {.
        /// </summary>
        public UnknownPlaylistNameException()
            : base(string.Format(ErrorMessages.UnknownPlaylistNameException))
        {
        }

        protected UnknownPlaylistNameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class UnknownRequestTypeException : BaseApplicationException
    {
        /// <summary>
        /// The Type argument is formatted through its ToString, which gives its full name, for
        /// example System.String.
        /// </summary>
        public UnknownRequestTypeException(Type requestType, String fileName)
            : base(string.Format(ErrorMessages.UnknownRequestTypeException, requestType, fileName))
        {
        }

        protected UnknownRequestTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class UnsupportedStreamFormatException : BaseApplicationException
    {
        public UnsupportedStreamFormatException(StreamFormat streamFormat)
            : base(string.Format(ErrorMessages.UnsupportedStreamFormatException, streamFormat))
        {
        }

        public UnsupportedStreamFormatException(StreamFormat streamFormat, Exception inner)
            : base(string.Format(ErrorMessages.UnsupportedStreamFormatException, streamFormat), inner)
        {
        }

        protected UnsupportedStreamFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class PreloadedPoolPreloadingException : BaseApplicationException
    {
        /// <summary>
        /// The four strings fill the template's placeholders in this order: pool name, initial
        /// file, next files, priority. The priority arrives already as text rather than as a
        /// number.
        /// </summary>
        public PreloadedPoolPreloadingException(String poolName, String initialFile, String nextFiles, String priority)
            : base(string.Format(ErrorMessages.PreloadedPoolPreloadingException, poolName, initialFile, nextFiles, priority))
        {
        }

        public PreloadedPoolPreloadingException(
            String poolName, String initialFile, String nextFiles, String priority, Exception inner)
            : base(string.Format(ErrorMessages.PreloadedPoolPreloadingException, poolName, initialFile, nextFiles, priority), inner)
        {
        }

        protected PreloadedPoolPreloadingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class PreloadedPoolBeginLoadFileException : BaseApplicationException
    {
        /// <summary>
        /// The argument order differs from PreloadedPoolPreloadingException: the file name comes
        /// first, then the pool name, then the priority. The template's placeholder indexes must
        /// follow this order.
        /// </summary>
        public PreloadedPoolBeginLoadFileException(String fileName, String poolName, String priority)
            : base(string.Format(ErrorMessages.PreloadedPoolBeginLoadFileException, fileName, poolName, priority))
        {
        }

        public
        PreloadedPoolBeginLoadFileException(String fileName, String poolName, String priority, Exception inner)
            : base(string.Format(ErrorMessages.PreloadedPoolBeginLoadFileException, fileName, poolName, priority), inner)
        {
        }

        protected PreloadedPoolBeginLoadFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class VideoStreamNotFoundException : DifferentPublishException
    {
        /// <summary>
        /// The only public constructor requires an inner exception, so this type is always raised
        /// while wrapping another failure.
        /// </summary>
        public VideoStreamNotFoundException(String fileName, Exception inner)
            : base(string.Format(ErrorMessages.VideoStreamNotFoundException, fileName), inner)
        {
            publishVariant = PublishVariants.SoundCardAsyncPublish;
        }

        protected VideoStreamNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Reports a stream object rather than formatted text, and carries no publish variant.
    /// </summary>
    [Serializable]
    public class PreloadedStreamUnloadedException : BaseApplicationException
    {
        /// <summary>
        /// This get-only property is assigned once, in the public constructor. It stays null on an
        /// instance built by the serialization constructor.
        /// </summary>
        public IFrameStream PreloadedStream { get; }

        /// <summary>
        /// The parameterless base constructor is used, so the message is whatever
        /// BaseApplicationException supplies by default. The stream reference is kept so a catcher
        /// can find out which stream was affected.
        /// </summary>
        public PreloadedStreamUnloadedException(IFrameStream source)
        {
            PreloadedStream = source;
        }

        protected PreloadedStreamUnloadedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
