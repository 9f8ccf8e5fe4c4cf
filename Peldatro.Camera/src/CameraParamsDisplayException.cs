/*
 * Signals a failure to display camera parameters, putting the parameter names first and the camera
 * ip second into the ErrorMessages template.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
    [Serializable]
    public class CameraParamsDisplayException : BaseApplicationException
    {
        /// <summary>
        /// connParams.ip is read directly, with no null-conditional access, so a null connParams
        /// throws NullReferenceException while the message is being built.
        /// </summary>
        public CameraParamsDisplayException(ConString connParams, string paramNames) : base(string.Format(ErrorMessages.CameraParamsDisplayException, paramNames, connParams.ip))
        {
        }

        public CameraParamsDisplayException(ConString connParams, string paramNames, Exception inner) : base(string.Format(ErrorMessages.CameraParamsDisplayException, paramNames, connParams.ip), inner)
        {
        }

        protected CameraParamsDisplayException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        } 
    }
}
