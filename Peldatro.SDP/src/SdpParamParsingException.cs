using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.SDP
{
    /// <summary>
    /// Summary description for SdpParamParsingException.
    /// </summary>
    [Serializable]
    public class SdpParamParsingException : DifferentPublishException
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="SdpParamParsingException"/>
        /// class.
        /// </summary>
        /// <param name="parameter">Specifies the parameter causing the exception.</param>
        /// <param name="mediaType">Specifies the media type (audio, video).</param>
        public SdpParamParsingException(string parameter, string mediaType)
            : base(
                string.Format(
                    ErrorMessages.SdpParamParsingException, mediaType, 
                    parameter))
        {
            // Argument order is parameter then media type, the reverse of
            // SdpParamMissinsException, while the message format receives media type first;
            // callers must pass them in this order.
            this.publishVariant = PublishVariants.LogYes;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SdpParamParsingException"/>
        /// class.
        /// </summary>
        /// <param name="parameter">Specifies the parameter causing the exception.</param>
        /// <param name="mediaType">Specifies the media type (audio, video).</param>
        /// <param name="inner">The exception causing the current exception.</param>
        public SdpParamParsingException(string parameter, string mediaType, Exception inner)
            : base(
                string.Format(
                    ErrorMessages.SdpParamParsingException, mediaType, 
                    parameter), inner)
        {
            // Keeps the same log-on-publish setting whether or not an inner exception is wrapped.
            this.publishVariant = PublishVariants.LogYes;
        }

        /// <inheritdoc/>
        protected SdpParamParsingException(SerializationInfo info, StreamingContext context)
			: base(info, context)	{}
	}
}
