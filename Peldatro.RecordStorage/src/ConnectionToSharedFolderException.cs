/*
 * Public, serializable exception for a failed connection to a shared folder; the message names the
 * folder first and the login second.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class ConnectionToSharedFolderException : BaseApplicationException
    {
        /// <summary>
        /// Requires the causing exception, which becomes the inner exception.
        /// </summary>
        public ConnectionToSharedFolderException(string folder, string login, Exception inner)
            : base(String.Format(ErrorMessages.ConnectionToSharedFolderException, folder, login), inner)
        { }

        protected ConnectionToSharedFolderException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
