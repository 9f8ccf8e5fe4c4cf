/*
 * Generic exception for an enum value the code did not expect; the message names the type argument
 * and the value, and the Print publish variant is set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class EnumValueIsUnexpectedException<EnumType> : DifferentPublishException
    {
        public EnumValueIsUnexpectedException(EnumType value) : base(string.Format(ErrorMessages.EnumValueIsUnexpectedException, typeof(EnumType), value))
        {
            publishVariant = PublishVariants.Print;
        }
        protected EnumValueIsUnexpectedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
