/*
 * Defines two serializable exceptions based on DifferentPublishException. Each one takes its
 * message from ErrorMessages and can wrap an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class ParseResolutionException : DifferentPublishExceptions.DifferentPublishException
    {
        public ParseResolutionException()
            : base(ErrorMessages.ParseResolutionException)
        { }

        public ParseResolutionException(Exception inner)
            : base(ErrorMessages.ParseResolutionException, inner)
        { }

        /// <summary>
        /// The representation is added after a space, so "abc" gives the base message followed by "
        /// abc".
        /// </summary>
        public ParseResolutionException(string representation, Exception inner)
            : base(ErrorMessages.ParseResolutionException + " " + representation, inner)
        { }

        /// <summary>
        /// Used when deserializing; it passes the stored data straight to the base.
        /// </summary>
        protected ParseResolutionException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class FiledFillMasegeException : DifferentPublishExceptions.DifferentPublishException
    {
        public FiledFillMasegeException()
            : base(ErrorMessages.FiledFillMasegeException)
        {
            // Each public constructor sets OnlyPublish explicitly. The serialization constructor
            // below leaves publishVariant to the base constructor.
            publishVariant = DifferentPublishExceptions.PublishVariants.OnlyPublish;
        }

        public FiledFillMasegeException(Exception inner)
            : base(ErrorMessages.FiledFillMasegeException, inner)
        {
            publishVariant = DifferentPublishExceptions.PublishVariants.OnlyPublish;
        }

        protected FiledFillMasegeException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context) { }
    }
}
