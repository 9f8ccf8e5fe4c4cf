using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    ///  Represents an exception thrown in the case of errors in configuring the motion detection for a given camera
    /// </summary>
    [Serializable()]
    public class SetMotionDetectorEventsException : DifferentPublishException
    {
        protected SetMotionDetectorEventsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
