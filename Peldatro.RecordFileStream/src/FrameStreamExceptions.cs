/*
 * Exception types for failures in frame streams, playlists, file-name parsing and MP4 atom
 * reading. Each public constructor builds its message by formatting a resource string from
 * ErrorMessages with its arguments as positional placeholders and, where given, keeps the causing
 * exception as the inner exception. Every class deriving from DifferentPublishException sets
 * publishVariant in each public constructor, to LogWarn in all but
 * UnexpectedESDescriptorException, which uses Internal. Each class is Serializable, and its
 * protected serialization constructor only forwards to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Peldatro.AudioVideoFormats;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Formats frameType as argument 0 and memorySize as argument 1; string.Format without a
    /// provider renders the number with the current culture.
    /// </summary>
    [Serializable]
    public class AllocFrameMemoryException : DifferentPublishException
    {
		public AllocFrameMemoryException(string frameType, int memorySize)
				: base(string.Format(ErrorMessages.AllocFrameMemoryException , frameType, memorySize))
		{
			// Set in the body because none of the base calls here take a variant; every
			// constructor repeats the assignment, so a new constructor must set it as well.
			publishVariant = PublishVariants.LogWarn;
		}

		public AllocFrameMemoryException(string frameType, int memorySize, System.Exception inner)
            : base(string.Format(ErrorMessages.AllocFrameMemoryException, frameType, memorySize), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected AllocFrameMemoryException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Has no constructor without an inner exception, so every instance carries the subscriber
    /// failure that caused it.
    /// </summary>
    [Serializable]
    public class FileDeleteSubscribersProcessingException : DifferentPublishException
    {
		public FileDeleteSubscribersProcessingException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.FileDeleteSubscribersProcessingException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FileDeleteSubscribersProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Derives from ApplicationException rather than DifferentPublishException, so it carries no
    /// publish variant at all.
    /// </summary>
    [Serializable]
    public class FileNameByTimeException : System.ApplicationException
    {
        /// <summary>
        /// The time is written day.month.year then 24-hour hour:minute:second; in .NET custom
        /// formats ':' becomes the current culture's time separator while '.' stays literal.
        /// </summary>
        public FileNameByTimeException(System.DateTime time)
            : base(string.Format(ErrorMessages.FileNameByTimeException, time.ToString("dd.MM.yyyy HH:mm:ss"))) { }

        public FileNameByTimeException(System.DateTime time, Exception inner)
            : base(string.Format(ErrorMessages.FileNameByTimeException, time.ToString("dd.MM.yyyy HH:mm:ss")), inner) { }

        protected FileNameByTimeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Both public constructors put fileName into placeholder 0; only the second one attaches a
    /// cause.
    /// </summary>
    [Serializable]
    public class FileNameParsingException : DifferentPublishException
    {
		public FileNameParsingException(string fileName)
				: base(string.Format(ErrorMessages.FileNameParsingException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public FileNameParsingException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.FileNameParsingException , fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FileNameParsingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Raised with or without a cause; fileName is the only format argument.
    /// </summary>
    [Serializable]
    public class FileStartPlaySubscribersProcessingException : DifferentPublishException
    {
		public FileStartPlaySubscribersProcessingException(string fileName)
				: base(string.Format(ErrorMessages.FileStartPlaySubscribersProcessingException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public FileStartPlaySubscribersProcessingException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.FileStartPlaySubscribersProcessingException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FileStartPlaySubscribersProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// fileName is the only format argument and the variant is LogWarn in both public constructors.
    /// </summary>
    [Serializable]
    public class FilesByPlaylistLoadingException : DifferentPublishException
    {
		public FilesByPlaylistLoadingException(string fileName)
				: base(string.Format(ErrorMessages.FilesByPlaylistLoadingException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public FilesByPlaylistLoadingException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.FilesByPlaylistLoadingException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FilesByPlaylistLoadingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Same shape as the playlist exceptions: fileName fills placeholder 0, with an optional inner
    /// exception.
    /// </summary>
    [Serializable]
    public class FramerateDeterminationException : DifferentPublishException
    {
		public FramerateDeterminationException(string fileName)
				: base(string.Format(ErrorMessages.FramerateDeterminationException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public FramerateDeterminationException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.FramerateDeterminationException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FramerateDeterminationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// source is the only format argument, and a cause must always be given.
    /// </summary>
    [Serializable]
    public class FrameStatisticObtainingException : DifferentPublishException
    {
		public FrameStatisticObtainingException(string source, System.Exception inner)
            : base(string.Format(ErrorMessages.FrameStatisticObtainingException, source), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FrameStatisticObtainingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class FrameStreamDisposeException : DifferentPublishException
    {
		/// <summary>
		/// frameSourceType is argument 0 and fileName argument 1, the reverse of
		/// LocalCopyFileException, so swapping the parameters swaps the texts in the message.
		/// </summary>
		public FrameStreamDisposeException(string frameSourceType, string fileName)
				: base(string.Format(ErrorMessages.FrameStreamDisposeException, frameSourceType, fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public FrameStreamDisposeException(string frameSourceType, string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.FrameStreamDisposeException, frameSourceType, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FrameStreamDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// fileName fills placeholder 0 in both public constructors, with an optional inner exception.
    /// </summary>
    [Serializable]
    public class FrameStreamException : DifferentPublishException
    {
		public FrameStreamException(string fileName)
				: base(string.Format(ErrorMessages.FrameStreamException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public FrameStreamException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.FrameStreamException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FrameStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class FrameStreamPositionMismatchException : DifferentPublishException
    {
		/// <summary>
		/// Expected position is argument 0 and actual argument 1; there is no overload that keeps a
		/// cause.
		/// </summary>
		public FrameStreamPositionMismatchException(long expectedPosition, long actualPosition) 
				: base(string.Format(ErrorMessages.FrameStreamPositionMismatchException , expectedPosition, actualPosition))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FrameStreamPositionMismatchException(SerializationInfo info, StreamingContext context) 
            : base(info, context) { }
    }

    [Serializable]
    public class FrameTypeMismatchException : DifferentPublishException
    {
		/// <summary>
		/// FrameType values are enums, which string.Format renders by member name, or as a number
		/// when the value has no defined name.
		/// </summary>
		public FrameTypeMismatchException(FrameType expectedType, FrameType actualType)
				: base(string.Format(ErrorMessages.FrameTypeMismatchException , expectedType, actualType))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FrameTypeMismatchException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class FrameWaiterGetAndSendFramesException : DifferentPublishException
    {
		/// <summary>
		/// frameType, rendered by enum name, is argument 0 and streamName argument 1; the inner
		/// exception is required.
		/// </summary>
		public FrameWaiterGetAndSendFramesException(FrameType frameType, string streamName, System.Exception inner)
                : base(string.Format(ErrorMessages.FrameWaiterGetAndSendFramesException , frameType, streamName),
                        inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected FrameWaiterGetAndSendFramesException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class GetVideoStreamDurationException : DifferentPublishException
    {
		/// <summary>
		/// Only a file-name constructor exists, so no cause can be attached.
		/// </summary>
		public GetVideoStreamDurationException(string fileName)
				: base(string.Format(ErrorMessages.GetVideoStreamDurationException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected GetVideoStreamDurationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class GopGroupCalculationException : DifferentPublishException
    {
		/// <summary>
		/// fileName is argument 0 and the failing calculation must be passed as the inner
		/// exception.
		/// </summary>
		public GopGroupCalculationException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.GopGroupCalculationException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected GopGroupCalculationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class LocalCopyFileException : DifferentPublishException
    {
		/// <summary>
		/// fileName is argument 0 and frameSourceType argument 1, with a required cause.
		/// </summary>
		public LocalCopyFileException(string fileName, string frameSourceType, System.Exception inner)
            : base(string.Format(ErrorMessages.LocalCopyFileException, fileName, frameSourceType), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected LocalCopyFileException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class MP4AtomHeadReadException : DifferentPublishException
    {
		/// <summary>
		/// The only message in this file used without string.Format, so any braces in its resource
		/// text appear literally.
		/// </summary>
		public MP4AtomHeadReadException()
				: base(ErrorMessages.MP4AtomHeadReadException)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public MP4AtomHeadReadException(System.Exception inner)
            : base(ErrorMessages.MP4AtomHeadReadException, inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected MP4AtomHeadReadException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class MP4AtomCreateException : DifferentPublishException
    {
		/// <summary>
		/// atomType is the only format argument, with an optional inner exception.
		/// </summary>
		public MP4AtomCreateException(string atomType)
				: base(string.Format(ErrorMessages.MP4AtomCreateException , atomType))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public MP4AtomCreateException(string atomType, System.Exception inner)
            : base(string.Format(ErrorMessages.MP4AtomCreateException, atomType), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected MP4AtomCreateException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class MP4SubatomParsingException : DifferentPublishException
    {
		/// <summary>
		/// Arguments run subatomType, atomType, fileName as placeholders 0, 1 and 2, and a cause is
		/// required.
		/// </summary>
		public MP4SubatomParsingException(string subatomType, string atomType, string fileName, System.Exception inner)
				: base(string.Format(ErrorMessages.MP4SubatomParsingException , subatomType, atomType, fileName),
                inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected MP4SubatomParsingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class NearIntraFrameFindException : DifferentPublishException
    {
        /// <summary>
        /// Delegates with an empty file name, so placeholder 1 receives empty text rather than
        /// null.
        /// </summary>
        public NearIntraFrameFindException(System.DateTime time)
            : this(time, "") { }

		/// <summary>
		/// The time uses the same day.month.year hour:minute:second text as
		/// FileNameByTimeException.
		/// </summary>
		public NearIntraFrameFindException(System.DateTime time, string fileName)
				: base(string.Format(ErrorMessages.NearIntraFrameFindException , time.ToString("dd.MM.yyyy HH:mm:ss"), fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

        /// <summary>
        /// Like the first overload, passes an empty file name while keeping the cause.
        /// </summary>
        public NearIntraFrameFindException(System.DateTime time, System.Exception inner)
            : this(time, "", inner) { }

        public NearIntraFrameFindException(System.DateTime time, string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.NearIntraFrameFindException, time.ToString("dd.MM.yyyy HH:mm:ss"), fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected NearIntraFrameFindException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class OnChangeFrameStreamEventHandledExcetion : DifferentPublishException
    {
		/// <summary>
		/// fileName is argument 0 and streamName argument 1; the inner exception is required.
		/// </summary>
		public OnChangeFrameStreamEventHandledExcetion(string fileName, string streamName, System.Exception inner)
            : base(string.Format(ErrorMessages.OnChangeFrameStreamEventHandledExcetion, fileName, streamName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected OnChangeFrameStreamEventHandledExcetion(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class OnLoadProgressChangedSubscriberException : DifferentPublishException
    {
		/// <summary>
		/// Wraps a failure of a load-progress subscriber; fileName is the only argument.
		/// </summary>
		public OnLoadProgressChangedSubscriberException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.OnLoadProgressChangedSubscriberException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected OnLoadProgressChangedSubscriberException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class OnLoadCompleteSubscriberException : DifferentPublishException
    {
		/// <summary>
		/// Wraps a failure of a load-complete subscriber; fileName is the only argument and a cause
		/// is required.
		/// </summary>
		public OnLoadCompleteSubscriberException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.OnLoadCompleteSubscriberException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected OnLoadCompleteSubscriberException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class PlaylistAutoRefreshException : DifferentPublishException
    {
		/// <summary>
		/// fileName fills placeholder 0, with an optional inner exception.
		/// </summary>
		public PlaylistAutoRefreshException(string fileName)
				: base(string.Format(ErrorMessages.PlaylistAutoRefreshException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public PlaylistAutoRefreshException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.PlaylistAutoRefreshException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected PlaylistAutoRefreshException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class PlaylistLoadException : DifferentPublishException
    {
		/// <summary>
		/// Same shape as the auto-refresh exception: one file-name argument and an optional cause.
		/// </summary>
		public PlaylistLoadException(string fileName)
				: base(string.Format(ErrorMessages.PlaylistLoadException , fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public PlaylistLoadException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.PlaylistLoadException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected PlaylistLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class ReadMetaDataException : DifferentPublishException
    {
		/// <summary>
		/// fileName is the only argument and the read failure must be passed as the inner
		/// exception.
		/// </summary>
		public ReadMetaDataException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.ReadMetaDataException, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected ReadMetaDataException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class SeekTimeInFrameStreamException : DifferentPublishException
    {
		/// <summary>
		/// cameraIP is argument 0 and fileName argument 1 in both public constructors.
		/// </summary>
		public SeekTimeInFrameStreamException(string cameraIP, string fileName)
				: base(string.Format(ErrorMessages.SeekTimeInFrameStreamException , cameraIP, fileName))
		{
			publishVariant = PublishVariants.LogWarn;
		}

		public SeekTimeInFrameStreamException(string cameraIP, string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.SeekTimeInFrameStreamException, cameraIP, fileName), inner)
		{
			publishVariant = PublishVariants.LogWarn;
		}

		protected SeekTimeInFrameStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class UnexpectedESDescriptorException : DifferentPublishException
    {
        /// <summary>
        /// tagValue is an int, formatted in decimal with the current culture by default.
        /// </summary>
        public UnexpectedESDescriptorException(int tagValue)
            : base(string.Format(ErrorMessages.UnexpectedESDescriptorException, tagValue))
        {
            // The one class in this file that publishes as Internal instead of LogWarn; its only
            // public constructor takes no inner exception.
            publishVariant = PublishVariants.Internal;
        }

        protected UnexpectedESDescriptorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
