/*
 * Reports a failure while simulating audio resampling. It uses the fixed ErrorMessages text,
 * requires an inner exception and marks publishing onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class SimulateAudioResamplingException : DifferentPublishException
    {
        public SimulateAudioResamplingException(Exception inner)
            : base(ErrorMessages.SimulateAudioResamplingException, inner)
        {
            // The public constructor is the only place publishVariant is set.
            publishVariant = PublishVariants.onlyOnce;
        }
        protected SimulateAudioResamplingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
