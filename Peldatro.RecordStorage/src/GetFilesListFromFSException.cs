/*
 * Internal, serializable exception with the fixed GetFilesListFromFSException message, raised with
 * or without the underlying error attached.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class GetFilesListFromFSException : BaseApplicationException
    {
        public GetFilesListFromFSException() : base(ErrorMessages.GetFilesListFromFSException)
        { }

        public GetFilesListFromFSException(System.Exception inner)
             : base(ErrorMessages.GetFilesListFromFSException, inner)
        { }

        /// <summary>
        /// Deserialization constructor that the runtime calls; the stored data goes unchanged to
        /// the base class.
        /// </summary>
        protected GetFilesListFromFSException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
