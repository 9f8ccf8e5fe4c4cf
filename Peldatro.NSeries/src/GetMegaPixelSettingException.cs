using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// The exception is thrown when reading the parameters of the associated sensor by the camera
    /// </summary>
    [Serializable()]
    public class GetMegaPixelSettingException : DifferentPublishException
    {
        public GetMegaPixelSettingException(VideoSource.ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.GetMegaPixelSettingException, conString.ip), inner) { }

        protected GetMegaPixelSettingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
