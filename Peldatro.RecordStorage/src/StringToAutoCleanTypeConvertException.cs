/*
 * Serializable exception, derived from DifferentPublishException, for a string that could not be
 * converted to an AutoCleanType. The string that failed is placed in the message.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class StringToAutoCleanTypeConvertException : DifferentPublishException
    {
        /// <summary>
        /// Both public constructors set publishVariant to publishAll after the base constructor has
        /// built the message.
        /// </summary>
        public StringToAutoCleanTypeConvertException(string autoCleanTypeStr)
            : base(string.Format(ErrorMessages.StringToAutoCleanTypeConvertException, autoCleanTypeStr))
        { publishVariant = PublishVariants.publishAll; }

        public StringToAutoCleanTypeConvertException(string autoCleanTypeStr, System.Exception inner)
            : base(string.Format(ErrorMessages.StringToAutoCleanTypeConvertException, autoCleanTypeStr), inner)
        { publishVariant = PublishVariants.publishAll; }

        /// <summary>
        /// Also sets publishAll after the base deserialization constructor, so a rebuilt instance
        /// ends with the same variant as a newly thrown one.
        /// </summary>
        protected StringToAutoCleanTypeConvertException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { publishVariant = PublishVariants.publishAll; }
    }
}
