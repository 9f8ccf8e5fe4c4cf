/*
 * Exception whose message is built by formatting the given sequence-number text into
 * ErrorMessages.SequenceNumberMissingException; both public constructors set the inherited
 * publishVariant to SendJSONException.
 */
using System;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RTSP
{
    [Serializable()]
    public class SequenceNumberMissingException : DifferentPublishException
    {
        /// <summary>
        /// sequenceNumbers is one preformatted string dropped into the message template.
        /// </summary>
        public SequenceNumberMissingException(string sequenceNumbers)
            : base(String.Format(ErrorMessages.SequenceNumberMissingException, sequenceNumbers))
        {
            publishVariant = PublishVariants.SendJSONException;
        }

        public SequenceNumberMissingException(string sequenceNumbers, Exception inner)
            : base(String.Format(ErrorMessages.SequenceNumberMissingException, sequenceNumbers), inner)
        {
            publishVariant = PublishVariants.SendJSONException;
        }

        /// <summary>
        /// Deserialization constructor for the Serializable attribute; it leaves all state to the
        /// base class and assigns no publishVariant itself.
        /// </summary>
        protected SequenceNumberMissingException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
