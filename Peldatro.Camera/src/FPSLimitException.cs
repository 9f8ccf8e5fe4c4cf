/*
 * Formats the FPSLimitException resource with a frames-per-second number instead of connection
 * data, and sets the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FPSLimitException : DifferentPublishException
    {
        /// <summary>
        /// fps is converted with ToString before formatting, so 30 is written as "30" in the first
        /// placeholder. Any int, including zero or negative, is accepted.
        /// </summary>
        public FPSLimitException(int fps)
            : base(String.Format(ErrorMessages.FPSLimitException, fps.ToString()))
        { publishVariant = PublishVariants.Global; }

        public FPSLimitException(int fps, Exception inner)
            : base(String.Format(ErrorMessages.FPSLimitException, fps.ToString()), inner)
        { publishVariant = PublishVariants.Global; }

        protected FPSLimitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
