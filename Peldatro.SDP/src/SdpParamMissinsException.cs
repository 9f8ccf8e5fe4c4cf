using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SDP
{
    /// <summary>
    /// Summary description for SdpParamMissinsException.
    /// </summary>
    [Serializable]
    public class SdpParamMissinsException : DifferentPublishException
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="SdpParamMissinsException"/>
        /// class.
        /// </summary>
        /// <param name="mediaType">Specifies the media type (video, audio).</param>
        /// <param name="parameter">Specifies the missing parameter.</param>
        public SdpParamMissinsException(string mediaType, string parameter)
            : base(
                string.Format(
                    ErrorMessages.SdpParamMissinsException, mediaType, 
                    parameter))
        {
            // Both constructors mark the exception for logging, so a handler that honours the
            // publish variant records it rather than dropping it.
            publishVariant = PublishVariants.LogYes;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SdpParamMissinsException"/>
        /// class.
        /// </summary>
        /// <param name="mediaType">Specifies the media type (video, audio).</param>
        /// <param name="parameter">Specifies the missing parameter.</param>
        /// <param name="inner">The exception, that is the cause of the current
        /// exception.</param>
        public SdpParamMissinsException(string mediaType, string parameter, Exception inner)
            : base(
                string.Format(
                    ErrorMessages.SdpParamMissinsException, mediaType, 
                    parameter), inner)
        {
            // Same log-on-publish setting as the two-argument constructor, kept here so wrapping
            // an inner exception does not change how it is published.
            publishVariant = PublishVariants.LogYes;
        }

        /// <inheritdoc/>
        protected SdpParamMissinsException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}

    }
}
