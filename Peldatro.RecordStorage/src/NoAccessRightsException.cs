/*
 * Public, serializable exception for a user who lacks rights on a folder. NoAccessRightsException
 * gets the user name first and the folder second.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;
using Peldatro.RecordStorage;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class NoAccessRightsException : BaseApplicationException
    {
        public NoAccessRightsException(string userName, string folder, Exception inner)
            : base(String.Format(ErrorMessages.NoAccessRightsException, userName, folder), inner)
        { }

        /// <summary>
        /// Deserialization constructor that the runtime calls; it only forwards to the base.
        /// </summary>
        protected NoAccessRightsException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
