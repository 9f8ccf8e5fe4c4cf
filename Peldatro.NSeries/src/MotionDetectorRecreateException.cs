using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using VideoSource;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Represents an exception thrown when the motion detector for PanTilt camera has failed to re-create
    /// </summary>
    [Serializable()]
    public class MotionDetectorRecreateException : BaseApplicationException
    {
        public MotionDetectorRecreateException(ushort port, ConString connectionParams, Exception inner) : base(string.Format(ErrorMessages.MotionDetectorRecreationError, connectionParams == null ? "" : connectionParams.ip, port) , inner) { }
        protected MotionDetectorRecreateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
