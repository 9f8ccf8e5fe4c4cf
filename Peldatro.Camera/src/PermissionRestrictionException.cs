/*
 * Formats the PermissionRestrictionException resource with the connection's ip and a
 * UserSecurityLevelType value into a BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class PermissionRestrictionException : BaseApplicationException
    {
        /// <summary>
        /// ip fills the first placeholder and level the second. connParams must be non-null because
        /// ip is read directly.
        /// </summary>
        public PermissionRestrictionException(ConString connParams, UserSecurityLevelType level)
            : base(String.Format(ErrorMessages.PermissionRestrictionException, connParams.ip, level))
        { }

        protected PermissionRestrictionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
