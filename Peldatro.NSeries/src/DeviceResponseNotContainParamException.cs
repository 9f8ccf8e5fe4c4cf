using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    ///The exception is thrown when the camera response does not contain the requested parameter
    /// </summary>
    [Serializable()]
    public class DeviceResponseNotContainParamException : DifferentPublishException
    {
        public DeviceResponseNotContainParamException(VideoSource.ConString conString, string param)
            : base(string.Format(ErrorMessages.DeviceResponseNotContainParamException, conString.ip, param)) { }

        protected DeviceResponseNotContainParamException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
