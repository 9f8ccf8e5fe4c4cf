/*
 * Public, serializable exception for access to a folder being denied; the message names the folder
 * and the original error is kept as inner.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class FolderUnauthorizedAccessException : BaseApplicationException
    {
        public FolderUnauthorizedAccessException (string folder, Exception inner)
            : base (String.Format(ErrorMessages.FolderUnauthorizedAccessException, folder), inner)
        { }

        /// <summary>
        /// Called by the runtime to rebuild a serialized instance; it only forwards to the base.
        /// </summary>
        protected FolderUnauthorizedAccessException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
