/*
 * Defines the exceptions raised by the Intel IPP image code. Each derives from
 * DifferentPublishException and builds its message by filling a localized template from
 * ErrorMessages with the sizes, pixel formats, interpolation or IPP status involved. Every public
 * constructor sets publishVariant to PublishVariants.Suppress after the base call. Each type also
 * has a protected constructor that restores it from SerializationInfo.
 * IntelIPPFunctionFailedException describes one failed native call, while the other types name the
 * image operation; IntelIPPImage wraps the former as the InnerException of the latter.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;
using log4net;
using Peldatro.DifferentPublishExceptions;
using Peldatro.AudioVideoFormats;
using System.Drawing;


namespace Peldatro.IntelIPP
{
    /// <summary>
    /// Raised when an IPP call returns a negative status; being internal, code outside the assembly
    /// meets it through its base type, for example as the InnerException of
    /// IntelIPPImageCopyException.
    /// </summary>
    [Serializable]
    internal class IntelIPPFunctionFailedException : DifferentPublishException
    {
        /// <summary>
        /// The template receives the IPP function name as {0} and the returned status as {1}, so
        /// the message identifies both which call failed and how.
        /// </summary>
        public IntelIPPFunctionFailedException(string functionName, IntelIPPWrapper.IppStatus status, Exception inner = null)
            : base(String.Format(ErrorMessages.FunctionFailedException, functionName, status), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        /// <summary>
        /// Deserialization constructor required by the [Serializable] pattern; each exception type
        /// below repeats it for the same reason.
        /// </summary>
        protected IntelIPPFunctionFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    [Serializable]
    public class IntelIPPImageResizerInitException : DifferentPublishException
    {
        /// <summary>
        /// Source width and height fill {0} and {1}, destination width and height fill {2} and {3},
        /// and interpolation fills {4}; for example, 1920×1080 to 640×360 yields
        /// srcW=1920;srcH=1080;dstW=640;dstH=360.
        /// </summary>
        public IntelIPPImageResizerInitException(Size srcSize, Size dstSize,  IntelIPPImageResizerInterpolation interpolation,
            Exception inner = null)
            : base(String.Format(ErrorMessages.ImageResizerInitException,
                srcSize.Width, srcSize.Height, dstSize.Width, dstSize.Height, interpolation), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPImageResizerInitException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Carries the same arguments as the init exception but marks a failed resize run, so the two
    /// failures differ by type while reporting identical details.
    /// </summary>
    [Serializable]
    public class IntelIPPImageResizeException : DifferentPublishException
    {
        public IntelIPPImageResizeException(Size srcSize, Size dstSize, IntelIPPImageResizerInterpolation interpolation,
            Exception inner = null)
            : base(String.Format(ErrorMessages.ImageResizeException,
                srcSize.Width, srcSize.Height, dstSize.Width, dstSize.Height, interpolation), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPImageResizeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Signals a source and destination pixel format pair that has no conversion; only the two
    /// formats are passed, with no image size.
    /// </summary>
    [Serializable]
    public class IntelIPPPixelFormatConversionNotSupportedException : DifferentPublishException
    {
        public IntelIPPPixelFormatConversionNotSupportedException(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, Exception inner = null)
            : base(String.Format(ErrorMessages.PixelFormatConversionNotSupportedException,
                srcPixelFormat, dstPixelFormat), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPPixelFormatConversionNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class IntelIPPPixelFormatConverterInitException : DifferentPublishException
    {
        /// <summary>
        /// Formats go into {0} and {1}, and width and height into {2} and {3}; this type covers
        /// setting up the conversion.
        /// </summary>
        public IntelIPPPixelFormatConverterInitException(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat,
            Size size, Exception inner = null)
            : base(String.Format(ErrorMessages.PixelFormatConverterInitException,
                srcPixelFormat, dstPixelFormat, size.Width, size.Height), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPPixelFormatConverterInitException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class IntelIPPPixelFormatConvertException : DifferentPublishException
    {
        /// <summary>
        /// Same arguments and placeholder order as the converter init exception, but raised when
        /// the conversion itself fails.
        /// </summary>
        public IntelIPPPixelFormatConvertException(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat,
            Size size, Exception inner = null)
            : base(String.Format(ErrorMessages.PixelFormatConvertException,
                srcPixelFormat, dstPixelFormat, size.Width, size.Height), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPPixelFormatConvertException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class IntelIPPImageResizerAndConverterInitException : DifferentPublishException
    {
        /// <summary>
        /// Seven values are passed in this order: source size, destination size, source format,
        /// destination format, then interpolation.
        /// </summary>
        public IntelIPPImageResizerAndConverterInitException(Size srcSize, Size dstSize, CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, IntelIPPImageResizerInterpolation interpolation,
            Exception inner = null)
            : base(String.Format(ErrorMessages.ImageResizerAndConverterInitException,
                srcSize.Width, srcSize.Height, dstSize.Width, dstSize.Height, srcPixelFormat, dstPixelFormat, interpolation), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPImageResizerAndConverterInitException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class IntelIPPImageResizeAndConvertException : DifferentPublishException
    {
        /// <summary>
        /// Takes the same seven values as the combined init exception, in the same order, and marks
        /// a failed combined resize and conversion run.
        /// </summary>
        public IntelIPPImageResizeAndConvertException(Size srcSize, Size dstSize, CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, IntelIPPImageResizerInterpolation interpolation,
            Exception inner = null)
            : base(String.Format(ErrorMessages.ImageResizeAndConvertException,
                srcSize.Width, srcSize.Height, dstSize.Width, dstSize.Height, srcPixelFormat, dstPixelFormat, interpolation), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPImageResizeAndConvertException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class IntelIPPImageCopyException : DifferentPublishException
    {
        /// <summary>
        /// Only width and height are reported; IntelIPPImage.Copy uses this type to wrap every
        /// failure, passing the copied region size.
        /// </summary>
        public IntelIPPImageCopyException(Size size, Exception inner = null)
            : base(String.Format(ErrorMessages.ImageCopyException, size.Width, size.Height), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPImageCopyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class IntelIPPImageSetException : DifferentPublishException
    {
        /// <summary>
        /// Like the copy exception, it reports only width and height; IntelIPPImage.Set uses it to
        /// wrap its failures.
        /// </summary>
        public IntelIPPImageSetException(Size size, Exception inner = null)
            : base(String.Format(ErrorMessages.ImageSetException, size.Width, size.Height), inner)
        {
            publishVariant = PublishVariants.Suppress;
        }
        protected IntelIPPImageSetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
