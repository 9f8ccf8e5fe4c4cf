/*
 * Exception for a low/high pair that does not form a valid range, with integer and floating-point
 * overloads that share one format string and both set the Print publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class RangeInvalidException : DifferentPublishException
    {
        public RangeInvalidException(int low, int high) : base(string.Format(ErrorMessages.RangeInvalidException, low, high))
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// The doubles are formatted by string.Format with the current culture, so decimal
        /// separators follow that culture.
        /// </summary>
        public RangeInvalidException(double low, double high) : base(string.Format(ErrorMessages.RangeInvalidException, low, high))
        {
            publishVariant = PublishVariants.Print;
        }
        protected RangeInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
