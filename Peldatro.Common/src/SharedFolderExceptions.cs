/*
 * Defines three serializable exceptions for failures when connecting or disconnecting a shared
 * folder. Each public constructor builds its message by formatting a template from ErrorMessages
 * with the values it is given. The protected constructors rebuild an exception during
 * deserialization.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    /// <summary>
    /// The shared folder path or the connection data are not valid.
    /// </summary>
    [Serializable]
    public class InvalidParametersFolderException : BaseApplicationException
    {
        public InvalidParametersFolderException(string resource)
            : base(String.Format(ErrorMessages.InvalidParametersFolderException, resource)) { }

        /// <summary>
        /// Rebuilds the exception from serialized state, so the stored message is used and no
        /// template is formatted.
        /// </summary>
        protected InvalidParametersFolderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Connecting a shared folder failed with a system error code.
    /// </summary>
    [Serializable]
    public class ConnectSharedFolderException : BaseApplicationException
    {
        /// <summary>
        /// The values reach the template as resource, user, errorCode, which is not the parameter
        /// order, so placeholder {0} is the resource.
        /// </summary>
        public ConnectSharedFolderException(string user, string resource, int errorCode)
            : base(String.Format(ErrorMessages.ConnectSharedFolderException, resource, user, errorCode)) { }

        /// <summary>
        /// Gives the same message as the three-argument form and keeps the underlying cause as the
        /// inner exception.
        /// </summary>
        public ConnectSharedFolderException(string user, string resource, int errorCode, Exception inner)
            : base(String.Format(ErrorMessages.ConnectSharedFolderException, resource, user, errorCode), inner) { }

        protected ConnectSharedFolderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Disconnecting a shared folder failed.
    /// </summary>
    [Serializable]
    public class DisconnectSharedFolderException : BaseApplicationException
    {
        /// <summary>
        /// The path fills placeholder {0}, and inner keeps the cause of the failure.
        /// </summary>
        public DisconnectSharedFolderException(string path, Exception inner)
            : base(String.Format(ErrorMessages.DisconnectSharedFolderException, path), inner) { }

        protected DisconnectSharedFolderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
