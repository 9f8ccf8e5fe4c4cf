using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class RangeInvalidException : DifferentPublishException
    {
        public RangeInvalidException(int a, int b) : base(string.Format(ErrorMessages.RangeInvalidException, a, b))
        {
            publishVariant = PublishVariants.Print;
        }
        public RangeInvalidException(double a, double b) : base(string.Format(ErrorMessages.RangeInvalidException, a, b))
        {
            publishVariant = PublishVariants.Print;
        }
        protected RangeInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
