/*
 * Exception whose message is the ErrorMessages.CameraConnectionException text filled with the ip
 * address as the first argument and the login as the second. It derives from
 * BaseApplicationException and sets no publish variant. The protected constructor passes
 * serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class CameraConnectionException : BaseApplicationException
    {
        public CameraConnectionException(string ipAddress, string login)
            : base(String.Format(ErrorMessages.CameraConnectionException, ipAddress, login))
        {
        }

        public CameraConnectionException(string ipAddress, string login, Exception inner)
            : base(String.Format(ErrorMessages.CameraConnectionException, ipAddress, login), 
            inner)
        {
        }

        protected CameraConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
