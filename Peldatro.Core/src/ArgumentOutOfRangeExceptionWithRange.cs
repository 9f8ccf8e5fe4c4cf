/*
 * ArgumentOutOfRangeException whose message states the allowed low and high borders, alongside the
 * parameter name and actual value kept by the framework base.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;

namespace Peldatro
{
    [Serializable]
    public class ArgumentOutOfRangeExceptionWithRange : ArgumentOutOfRangeException
    {
        /// <summary>
        /// The format string gets only the two borders; the base class shows the actual value and
        /// the parameter name separately in its Message.
        /// </summary>
        public ArgumentOutOfRangeExceptionWithRange(string paramName, object actualValue, object rangeLowBorder, object rangeHighBorder) :
            base(paramName, actualValue, string.Format(ErrorMessages.ArgumentOutOfRangeExceptionWithRange, rangeLowBorder, rangeHighBorder))
        { }

        protected ArgumentOutOfRangeExceptionWithRange(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
