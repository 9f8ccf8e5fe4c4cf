/*
 * Signals a pixel format name that wasn't recognised. The name is inserted into the ErrorMessages
 * template, with or without an inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class UnrecognizedPixelFormatException : BaseApplicationException
    {
        public UnrecognizedPixelFormatException(string pixelFormat)
            : base(string.Format(ErrorMessages.UnrecognizedPixelFormatException, pixelFormat)) { }
        public UnrecognizedPixelFormatException(string pixelFormat, Exception inner)
            : base(string.Format(ErrorMessages.UnrecognizedPixelFormatException, pixelFormat), inner) { }
        /// <summary>
        /// Deserialization goes through this constructor, which passes everything to the base
        /// class.
        /// </summary>
        protected UnrecognizedPixelFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
