/*
 * Reports a failure to convert a PIR detector packet to a byte array with a fixed resource
 * message. Only the public constructor marks it for de personam publishing; deserialization leaves
 * that to the base class.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.CameraStream
{
    [Serializable]
    public class PirDetectorPacketToByteArrayException : DifferentPublishException
    {
        public PirDetectorPacketToByteArrayException(Exception inner)
            : base(ErrorMessages.PirDetectorPacketToByteArrayException,
                   inner)
        {
            this.publishVariant = PublishVariants.OnlyPublishDePersonam;
        }

        protected PirDetectorPacketToByteArrayException(SerializationInfo info,
                                                StreamingContext context)
            : base(info, context) { }
    }
}
