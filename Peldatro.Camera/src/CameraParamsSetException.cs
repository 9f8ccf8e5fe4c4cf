/*
 * Signals a failure to set camera parameters, putting the parameter names and the camera host into
 * the ErrorMessages template.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
    [Serializable]
    public class CameraParamsSetException : BaseApplicationException
    {
        /// <summary>
        /// A null conString is allowed and shows as "---" in place of the host; for example, names
        /// "brightness" produce the arguments "brightness" and "---".
        /// </summary>
        public CameraParamsSetException(ConString conString, string paramNames) : base(string.Format(ErrorMessages.CameraParamsSetException, paramNames, conString != null ? conString.Host : "---"))
        {
        }

        public CameraParamsSetException(ConString conString, string paramNames, Exception inner) : base(string.Format(ErrorMessages.CameraParamsSetException, paramNames, conString != null ? conString.Host : "---"), inner)
        {
        }

        protected CameraParamsSetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        } 
    }
}
