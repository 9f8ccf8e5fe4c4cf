/*
 * Declares the exception types the FFmpeg wrapper raises. Each one builds its message from the
 * ErrorMessages resource of the same name, mostly by passing its constructor arguments through
 * String.Format. Types deriving from BaseApplicationException carry only a message and an optional
 * inner exception. Types deriving from DifferentPublishException also set the inherited
 * publishVariant to PublishVariants.OnlyToLog in their message-building constructors, except
 * DataSizeExceedsBufferSizeException. Every type is Serializable and has a protected
 * (SerializationInfo, StreamingContext) constructor that only forwards to the base.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using Peldatro.AudioVideoFormats;


namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Fixed-message failure. Both public constructors read the resource when they run, and with
    /// Culture unset the lookup follows the thread's current UI culture.
    /// </summary>
    [Serializable]
    public class AddStreamsToOutputFormatException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public AddStreamsToOutputFormatException() : base(ErrorMessages.AddStreamsToOutputFormatException)
        {
        }

        public AddStreamsToOutputFormatException(Exception inner) : base(ErrorMessages.AddStreamsToOutputFormatException, inner)
        {
        }

        /// <summary>
        /// The runtime calls this constructor to rebuild the exception after serialization, and it
        /// adds nothing beyond the base.
        /// </summary>
        protected AddStreamsToOutputFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioDecoderCreationException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public AudioDecoderCreationException() : base(ErrorMessages.AudioDecoderCreationException)
        {
        }

        public AudioDecoderCreationException(Exception inner) : base(ErrorMessages.AudioDecoderCreationException, inner)
        {
        }

        protected AudioDecoderCreationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// First of the log-only types. publishVariant is assigned in the constructor body, after the
    /// base constructor has run, so it replaces any default the base sets.
    /// </summary>
    [Serializable]
    public class AudioDecoderDisposeException : DifferentPublishException
    {
        /// <summary>
        /// resource fills placeholder {0}. With the template shown in the resource comments, a
        /// resource of "codec context" yields "Audio decoder dispose exception than codec context".
        /// </summary>
        public AudioDecoderDisposeException(String resource) : base(String.Format(ErrorMessages.AudioDecoderDisposeException, resource))
        {
            // The assignment is repeated in each constructor rather than shared. A constructor
            // added later must make it too, or the exception keeps the base value.
            publishVariant = PublishVariants.OnlyToLog;
        }

        public AudioDecoderDisposeException(String resource, Exception inner) : base(String.Format(ErrorMessages.AudioDecoderDisposeException, resource), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        /// <summary>
        /// No publishVariant is assigned here, so after deserialization its value depends only on
        /// what the base restores.
        /// </summary>
        protected AudioDecoderDisposeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioEncoderCreationException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public AudioEncoderCreationException() : base(ErrorMessages.AudioEncoderCreationException)
        {
        }

        public AudioEncoderCreationException(Exception inner) : base(ErrorMessages.AudioEncoderCreationException, inner)
        {
        }

        protected AudioEncoderCreationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioEncoderDisposeException : DifferentPublishException
    {
        public AudioEncoderDisposeException(String resource) : base(String.Format(ErrorMessages.AudioEncoderDisposeException, resource))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }
        public AudioEncoderDisposeException(String resource, Exception inner) : base(String.Format(ErrorMessages.AudioEncoderDisposeException, resource), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected AudioEncoderDisposeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioEncodingException : DifferentPublishException
    {
        /// <summary>
        /// The resource text is used as is, without String.Format, so any braces in it appear
        /// literally.
        /// </summary>
        public AudioEncodingException() : base(ErrorMessages.AudioEncodingException)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }
        public AudioEncodingException(Exception inner) : base(ErrorMessages.AudioEncodingException, inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected AudioEncodingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioResamplerDisposeException : DifferentPublishException
    {
        public AudioResamplerDisposeException() : base(ErrorMessages.AudioResamplerDisposeException)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public AudioResamplerDisposeException(Exception inner) : base(ErrorMessages.AudioResamplerDisposeException, inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected AudioResamplerDisposeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioResamplingException : DifferentPublishException
    {
        public AudioResamplingException() : base(ErrorMessages.AudioResamplingException)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }
        public AudioResamplingException(Exception inner) : base(ErrorMessages.AudioResamplingException, inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected AudioResamplingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class CloseCodecException : DifferentPublishException
    {
        /// <summary>
        /// This is the only message-building constructor, so no cause can be attached. codec is
        /// formatted through its ToString into {0} and errorCode fills {1}, so an error code of -1
        /// ends the message with "error code -1.".
        /// </summary>
        public CloseCodecException(StreamFormat codec, Int32 errorCode) : base(String.Format(ErrorMessages.CloseCodecException, codec, errorCode))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected CloseCodecException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class CloseCodecTimeoutException : DifferentPublishException
    {
        /// <summary>
        /// Unlike CloseCodecException, the codec arrives as a string and is inserted into {0}
        /// unchanged.
        /// </summary>
        public CloseCodecTimeoutException(String codec) : base(String.Format(ErrorMessages.CloseCodecTimeoutException, codec))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public CloseCodecTimeoutException(String codec, Exception inner) : base(String.Format(ErrorMessages.CloseCodecTimeoutException, codec), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected CloseCodecTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class CodecNotFoundException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// A null codec still formats, because String.Format renders a null argument as an empty
        /// string, leaving the codec slot blank.
        /// </summary>
        public CodecNotFoundException(String codec) : base(String.Format(ErrorMessages.CodecNotFoundException, codec))
        {
        }

        public CodecNotFoundException(String codec, Exception inner) : base(String.Format(ErrorMessages.CodecNotFoundException, codec), inner)
        {
        }

        protected CodecNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class CodecOpeningException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// ("h264", -1) gives "Codec h264 opening exception, error code -1" with the template shown
        /// in the resource comments.
        /// </summary>
        public CodecOpeningException(String codec, Int32 errorCode) : base(String.Format(ErrorMessages.CodecOpeningException, codec, errorCode))
        {
        }

        public CodecOpeningException(String codec, Int32 errorCode, Exception inner) : base(String.Format(ErrorMessages.CodecOpeningException, codec, errorCode), inner)
        {
        }

        protected CodecOpeningException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class DeviceVideoFrameDecodingException : DifferentPublishException
    {
        /// <summary>
        /// Without connection parameters, {0} gets an empty string, so the device slot is blank
        /// rather than a literal "{0}".
        /// </summary>
        public DeviceVideoFrameDecodingException() : base(String.Format(ErrorMessages.DeviceVideoFrameDecodingException, ""))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        /// <summary>
        /// Only conParams.ip reaches the message. conParams must not be null, because the field is
        /// read while the base-constructor argument is built and a null reference throws
        /// NullReferenceException there.
        /// </summary>
        public DeviceVideoFrameDecodingException(ConString conParams) : base(String.Format(ErrorMessages.DeviceVideoFrameDecodingException, conParams.ip))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public DeviceVideoFrameDecodingException(Exception inner) : base(String.Format(ErrorMessages.DeviceVideoFrameDecodingException, ""), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public DeviceVideoFrameDecodingException(ConString conParams, Exception inner) : base(String.Format(ErrorMessages.DeviceVideoFrameDecodingException, conParams.ip), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected DeviceVideoFrameDecodingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fixed message, with no overload that takes an inner exception.
    /// </summary>
    [Serializable]
    public class EmptyFileNameException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public EmptyFileNameException() : base(ErrorMessages.EmptyFileNameException)
        {
        }

        protected EmptyFileNameException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FFmpegInternalException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// Both values describe an exception raised inside FFmpeg: its class name fills {0} and its
        /// message fills {1}. The text therefore names them even when no inner exception is passed.
        /// </summary>
        public FFmpegInternalException(String ffmpegExceptionClass, String ffmpegExceptionMessage) : base(String.Format(ErrorMessages.FFmpegInternalException, ffmpegExceptionClass, ffmpegExceptionMessage))
        {
        }

        public FFmpegInternalException(String ffmpegExceptionClass, String ffmpegExceptionMessage, Exception inner) : base(String.Format(ErrorMessages.FFmpegInternalException, ffmpegExceptionClass, ffmpegExceptionMessage), inner)
        {
        }

        protected FFmpegInternalException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FFmpegRtpMuxerCreatingException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// clientIP is inserted into {0} verbatim and is neither parsed nor checked.
        /// </summary>
        public FFmpegRtpMuxerCreatingException(String clientIP) : base(String.Format(ErrorMessages.FFmpegRtpMuxerCreatingException, clientIP))
        {
        }

        public FFmpegRtpMuxerCreatingException(String clientIP, Exception inner) : base(String.Format(ErrorMessages.FFmpegRtpMuxerCreatingException, clientIP), inner)
        {
        }

        protected FFmpegRtpMuxerCreatingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FileExtensionGetException : DifferentPublishException
    {
        /// <summary>
        /// fileName fills {0}, and the exception is marked log-only like the other dispose and
        /// helper failures.
        /// </summary>
        public FileExtensionGetException(String fileName) : base(String.Format(ErrorMessages.FileExtensionGetException, fileName))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public FileExtensionGetException(String fileName, Exception inner) : base(String.Format(ErrorMessages.FileExtensionGetException, fileName), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected FileExtensionGetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FileOutputFormatException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public FileOutputFormatException(String fileName) : base(String.Format(ErrorMessages.FileOutputFormatException, fileName))
        {
        }

        public FileOutputFormatException(String fileName, Exception inner) : base(String.Format(ErrorMessages.FileOutputFormatException, fileName), inner)
        {
        }

        protected FileOutputFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FileWriterDisposeException : DifferentPublishException
    {
        /// <summary>
        /// fileName fills {0} and resource fills {1}. Both are strings and nothing checks them, so
        /// swapped arguments produce a swapped message.
        /// </summary>
        public FileWriterDisposeException(String fileName, String resource) : base(String.Format(ErrorMessages.FileWriterDisposeException, fileName, resource))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public FileWriterDisposeException(String fileName, String resource, Exception inner) : base(String.Format(ErrorMessages.FileWriterDisposeException, fileName, resource), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected FileWriterDisposeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FormatContextCloseException : DifferentPublishException
    {
        public FormatContextCloseException(String resource) : base(String.Format(ErrorMessages.FormatContextCloseException, resource))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public FormatContextCloseException(String resource, Exception inner) : base(String.Format(ErrorMessages.FormatContextCloseException, resource), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected FormatContextCloseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class InvalidDecoderParametersException : DifferentPublishException
    {
        /// <summary>
        /// codec and resolution arrive already formatted as strings, so the caller decides how a
        /// resolution such as "1920x1080" is written.
        /// </summary>
        public InvalidDecoderParametersException(String codec, String resolution) : base(String.Format(ErrorMessages.InvalidDecoderParametersException, codec, resolution))
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        public InvalidDecoderParametersException(String codec, String resolution, Exception inner) : base(String.Format(ErrorMessages.InvalidDecoderParametersException, codec, resolution), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected InvalidDecoderParametersException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class AudioDecodingException : DifferentPublishException
    {
        /// <summary>
        /// The only constructor requires an inner exception. codecId fills {0} through its ToString
        /// and length fills {1}, so a length of 1024 ends the message with "1024 bytes of input.".
        /// </summary>
        public AudioDecodingException(FFmpeg52.CodecID codecId, int length, Exception inner)
            : base(String.Format(ErrorMessages.AudioDecodingException, codecId, length), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected AudioDecodingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class ColorSpaceConvertingException : DifferentPublishException
    {
        /// <summary>
        /// Short form for CommonPixelFormat values, where only the two formats reach the message.
        /// </summary>
        public ColorSpaceConvertingException(CommonPixelFormat srcFormat, CommonPixelFormat dstFormat, Exception inner)
            : base(String.Format(ErrorMessages.ColorSpaceConvertingException, srcFormat, dstFormat), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        /// <summary>
        /// Arguments fill {0} through {9} in parameter order, but the template reads them out of
        /// order, with the destination format {1} appearing after the area. Point and Size use
        /// their own ToString, for example "{X=0,Y=0}". Each line-size array is joined with commas,
        /// so {1920,960,960} prints as "1920,960,960", and a null array is replaced by an empty one
        /// and prints nothing.
        /// </summary>
        public ColorSpaceConvertingException(FFmpeg52.PixelFormat srcFormat, FFmpeg52.PixelFormat dstFormat, int srcWidth, int srcHeight,
            System.Drawing.Point areaLocation, System.Drawing.Size areaSize, int dstWidth, int dstHeight, int[] srcLinesize, int[] dstLinesize, Exception inner)
            : base(String.Format(ErrorMessages.ColorSpaceConvertingExceptionEx, srcFormat, dstFormat, srcWidth, srcHeight, areaLocation, areaSize,
                dstWidth, dstHeight, string.Join(",", srcLinesize ?? new int[0]), string.Join(",", dstLinesize ?? new int[0])), inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected ColorSpaceConvertingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class ColorSpaceConverterDisposeException : DifferentPublishException
    {
        /// <summary>
        /// Requires an inner exception, and the message has no placeholders.
        /// </summary>
        public ColorSpaceConverterDisposeException(Exception inner) : base(ErrorMessages.ColorSpaceConverterDisposeException, inner)
        {
            publishVariant = PublishVariants.OnlyToLog;
        }

        protected ColorSpaceConverterDisposeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class DataSizeExceedsBufferSizeException : DifferentPublishException
    {
        /// <summary>
        /// dataSize fills {0} and bufferSize fills {1}, so (4096, 2048) gives "Data size 4096
        /// exceeds the buffer size 2048.". Nothing here checks that the first value is larger.
        /// Unlike its neighbours it assigns no publishVariant, so it keeps the base value.
        /// </summary>
        public DataSizeExceedsBufferSizeException(int dataSize, int bufferSize)
            : base(String.Format(ErrorMessages.DataSizeExceedsBufferSizeException, dataSize, bufferSize))
        {
        }

        protected DataSizeExceedsBufferSizeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
