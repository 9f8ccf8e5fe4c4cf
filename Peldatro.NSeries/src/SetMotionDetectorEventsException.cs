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
        public SetMotionDetectorEventsException(VideoSource.ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.SetMotionDetectorEventsException, conString.ip), inner) { }

        protected SetMotionDetectorEventsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
