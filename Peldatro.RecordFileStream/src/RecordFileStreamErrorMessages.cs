/*
 * Defines the exceptions that the record file stream code raises when checking parameters,
 * building or parsing frame metadata, reading frames, repairing files and handling temporary
 * files. Each class derives from DifferentPublishException and builds its message by filling a
 * template from ErrorMessages with string.Format and the constructor arguments. The two public
 * constructors of each class then set publishVariant to PublishVariants.Internal. The protected
 * constructors serve .NET serialization and leave publishVariant to whatever the base constructor
 * restores.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;


namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Raised with the file name as the template's {0}; a null file name formats as an empty
    /// string, because string.Format writes null arguments as empty text.
    /// </summary>
    [Serializable]
    public class CheckStreamParametersException : DifferentPublishException
    {
        public CheckStreamParametersException(string fileName)
            : base(string.Format(ErrorMessages.CheckStreamParametersException, fileName))
        {
            publishVariant = PublishVariants.Internal;
        }

        /// <summary>
        /// Same message as the one-argument form; the inner exception goes to the base so the
        /// original failure stays reachable through InnerException.
        /// </summary>
        public CheckStreamParametersException(string fileName, Exception inner)
            : base(string.Format(ErrorMessages.CheckStreamParametersException, fileName), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        /// <summary>
        /// Needed for [Serializable] to rebuild the exception from SerializationInfo; it does not
        /// assign publishVariant, so the value after deserialization depends on the base class.
        /// </summary>
        protected CheckStreamParametersException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Reports a failure to create frame stream metadata for a container; the container string
    /// fills the template's {0}.
    /// </summary>
    [Serializable]
    public class FrameStreamMetadataCreateException : DifferentPublishException
    {
        public FrameStreamMetadataCreateException(string container)
            : base(string.Format(ErrorMessages.FrameStreamMetadataCreateException, container))
        {
            publishVariant = PublishVariants.Internal;
        }

        public FrameStreamMetadataCreateException(string container, Exception inner)
            : base(string.Format(ErrorMessages.FrameStreamMetadataCreateException, container), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected FrameStreamMetadataCreateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Reports a failure to parse frame stream metadata; formed the same way as the create
    /// exception, with the container as {0}, and only the template key differs.
    /// </summary>
    [Serializable]
    public class FrameStreamMetadataParsingException : DifferentPublishException
    {
        public FrameStreamMetadataParsingException(string container)
            : base(string.Format(ErrorMessages.FrameStreamMetadataParsingException, container))
        {
            publishVariant = PublishVariants.Internal;
        }

        public FrameStreamMetadataParsingException(string container, Exception inner)
            : base(string.Format(ErrorMessages.FrameStreamMetadataParsingException, container), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected FrameStreamMetadataParsingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Takes two values: cameraIP fills {0} and fileName fills {1}. If the template refers to an
    /// index above {1}, string.Format throws FormatException while the exception is being built.
    /// </summary>
    [Serializable]
    public class FrameStatisticUpdateException : DifferentPublishException
    {
        public FrameStatisticUpdateException(string cameraIP, string fileName)
            : base(string.Format(ErrorMessages.FrameStatisticUpdateException, cameraIP, fileName))
        {
            publishVariant = PublishVariants.Internal;
        }

        public FrameStatisticUpdateException(string cameraIP, string fileName, Exception inner)
            : base(string.Format(ErrorMessages.FrameStatisticUpdateException, cameraIP, fileName), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected FrameStatisticUpdateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Only this class and TitleDataReadException offer no constructor that takes an inner
    /// exception, so callers cannot chain a cause through it.
    /// </summary>
    [Serializable]
    public class InvalidFrameSizeException : DifferentPublishException
    {
        /// <summary>
        /// The arguments are passed in the reverse order of the parameters: frameLength becomes {0}
        /// and fileName becomes {1}. For example, frameLength 4096 and file "a.rec" give "4096" in
        /// slot {0} and "a.rec" in slot {1}.
        /// </summary>
        public InvalidFrameSizeException(string fileName, int frameLength)
            : base(string.Format(ErrorMessages.InvalidFrameSizeException, frameLength, fileName))
        {
            publishVariant = PublishVariants.Internal;
        }

        protected InvalidFrameSizeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Reports a failure in a subscriber to a frame repair event; the file name is the only
    /// template argument, as {0}.
    /// </summary>
    [Serializable]
    public class OnFrameRepairSubscriberException : DifferentPublishException
    {
        public OnFrameRepairSubscriberException(string fileName)
            : base(string.Format(ErrorMessages.OnFrameRepairSubscriberException, fileName))
        {
            publishVariant = PublishVariants.Internal;
        }

        public OnFrameRepairSubscriberException(string fileName, Exception inner)
            : base(string.Format(ErrorMessages.OnFrameRepairSubscriberException, fileName), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected OnFrameRepairSubscriberException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Same two-argument layout as FrameStatisticUpdateException: cameraIP is {0} and fileName is
    /// {1}, with its own template.
    /// </summary>
    [Serializable]
    public class ReadingNextFrameException : DifferentPublishException
    {
        public ReadingNextFrameException(string cameraIP, string fileName)
            : base(string.Format(ErrorMessages.ReadingNextFrameException, cameraIP, fileName))
        {
            publishVariant = PublishVariants.Internal;
        }

        public ReadingNextFrameException(string cameraIP, string fileName, Exception inner)
            : base(string.Format(ErrorMessages.ReadingNextFrameException, cameraIP, fileName), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected ReadingNextFrameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Reports a failed file repair; the file name fills {0}.
    /// </summary>
    [Serializable]
    public class RepairFileException : DifferentPublishException
    {
        public RepairFileException(string fileName)
            : base(string.Format(ErrorMessages.RepairFileException, fileName))
        {
            publishVariant = PublishVariants.Internal;
        }

        public RepairFileException(string fileName, Exception inner)
            : base(string.Format(ErrorMessages.RepairFileException, fileName), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected RepairFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Takes no arguments. Its template is passed straight to the base without string.Format, so
    /// any braces in the text stay as written instead of being read as placeholders.
    /// </summary>
    [Serializable]
    public class TitleDataReadException : DifferentPublishException
    {
        public TitleDataReadException()
            : base(ErrorMessages.TitleDataReadException)
        {
            publishVariant = PublishVariants.Internal;
        }

        public TitleDataReadException(Exception inner)
            : base(ErrorMessages.TitleDataReadException, inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected TitleDataReadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Reports a failed copy or delete of a temporary file. fileName is {0} and frameSourceType is
    /// {1}, a string label chosen by the caller.
    /// </summary>
    [Serializable]
    public class TmpFileCopyDeleteException : DifferentPublishException
    {
        public TmpFileCopyDeleteException(string fileName, string frameSourceType)
            : base(string.Format(ErrorMessages.TmpFileCopyDeleteException, fileName, frameSourceType))
        {
            publishVariant = PublishVariants.Internal;
        }

        public TmpFileCopyDeleteException(string fileName, string frameSourceType, Exception inner)
            : base(string.Format(ErrorMessages.TmpFileCopyDeleteException, fileName, frameSourceType), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected TmpFileCopyDeleteException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Uses the same arguments as TmpFileCopyDeleteException but its own template, so callers can
    /// tell a copy or delete that ran out of time from one that failed outright.
    /// </summary>
    [Serializable]
    public class TmpFileCopyDeleteTimeoutException : DifferentPublishException
    {
        public TmpFileCopyDeleteTimeoutException(string fileName, string frameSourceType)
            : base(string.Format(ErrorMessages.TmpFileCopyDeleteTimeoutException, fileName, frameSourceType))
        {
            publishVariant = PublishVariants.Internal;
        }

        public TmpFileCopyDeleteTimeoutException(string fileName, string frameSourceType, Exception inner)
            : base(string.Format(ErrorMessages.TmpFileCopyDeleteTimeoutException, fileName, frameSourceType), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected TmpFileCopyDeleteTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Reports a failure to open a stream on a temporary file; fileName is {0} and frameSourceType
    /// is {1}.
    /// </summary>
    [Serializable]
    public class TmpFileStreamOpenException : DifferentPublishException
    {
        public TmpFileStreamOpenException(string fileName, string frameSourceType)
            : base(string.Format(ErrorMessages.TmpFileStreamOpenException, fileName, frameSourceType))
        {
            publishVariant = PublishVariants.Internal;
        }

        public TmpFileStreamOpenException(string fileName, string frameSourceType, Exception inner)
            : base(string.Format(ErrorMessages.TmpFileStreamOpenException, fileName, frameSourceType), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected TmpFileStreamOpenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// The counterpart for closing the temporary file stream. Argument order and placement match
    /// the open exception.
    /// </summary>
    [Serializable]
    public class TmpFileStreamCloseException : DifferentPublishException
    {
        public TmpFileStreamCloseException(string fileName, string frameSourceType)
            : base(string.Format(ErrorMessages.TmpFileStreamCloseException, fileName, frameSourceType))
        {
            publishVariant = PublishVariants.Internal;
        }

        public TmpFileStreamCloseException(string fileName, string frameSourceType, Exception inner)
            : base(string.Format(ErrorMessages.TmpFileStreamCloseException, fileName, frameSourceType), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected TmpFileStreamCloseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Carries progress as two long values: readBytes is {2} and totalBytes is {3}, after fileName
    /// {0} and frameSourceType {1}. For example, 1024 of 8192 bytes formats "1024" into {2} and
    /// "8192" into {3}.
    /// </summary>
    [Serializable]
    public class TmpFileStreamReadException : DifferentPublishException
    {
        public TmpFileStreamReadException(string fileName, string frameSourceType, long readBytes, long totalBytes)
            : base(string.Format(ErrorMessages.TmpFileStreamReadException, fileName, frameSourceType, readBytes, totalBytes))
        {
            publishVariant = PublishVariants.Internal;
        }

        /// <summary>
        /// Same four-slot message as the constructor above, plus the inner exception passed to the
        /// base.
        /// </summary>
        public TmpFileStreamReadException(string fileName, string frameSourceType, long readBytes, long totalBytes, Exception inner)
            : base(string.Format(ErrorMessages.TmpFileStreamReadException, fileName, frameSourceType, readBytes, totalBytes), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected TmpFileStreamReadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Reports a chunk whose size differs from the expected one: chunkName is {0}, actualSize {1}
    /// and expectedSize {2}. For example, a chunk read as 12 bytes where 16 were expected gives 12
    /// in {1} and 16 in {2}.
    /// </summary>
    [Serializable]
    public class UnexpectedChunkSizeException : DifferentPublishException
    {
        public UnexpectedChunkSizeException(string chunkName, int actualSize, int expectedSize)
            : base(string.Format(ErrorMessages.UnexpectedChunkSizeException, chunkName, actualSize, expectedSize))
        {
            publishVariant = PublishVariants.Internal;
        }

        /// <summary>
        /// Same message as the three-argument form; the inner exception is kept for the caller.
        /// </summary>
        public UnexpectedChunkSizeException(string chunkName, int actualSize, int expectedSize, Exception inner)
            : base(string.Format(ErrorMessages.UnexpectedChunkSizeException, chunkName, actualSize, expectedSize), inner)
        {
            publishVariant = PublishVariants.Internal;
        }

        protected UnexpectedChunkSizeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
